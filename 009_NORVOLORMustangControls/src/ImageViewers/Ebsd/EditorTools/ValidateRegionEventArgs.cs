/*
 * Passes a normalized cropping region to event handlers, which report back through IsValid whether
 * it is acceptable.
 */
using System;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Ebsd.EditorTools
{
    public class ValidateRegionEventArgs : EventArgs
    {
        private Rect normalizedCroppingRegion;

        public ValidateRegionEventArgs(Rect normalizedCroppingRegion)
        {
            this.normalizedCroppingRegion = normalizedCroppingRegion;
        }

        public Rect NormalizedCroppingRegion
        {
            get { return normalizedCroppingRegion; }
        }

        /// <summary>
        /// Stays false unless a handler sets it.
        /// </summary>
        public bool IsValid { get; set; }
    }
}
