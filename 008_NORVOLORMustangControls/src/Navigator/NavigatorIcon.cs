using NORVOLOR.Mustang.Common;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Navigator
{
    /// <summary>
    /// Contains information about the data to be displayed in a navigator icon.
    /// </summary>
    public class NavigatorIcon : NotificationBase
    {
        /// <summary>
        /// The status
        /// </summary>
        NavigatorStepStatus status;

        /// <summary>
        /// Initializes a new instance of the NavigatorIcon class.
        /// </summary>
        public NavigatorIcon()
        {
            // Icons start visible so a caller only has to set this for steps it wants hidden.
            IsVisible = true;
        }

        /// <summary>
        /// Gets or sets the style used to draw the icon.
        /// </summary>
        public string Style { get; set; }

        /// <summary>
        /// Gets or sets the command to execute when the icon is clicked.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Gets or sets the name of the step.
        /// </summary>
        public string StepName { get; set; }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the icon is visible.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets a value indicating whether the navigator icon is complete.
        /// </summary>
        public bool IsStepComplete
        {
            get
            {
                return Status == NavigatorStepStatus.Complete;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the navigator icon is incomplete.
        /// </summary>
        public bool IsStepIncomplete
        {
            get
            {
                return Status == NavigatorStepStatus.InComplete;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the navigator icon is invalidated.
        /// </summary>
        public bool IsStepInvalidated
        {
            get
            {
                return Status == NavigatorStepStatus.Invalidated;
            }
        }

        /// <summary>
        /// Gets or sets the AutomationId for this step
        /// </summary>
        public string AutomationId { get; set; }

        /// <summary>
        /// Gets or sets the current status of this navigator step.
        /// </summary>
        public NavigatorStepStatus Status
        {
            get
            {
                return status;
            }

            set
            {
                // Skipping equal values keeps bindings from refreshing when nothing changed.
                if (value != status)
                {
                    status = value;
                    // The three IsStep flags are computed from Status and have no setters, so each
                    // one must be raised here or bound views keep showing the old flag.
                    RaisePropertyChanged("Status");
                    RaisePropertyChanged("IsStepComplete");
                    RaisePropertyChanged("IsStepIncomplete");
                    RaisePropertyChanged("IsStepInvalidated");
                }
            }
        }
    }
}
