namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// The data-contract namespace of the beam-control types.
    /// </summary>
    public static class Names
    {
        /// <summary>The beam-control data-contract namespace.</summary>
        public const string Namespace = "http://vendor.example/saturn/common/beamcontrol";
    }
}
