/*
 * Encodes a scan lag mode and duration into one parameter. The low ten bits hold the lag in 100 ns
 * units, and the two bits above them hold the mode flags. ParameterListBuilder converts
 * microseconds into those units before calling the mode constructor.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    public sealed class ScanLag : ParameterListItem
    {
        public ScanLag()
            : base(ParameterId_BeamControl.ScanLag)
        {
        }

        public ScanLag(uint value)
            : base(ParameterId_BeamControl.ScanLag, GetDataValue(value))
        {
        }

        public ScanLag(ScanLagMode scanLagMode, ushort scanLagDuration)
            : base(ParameterId_BeamControl.ScanLag)
        {
            // Ten bits limit the duration to 1023 units, which is 102.3 µs.
            if (scanLagDuration > 1023)
            {
                throw new ArgumentException("Value should be in the interval 0..1023", "scanLagDuration");
            }
            ushort configurationFlags;
            switch (scanLagMode)
            {
                case ScanLagMode.Disabled:
                    configurationFlags = 0;
                    break;
                case ScanLagMode.FastScan:
                    configurationFlags = 2;
                    break;
                case ScanLagMode.SlowScan:
                    configurationFlags = 1;
                    break;
                case ScanLagMode.Unknown:
                default:
                    throw new ArgumentException("Unidentified scan lag mode", "scanLagMode");
            }
            // For example, SlowScan with 50 units gives (1 << 10) | 50 = 1074, and FastScan with
            // 50 units gives 2048 + 50 = 2098.
            this.SetDataValue((ushort)((configurationFlags << 10) | scanLagDuration));
        }

        public override string ToString()
        {
            // The duration prints in ns, so 50 units shows as 5000 ns.
            return
                string.Format(
                    CultureInfo.InvariantCulture,
                    "ScanLag, Scan lag: {0} ns; Mode: {1} ({2})",
                    (this.Data & 1023) * 100,
                    (ScanLagMode)((this.Data >> 10 & 3) + 1),
                    this.ToStringSimple());
        }
    }
}
