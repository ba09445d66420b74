/*
 * Imaging dwell item whose data is a duration in microseconds. It can be built unset, from a raw
 * word through GetDataValue, or from a ushort duration, and ToString prints the data with a us
 * suffix.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Imaging
{
    public sealed class ParameterListItem_Imaging_Dwell_us : ParameterListItem
    {
        public ParameterListItem_Imaging_Dwell_us()
            : base(ParameterId_Imaging.Dwell_us)
        {
        }

        public ParameterListItem_Imaging_Dwell_us(uint value) :
            base(ParameterId_Imaging.Dwell_us, GetDataValue(value))
        {
        }

        /// <summary>
        /// An integer constant such as 500 binds here rather than to the uint constructor, because
        /// C# prefers ushort.
        /// </summary>
        public ParameterListItem_Imaging_Dwell_us(ushort duration_us) : base(ParameterId_Imaging.Dwell_us)
        {
            this.SetDataValue(duration_us);
        }

        public override string ToString()
        {
            return $"Imaging dwell, duration: {this.Data}us ({ToStringSimple()})";
        }
    }
}
