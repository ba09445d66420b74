using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Encapsulates parameters and flags that configure scan lag.
    /// </summary>
    [DataContract(Name = "ScanLagConfiguration", Namespace = "http://scanlab.example/saturn/common/beamcontrol")]
    public class ScanLagConfiguration
    {
        /// <summary>
        /// Duration is stored for every mode, including modes that do not use it, and is not
        /// range-checked.
        /// </summary>
        public ScanLagConfiguration(ScanLagMode mode, double duration_us)
        {
            Mode = mode;
            Duration_us = duration_us;
        }

        /// <summary>
        /// Gets the duration of the next scan lag in microseconds.
        /// Specific to the Fixed and Max modes.
        /// </summary>
        [DataMember]
        public double Duration_us { get; private set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            ScanLagConfiguration asScanLagConfiguration = obj as ScanLagConfiguration;
            if (asScanLagConfiguration == null)
            {
                return false;
            }

            if (Mode != asScanLagConfiguration.Mode)
            {
                return false;
            }
            // Exact double comparison: durations differing only by rounding, such as 0.1+0.2 and
            // 0.3, are unequal.
            if (Duration_us != asScanLagConfiguration.Duration_us)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // The hash combines the same fields compared by the value-based Equals above.
            unchecked
            {
                int durationHash = Duration_us == 0.0 ? 0 : Duration_us.GetHashCode();
                return (Mode.GetHashCode() * 397) ^ durationHash;
            }
        }

        /// <summary>
        /// Gets scan lag mode (not to be confused with <see cref="Beam.Blanking_Mode"/>).
        /// </summary>
        [DataMember]
        public ScanLagMode Mode { get; private set; }

        public override string ToString()
        {
            // Prints mode and duration to one decimal with invariant culture, e.g. mode name
            // followed by "2.5µs".
            return String.Format(CultureInfo.InvariantCulture, "{0}, {1:F1}µs", Mode, Duration_us);
        }
    }

}
