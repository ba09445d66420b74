namespace NORVOLOR.Extender.Data.Ed
{
    /// <summary>
    /// One device's share of an ED acquisition, whose data arrive on their own.
    /// </summary>
    public sealed class EdDeviceSegment
    {
        internal EdDeviceSegment()
        {
        }
    }
}
