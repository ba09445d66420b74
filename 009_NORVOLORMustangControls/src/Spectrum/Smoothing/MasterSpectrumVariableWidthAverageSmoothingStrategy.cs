namespace NORVOLOR.Mustang.Controls.Spectrum.Smoothing {
  using log4net;
  using NORVOLOR.Mustang.Data.Ed;
  using NORVOLOR.Mustang.ReactiveExtensions;
  using System;
  using System.Reactive;
  using System.Reactive.Linq;
  using System.Reactive.Subjects;
  using System.Reflection;

  /// <summary>
  /// Smoothes data based on a master spectrum - all spectra are smoothed using the
  /// master spectrum's master smoothing characteristics.
  /// </summary>
  public class MasterSpectrumVariableWidthAverageSmoothingStrategy : ISmoothingStrategy {
#region Fields (3) 

    /// <summary>
    /// The logger for this class.
    /// </summary>
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// The current master spectrum.
    /// </summary>
    private EdXrayBase masterSpectrum;

    /// <summary>
    /// A subscription that receives notifications when the current spectrum changes.
    /// </summary>
    private IDisposable spectrumPropertyChangedSubscription;

#endregion Fields 

#region Events (1) 

    /// <summary>
    /// A notification that the derived classes need to notify any dependent spectra 
    /// that their smoothed data has changed.
    /// </summary>
    public event EventHandler UpdateRequired;

#endregion Events 

#region Methods (5) 

    // Protected Methods (2) 

    /// <summary>
    /// Raises the <see cref="UpdateRequired"/> event.
    /// </summary>
    /// <param name="ea">The event argument.</param>
    protected virtual void OnUpdateRequired(EventArgs ea) {
      // Copying the delegate first means a handler removed on another thread between the null
      // check and the call cannot cause a null reference.
      var handler = UpdateRequired;
      if (handler != null) {
        handler(this, ea);
      }
    }

    /// <summary>
    /// Calls <see cref="OnUpdateRequired(EventArgs)"/> with an empty event argument.
    /// </summary>
    protected void OnUpdateRequired() {
      OnUpdateRequired(EventArgs.Empty);
    }
    // Public Methods (3) 

    /// <summary>
    /// Notifies this instance of the current master spectrum.
    /// </summary>
    /// <param name="spectrumViewData">The master spectrum.</param>
    public void SetMasterSpectrum(ICommonSpectrumViewData spectrumViewData) {
      // The old subscription is disposed first so a previous master spectrum's property changes
      // stop raising UpdateRequired.
      if (spectrumPropertyChangedSubscription != null) {
        spectrumPropertyChangedSubscription.Dispose();
      }

      // A view data object that is not an EdXrayBase clears the master, so smoothing falls back to
      // each spectrum's own filter settings.
      masterSpectrum = spectrumViewData as EdXrayBase;
      if (masterSpectrum != null) {
        // Only changes to the two values that feed the averaging width trigger a refresh; other
        // property changes are ignored.
        spectrumPropertyChangedSubscription = masterSpectrum
          .FromWeakPropertyChanged()
          .WherePropertiesAre("StrobeFWHM", "DispersionConstant")
          .Subscribe(_ => OnUpdateRequired());
      }
      // Raised even when the master is cleared, so dependent spectra re-smooth with their own
      // settings.
      OnUpdateRequired();
    }

    /// <summary>
    /// Gets the smoothed count rates for the specified spectrum.
    /// </summary>
    /// <param name="spectrum">The spectrum whose smoothed data is needed.</param>
    /// <param name="output">An array in which to store smoothed count rates ordered by
    /// channel.</param>
    public void GetSmoothedData(ISpectrumViewData spectrum, double[] output) {
      double? strobeFWHM, dispersionConstant;
      SmoothingUtilities.GetFilterInformation(spectrum as EdXrayBase, masterSpectrum, out strobeFWHM, out dispersionConstant);
      // The values are only logged when both are present, since smoothing is skipped otherwise.
      if (Log.IsDebugEnabled && strobeFWHM.HasValue && dispersionConstant.HasValue) {
        Log.DebugFormat(
          "Smoothing spectrum data ({0}) with strobe width = {1} and dispersion const = {2}: ",
          spectrum, strobeFWHM.Value, dispersionConstant.Value);
      }
      // The raw channel data is copied into output first and then smoothed in place.
      spectrum.GetChannelData(output);
      SmoothingUtilities.SmoothData(
        output, strobeFWHM, dispersionConstant, spectrum.StartChannelValue, spectrum.ChannelWidth);
    }
#endregion Methods 
  }
}
