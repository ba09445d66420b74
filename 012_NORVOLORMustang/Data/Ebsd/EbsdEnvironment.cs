namespace NORVOLOR.Mustang.Data.Ebsd
{
    /// <summary>
    /// The conditions an EBSD pattern is acquired under, which the pattern and phase viewers are
    /// handed by the application.
    /// </summary>
    public class EbsdEnvironment
    {
    }
}
