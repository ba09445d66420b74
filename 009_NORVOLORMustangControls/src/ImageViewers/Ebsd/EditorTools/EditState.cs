namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd.EditorTools
{
    /// <summary>
    /// Values are declared in order of increasing capability: None, CanSelect, CanEdit, then
    /// Editing.
    /// </summary>
    public enum EditState
    {
        /// <summary>
        /// There is no band editor available for the current image type.
        /// </summary>
        None,

        /// <summary>
        /// There is an BandEditor available for the current image type, but nothing can be selected until the edit band option is turned on.
        /// </summary>
        CanSelect,

        /// <summary>
        /// The edit band option has been turned on so a band can be selected and optionally edited.
        /// </summary>
        CanEdit,

        /// <summary>
        /// There is an editing operation taking place to edit an EbsdBand using a BandEditor.
        /// </summary>
        Editing
    }
}
