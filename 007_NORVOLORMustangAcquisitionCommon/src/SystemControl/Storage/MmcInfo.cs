using System;
using System.Text;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Storage
{    
    /// <summary>
    /// Defines the manufacturing information of the Mmc.
    /// </summary>
    public class MmcInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MmcInfo"/> class.
        /// </summary>
        public MmcInfo(byte manufacturerId, DateTime manufacturingDate, string mmcType, string name, string oemId, double revision, uint serialNumber)
        {
            this.ManufacturerId = manufacturerId;
            this.ManufacturingDate = manufacturingDate;
            this.MmcType = mmcType;
            this.Name = name;
            this.OemId = oemId;
            this.Revision = revision;
            this.SerialNumber = serialNumber;
        }

        /// <summary>
        /// Gets the manufacturer id of the Mmc.
        /// </summary>
        public byte ManufacturerId { get; }

        /// <summary>
        /// Gets the manfacturing date of the Mmc.
        /// </summary>
        public DateTime ManufacturingDate { get; }

        /// <summary>
        /// Gets the Mmc type.
        /// </summary>
        public string MmcType { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the oem id.
        /// </summary>
        public string OemId { get; }

        /// <summary>
        /// Gets the revision number.
        /// </summary>
        public double Revision { get; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public uint SerialNumber { get; }

        /// <summary>
        /// Gets the string representation.
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString()
        {
            // Multi-line report; there is no line break after the last field.
            var builder = new StringBuilder();

            builder.AppendFormat("Manufacturer id:    {0}", this.ManufacturerId);
            builder.AppendLine();
            // Shows only month and year. Example: March 2019 gives "03/2019".
            builder.AppendFormat("Manufacturing date: {0:d2}/{1}", this.ManufacturingDate.Month, this.ManufacturingDate.Year);
            builder.AppendLine();
            builder.AppendFormat("Type:               {0}", this.MmcType);
            builder.AppendLine();
            builder.AppendFormat("Name:               {0}", this.Name);
            builder.AppendLine();
            builder.AppendFormat("Oem id:             {0}", this.OemId);
            builder.AppendLine();
            // At least one decimal and at most three. Example: 4 gives "4.0" and 1.2345 gives
            // "1.235".
            builder.AppendFormat("Revision:           {0:0.0##}", this.Revision);
            builder.AppendLine();
            // Serial number as eight upper-case hex digits, zero-padded.
            builder.AppendFormat("Serial number:      {0:X8}", this.SerialNumber);
            return builder.ToString();
        }
    }
}
