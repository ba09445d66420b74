namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd.EditorTools
{
    /// <summary>
    /// Defines the mode currently being used to edit an EbsdBandEditor.
    /// </summary>
    public enum EditMode
    {
        /// <summary>
        /// The band being edited is not editable
        /// </summary>
        None,

        /// <summary>
        /// The band is being moved.
        /// </summary>
        Move,

        /// <summary>
        /// The first edge of the band is being resized
        /// </summary>
        ResizeEdge1,

        /// <summary>
        /// The second edge of the band is being resized
        /// </summary>
        ResizeEdge2,

        /// <summary>
        /// The band is being rotated about its center.
        /// </summary>
        Rotate,

        /// <summary>
        /// The band is being created.
        /// </summary>
        Create
    }
}
