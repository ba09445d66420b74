namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Events
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Exposes an event stream as an IObservable. Disposing the provider is part of its contract
    /// through IDisposable.
    /// </summary>
    public interface IEventProvider<T> : IDisposable
    {
        /// <summary>
        /// Gets an Observable instance of this event
        /// </summary>
        /// <returns>The observable instance</returns>
        IObservable<T> ToObservable();
    }
}
