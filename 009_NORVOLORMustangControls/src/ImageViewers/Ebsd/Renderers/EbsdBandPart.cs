namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd.Renderers
{
    /// <summary>
    /// Defines which part of the EBSD band has been selected to be moved or rotated.
    /// <remarks>
    /// As the hit test is performed by a visual layer, we have to distinguish between the different
    /// interactions at this level even though the Edit tool will treat some of them as the same.
    /// </remarks>
    /// </summary>
    public enum EbsdBandPart
    {
        /// <summary>
        /// The hit test found no part of the band. Callers treat this as a miss, unlike every
        /// interactive part below, which starts a move, resize, split or rotate.
        /// </summary>
        None,

        /// <summary>
        /// The body of the band has been selected; this will cause the band to move rather than rotate or resize.
        /// </summary>
        Body,

        /// <summary>
        /// The edge of the band that is furthest from the start of the band has been selected.
        /// </summary>
        Edge1,

        /// <summary>
        /// The edge of the band that is nearest to the start of the band has been selected.
        /// </summary>
        Edge2,

        /// <summary>
        /// The handle that is rendered when the band can be split has been selected
        /// </summary>
        SplitHandle,

        /// <summary>
        /// The handle that is rendered when the band to rotate to has been selected
        /// </summary>
        RotateHandle
    }
}
