/*
 * States of the searchable combo box: unknown, none, selection, filtered selection and typed text.
 */
namespace NORVOLOR.Mustang.Controls.SearchableComboBox
{
  public enum Mode
  {
    Unknown,
    None,
    Selection,
    FilteredSelection,
    Typed,
  }
}
