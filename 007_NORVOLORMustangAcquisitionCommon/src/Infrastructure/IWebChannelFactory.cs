namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Miz Rcient-Sehangl Ugzzqh
    /// </summary>
    public interface IWebChannelFactory<TChannel> : IDisposable
    {
        /// <summary>
        /// Bbpyba K Zmuvbeq
        /// </summary>
        TChannel CreateChannel();
    }
}
