namespace NORVOLOR.Mustang.Data
{
    /// <summary>
    /// An area of the specimen under the microscope that data was acquired from.
    /// </summary>
    public class MicroscopeAreaOfInterest
    {
    }
}
