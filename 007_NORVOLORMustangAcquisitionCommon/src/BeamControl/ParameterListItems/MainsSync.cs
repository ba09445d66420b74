namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System;
    using System.Globalization;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;

    /// <summary>
    /// Parameter item selecting the mains-sync mode sent to the scan controller.
    /// </summary>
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
            // Unknown is rejected up front so that no default code is silently sent.
            if (mainsSyncMode == MainsSyncMode.Unknown)
            {
                throw new ArgumentException("Should have a value", "mainsSyncMode");
            }
            // The wire codes do not follow enum order: Disabled 0, 50 Hz 1, 60 Hz 2, ExternalSense
            // 3.
            ushort configurationValue;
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
                    throw new ArgumentException("Unidentified mains sync mode", "mainsSyncMode");
            }
            this.SetDataValue(configurationValue);
        }

        public override string ToString()
        {
            // Decoding adds 1 to the wire code to skip Unknown, so the printed name is only right
            // where enum order matches the wire codes.
            return string.Format(
                CultureInfo.InvariantCulture,
                "MainsSync, Mode: {0} ({1})",
                (MainsSyncMode)(this.Data + 1),
                this.ToStringSimple());
        }
    }
}
