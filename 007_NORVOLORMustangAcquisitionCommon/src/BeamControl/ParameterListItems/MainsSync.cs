/*
 * Wraps the mains-synchronisation parameter, turning a MainsSyncMode into a small wire code and
 * back again for display. The enum constructor and GetModeFromWireCode each hold a copy of the
 * same four-entry table, so adding a mode means changing both switches together.
 * ParameterListBuilder reaches the enum constructor through SetMainsSync after parsing a property
 * string.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System;
    using System.Globalization;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    public sealed class MainsSync : ParameterListItem
    {
        public MainsSync()
            : base(ParameterId_BeamControl.MainsSync)
        {
        }

        public MainsSync(uint value)
            : base(ParameterId_BeamControl.MainsSync, GetDataValue(value))
        {
        }

        public MainsSync(MainsSyncMode mainsSyncMode)
            : base(ParameterId_BeamControl.MainsSync)
        {
            // Unknown is rejected up front, so a property string "Unknown", which parses as a
            // valid enum name, still fails here with ArgumentException.
            if (mainsSyncMode == MainsSyncMode.Unknown)
            {
                throw new ArgumentException("Should have a value", "mainsSyncMode");
            }
            ushort configurationValue;
            // The codes are Disabled 0, Internal_50Hz 1, Internal_60Hz 2 and ExternalSense 3. The
            // case order here differs from the code order, so for example ExternalSense gives 3,
            // not 1.
            switch (mainsSyncMode)
            {
                case MainsSyncMode.Disabled:
                    configurationValue = 0;
                    break;
                case MainsSyncMode.ExternalSense:
                    configurationValue = 3;
                    break;
                case MainsSyncMode.Internal_50Hz:
                    configurationValue = 1;
                    break;
                case MainsSyncMode.Internal_60Hz:
                    configurationValue = 2;
                    break;
                default:
                    // Catches enum values that have no case, including integers cast to
                    // MainsSyncMode.
                    throw new ArgumentException("Unidentified mains sync mode", "mainsSyncMode");
            }
            this.SetDataValue(configurationValue);
        }

        public override string ToString()
        {
            // Decoding maps each wire code back to its mode, since enum order does not match the
            // wire codes.
            return string.Format(
                CultureInfo.InvariantCulture,
                "MainsSync, Mode: {0} ({1})",
                GetModeFromWireCode((uint)this.Data),
                this.ToStringSimple());
        }

        /// <summary>
        /// Maps a wire code back to its mode; codes without a mode give Unknown.
        /// </summary>
        internal static MainsSyncMode GetModeFromWireCode(uint code)
        {
            switch (code)
            {
                case 0:
                    return MainsSyncMode.Disabled;
                case 1:
                    return MainsSyncMode.Internal_50Hz;
                case 2:
                    return MainsSyncMode.Internal_60Hz;
                case 3:
                    return MainsSyncMode.ExternalSense;
                default:
                    return MainsSyncMode.Unknown;
            }
        }
    }
}
