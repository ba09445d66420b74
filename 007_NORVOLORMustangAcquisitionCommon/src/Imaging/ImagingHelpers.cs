/*
 * Converts an imaging attenuation setting to its numeric factor so callers can compute with it.
 */
using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
    public static class ImagingHelpers
    {
        #region Methods

        /// <summary>
        /// Convert an imaging attenuation to double.
        /// </summary>
        /// <returns>The double value.</returns>
        public static double ToDouble(this ImagingAttenuation imagingAttenuation)
        {
            // Only x1, x2, x4 and x8 are mapped. Any other value, such as an integer cast to the
            // enum, throws ArgumentOutOfRangeException instead of getting a default factor.
            switch (imagingAttenuation)
            {
                case ImagingAttenuation.x1: return 1.0;
                case ImagingAttenuation.x2: return 2.0;
                case ImagingAttenuation.x4: return 4.0;
                case ImagingAttenuation.x8: return 8.0;
                default: throw new ArgumentOutOfRangeException(nameof(imagingAttenuation));
            }
        }

        #endregion
    }
}
