using NORVOLOR.Mustang.Common;

using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Navigator
{   
    /// <summary>
    /// Contains information with regards to a single step in the Navigator
    /// </summary>
    public class NavigatorStepInfo : INavigatorStepInfo
    {
        /// <summary>
        /// Initialises a new instance of the NavigatorStepInfo class.
        /// </summary>
        /// <param name="stepID"></param>
        /// <param name="caption"></param>
        /// <param name="description"></param>
        /// <param name="command"></param>
        /// <param name="isFlowStep"></param>
        public NavigatorStepInfo(string stepID, string caption,
                                                string description,
                                                ICommand command,
                                                bool isFlowStep)
        {
            // The NextStep and PreviousStep links are not set here. Callers must link the steps
            // afterwards for the navigator to chain them.
            Caption = caption;
            Description = description;
            Command = command;
            IsFlowStep = isFlowStep;
            StepID = stepID;
        }

        /// <summary>
        /// Gets the caption.
        /// </summary>
        public string Caption { get; private set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the StepID.
        /// </summary>
        public string StepID { get; private set; }

        /// <summary>
        /// Gets or sets the Command.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets or sets the IsFlowStep.
        /// </summary>
        public bool IsFlowStep { get; set; }

        /// <summary>
        /// Gets or sets the NextStep.
        /// </summary>
        public INavigatorStepInfo NextStep { get; set; }

        /// <summary>
        /// Gets or sets the PreviousStep.
        /// </summary>
        public INavigatorStepInfo PreviousStep { get; set; }
    }
}
