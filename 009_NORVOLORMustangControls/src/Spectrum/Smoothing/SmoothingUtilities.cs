namespace NORVOLOR.Mustang.Controls.Spectrum.Smoothing {
  using NORVOLOR.Mustang.Data.Ed;
  using NORVOLOR.Mustang.Utilities;
  using System;

  /// <summary>
  /// Contains data smoothing related utilities. 
  /// </summary>
  public static class SmoothingUtilities {
#region Methods (3) 

    // Public Methods (3) 

    /// <summary>
    /// Apply a Gaussian average filter to data, with the given FWHM.
    /// </summary>
    /// <param name="data">The array of count rates to smooth</param>
    /// <param name="strobeFWHM">Full width at half maximum</param>
    /// <param name="dispersionConstant">Dispersion in eV</param>
    /// <param name="startChanneleV">ChanneleV at (Array index + 0.5)</param>
    /// <param name="channelWidtheV">Width of each channel in eV</param>
    public static void SmoothData(double[] data, double? strobeFWHM, double? dispersionConstant,
        double startChanneleV, double channelWidtheV) {
      // With either value missing the data is left exactly as copied, unsmoothed.
      if (!(strobeFWHM.HasValue && dispersionConstant.HasValue)) {
        return;
      }
      var start = data.GetLowerBound(0);
      var end = data.GetUpperBound(0);

      // The original values are kept in a pooled buffer so every average reads unsmoothed input
      // while data is overwritten with results.
      using (var cachedBuffer = BufferManager<double>.Default.GetBuffer((long)data.Length, false)) {
        Array.Copy(data, cachedBuffer.Data, data.Length);
        Array.Clear(data, 0, data.Length);

        var bufferDataCopy = cachedBuffer.Data;
        var lastCount = -1;
        var fractionalWeightOfOldLoc = 0.0;
        var Rfastavg = 0.0;
        for (var channel = start; channel <= end; channel++) {
          // The width grows with energy, so higher channels are averaged over more points.
          var M = CalculateVariableAveragingWidth(channel, strobeFWHM.Value, dispersionConstant.Value, startChanneleV, channelWidtheV);
          // Half the width minus the centre point gives the points taken on each side; for example
          // M = 5.6 gives 2.3, so two whole neighbours per side plus 0.3 of the next one.
          var fastcount = 0.5 * M - 0.5;
          if (fastcount < 0) {
            fastcount = 0;
          }
          var count = (int)fastcount;
          var fractionalWeightOfNewLoc = fastcount - count;
          var BufferIndex = channel - start;

          double Rfast;
          // this does it faster by using the Off-by-one strategy
          // Optimization= count of operations changes from 2*Inumber to 2
          // M= averaging width. (which is odd)
          // Inumber = channel number
          // fastcount = equivalent averaging width (fractional)
          // BufferIndex = index in the buffer, calculated as channel - start
          // count = number of points added before and after current data point
          // fractionalWeightOfNewLoc = fraction of data point that protrudes into sum/weight
          // fractionalWeightOfOldLoc = fraction of still protruding old increment
          // lastCount = previous count for (which summation was performed)
          // datacopy = array containing data
          // Rfast = the number to be sent to the output array for plotting
          if (count != lastCount)//if things have changed
          {
            Rfastavg = fractionalWeightOfNewLoc * GetArrayValueSafe(bufferDataCopy, BufferIndex - count - 1);//start with previous point multiplied by its fraction
            for (var idx = BufferIndex - count; idx <= BufferIndex + count; idx++) {// for the selected number of counts before and after the Inumber, perform addition.
              Rfastavg = Rfastavg + GetArrayValueSafe(bufferDataCopy, idx);
            }
            Rfastavg = Rfastavg + fractionalWeightOfNewLoc * GetArrayValueSafe(bufferDataCopy, BufferIndex + count + 1);//end with next point multiplied by its fraction
          } else {//if this is executed, it means you have a fractionalWeightOfNewLoc without changing the channel.  This is done for improved Gaussian smoothing
                  //the summation changes by basically a couple of additions.
            var deltaRfastavg = -fractionalWeightOfOldLoc * GetArrayValueSafe(bufferDataCopy, BufferIndex - (count + 2)) //incremental summations
                          - (1.0 - fractionalWeightOfNewLoc) * GetArrayValueSafe(bufferDataCopy, BufferIndex - (count + 1))
                          + (1.0 - fractionalWeightOfOldLoc) * GetArrayValueSafe(bufferDataCopy, BufferIndex + count)
                          + fractionalWeightOfNewLoc * GetArrayValueSafe(bufferDataCopy, BufferIndex + count + 1);
            Rfastavg += deltaRfastavg;
          }
          // Dividing by M rather than by the number of points keeps the fractional edge weights
          // consistent with the width.
          Rfast = Rfastavg / M;//get the weighted average
          data[channel - start] = Rfast;//put it in the output array
          lastCount = count;//save the last count for the next iteration.
          fractionalWeightOfOldLoc = fractionalWeightOfNewLoc;//save the pervious fraction for the next iteration.
        }
      }
    }
    #endregion Methods 

    /// <summary>
    /// Indices outside the array repeat the first or last value, so windows near the ends are
    /// padded with edge values.
    /// </summary>
    private static double GetArrayValueSafe(double[] data, int index) {
      if (index<0) {
        return data[0];
      }

      if (index >= data.Length) {
        return data[data.Length - 1];
      }

      return data[index];
    }

    /// <summary>
    /// A master spectrum, if set, always overrides the current spectrum's settings; with neither
    /// one both values are null and smoothing is skipped.
    /// </summary>
    public static void GetFilterInformation(EdXrayBase currentSpectrum, EdXrayBase masterSpectrum, out double? strobeFWHM, out double? dispersionConstant) {
      if (masterSpectrum == null) {
        if (currentSpectrum == null) {
          strobeFWHM = null;
          dispersionConstant = null;
        } else {
          strobeFWHM = currentSpectrum.StrobeFWHM;
          dispersionConstant = currentSpectrum.DispersionConstant;
        }
      } else {
        strobeFWHM = masterSpectrum.StrobeFWHM;
        dispersionConstant = masterSpectrum.DispersionConstant;
      }
    }

    private static double CalculateVariableAveragingWidth(int channelNumber, double strobeFWHM, 
      double dispersionConstant, double startChanneleV, double channelWidtheV) {
      // The energy is divided by 1000 and clamped at zero, so channels below zero energy use the
      // base width only.
      var energyeV = Math.Max(0, (channelNumber * channelWidtheV + startChanneleV)/1000);
      // Width in channels is sqrt(FWHM² + dispersion × energy) / channel width; for example FWHM
      // 50, dispersion 2500 and energy 1 give sqrt(5000) ≈ 70.7, or about 7.07 channels at 10 eV
      // per channel.
      return (Math.Sqrt(Math.Pow(strobeFWHM, 2) + (dispersionConstant * (energyeV))))/ channelWidtheV;
    }
  }
}
