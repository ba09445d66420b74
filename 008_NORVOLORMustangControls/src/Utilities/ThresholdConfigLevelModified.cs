namespace NORVOLOR.Mustang.Controls.Utilities
{
  /// <summary>
  /// Identifies the portion of the threshold view model that has been modified.
  /// </summary>
  public enum ThresholdConfigLevelModified
  {
    /// <summary>
    /// The lower level of the threshold config has been modified.
    /// </summary>
    LowerLevel,

    /// <summary>
    /// The upper level of the threshold configure has been modified.
    /// </summary>
    UpperLevel
  }
}
