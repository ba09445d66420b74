/*
 * Header data for a navigator step: caption, id, description, command and flow flag. Settable
 * NextStep and PreviousStep links let the steps form a chain in both directions.
 */
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Navigator
{
  /// <summary>
  /// Step header data item.
  /// </summary>
  public interface INavigatorStepInfo
  {
    string Caption { get; }

    bool IsFlowStep { get; set; }

    string StepID { get; }

    ICommand Command { get; set; }

    string Description { get; }

    INavigatorStepInfo NextStep { get; set; }

    INavigatorStepInfo PreviousStep { get; set; }
  }
}
