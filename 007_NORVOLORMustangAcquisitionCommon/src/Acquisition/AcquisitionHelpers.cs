/*
 * Maps a PauseResumeReason to the matching AcquisitionPauseStates flag through an extension
 * method. Only ClientInternalRequest and DriftCorrection have a mapping, to flags 0x1 and 0x2.
 */
using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition
{

    public static class AcquisitionHelpers
    {
        #region Acquisition Helper Methods

        /// <summary>
        ///     Converts a PauseResumeReason into a AcquisitionPauseState
        /// </summary>
        public static AcquisitionPauseStates ToAcquisitionPauseState(this PauseResumeReason pauseReason)
        {
            switch (pauseReason)
            {
                case PauseResumeReason.ClientInternalRequest:
                    return AcquisitionPauseStates.ClientInternalRequest;

                case PauseResumeReason.DriftCorrection:
                    return AcquisitionPauseStates.DriftCorrection;
                // Unknown, or any value outside the two mapped cases, throws. For example, Unknown
                // gives the message "Unidentified pause reason: Unknown", formatted with the
                // invariant culture.
                default:
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unidentified pause reason: {0}", pauseReason));
            }
        }

        #endregion
    }
}
