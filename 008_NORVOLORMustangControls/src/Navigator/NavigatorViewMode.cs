namespace NORVOLOR.Mustang.Controls.Navigator
{
  /// <summary>
  /// Step Header Selection.
  /// </summary>
  public enum NavigatorViewMode
  {
    None,
    Guided,
    Unguided,
    Detached
  }
}
