/*
 * Fills a caller-supplied output array with smoothed spectrum data, and declares an UpdateRequired
 * event.
 */
using System;
using NORVOLOR.Mustang.Data.Ed;

namespace NORVOLOR.Mustang.Controls.Spectrum.Smoothing
{
    public interface ISmoothingStrategy
    {
        event EventHandler UpdateRequired;

        void GetSmoothedData(ISpectrumViewData spectrum, double[] output);
    }
}
