namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Simulation.Ed
{
    /// <summary>
    /// The spectra the <see cref="SpectrumSimulator"/> can draw events from.
    /// </summary>
    public enum SimulatedSpectrum
    {
        /// <summary>No spectrum: the simulator gives no events.</summary>
        None,

        /// <summary>A spinel (Mg, Al, O) inclusion in steel.</summary>
        MgAlO2_Inclusion,

        /// <summary>Pure manganese.</summary>
        Mn,

        /// <summary>Stainless steel.</summary>
        Steel,

        /// <summary>A titanium nitride inclusion in steel.</summary>
        TiN_Inclusion
    }
}
