using System;
using System.Linq;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate
{
    /// <summary>
    /// A static helper class that provides information on the device update protocol.
    /// </summary>
    public static class UpdateProtocolVersionProvider
    {
        /// <summary>
        /// Gets the 'latest' device protocol version, the enum item that has the highest value.
        /// </summary>
        public static UpdateProtocolVersion Latest
        {
            get
            {
                // Latest depends on enum values, not declaration order, so a newly added version
                // must have the highest value.
                return Enum.GetValues(typeof(UpdateProtocolVersion)).Cast<UpdateProtocolVersion>().Max();
            }
        }

        /// <summary>
        /// Provides the date/time format used in the protocol for the specified protocol version.
        /// </summary>
        /// <param name="protocolVersion">The device protocol version to check for.</param>
        /// <returns>The date/time format as a string, or null if the build version date/time format is not used.</returns>
        public static string BuildVersionFormat(UpdateProtocolVersion protocolVersion)
        {
            // Relies on enum values ascending by release, so any version from Release40 upward (no Release36 exists in the enum)
            // gets the 14-digit stamp. Example: 2020-01-02 03:04:05 gives "20200102030405".
            if (protocolVersion >= UpdateProtocolVersion.Release40)
            {
                return "yyyyMMddHHmmss";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Provides the date/time format used in the protocol for the latest.
        /// </summary>
        public static string BuildVersionLatestFormat
        {
            get
            {
                return BuildVersionFormat(Latest);
            }
        }
    }
}
