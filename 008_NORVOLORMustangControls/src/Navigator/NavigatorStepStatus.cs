namespace NORVOLOR.Mustang.Controls.Navigator
{
  /// <summary>
  /// Step Header status.
  /// </summary>
  public enum NavigatorStepStatus
  {
    None,
    InComplete,
    Complete,
    Invalidated
  }
}
