namespace NORVOLOR.Mustang.Data
{
    /// <summary>
    /// An area of the specimen under the microscope that data was acquired from.
    /// </summary>
    public class MicroscopeAreaOfInterest
    {
        /// <summary>Gets or sets the microscope's conditions when the data was acquired.</summary>
        public MicroscopeConditions MicroscopeConditions { get; set; }
    }
}
