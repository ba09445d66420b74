namespace NORVOLOR.Mustang.Data.Image.Annotations
{
    /// <summary>
    /// How an acquisition area is shown on the image.
    /// </summary>
    public enum AcquisitionAreaDisplayStates
    {
        None,
    }

    /// <summary>
    /// An annotation that shows an acquisition area in one of its display states.
    /// </summary>
    public interface IAcquisitionAreaDisplayState
    {
        AcquisitionAreaDisplayStates DisplayState { get; set; }
    }
}
