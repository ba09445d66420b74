namespace NORVOLOR.Mustang.Data.Ed
{
    /// <summary>
    /// What every spectrum shown in a viewer has.
    /// </summary>
    public interface ICommonSpectrumViewData
    {
    }

    /// <summary>
    /// A spectrum's counts by channel and its energy scale.
    /// </summary>
    public interface ISpectrumViewData : ICommonSpectrumViewData
    {
        /// <summary>Gets the energy at the start of the first channel, in eV.</summary>
        double StartChannelValue { get; }

        /// <summary>Gets the width of a channel, in eV.</summary>
        double ChannelWidth { get; }

        /// <summary>Copies the counts of the channels into an array.</summary>
        void GetChannelData(double[] output);
    }
}
