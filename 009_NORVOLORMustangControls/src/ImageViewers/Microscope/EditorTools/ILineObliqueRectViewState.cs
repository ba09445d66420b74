/*
 * Declares the editable state of an oblique rectangle along a line. The state is held as
 * normalised start and end points, length and thickness, with an angle in degrees. It also holds
 * minimum and maximum thickness and a maximum length. Beyond property-change notifications, it
 * declares a separate update-required event and a method taking an EventName.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public interface ILineObliqueRectViewState : INotifyPropertyChanged
    {
        event EventHandler<LineObliqueRectUpdateRequiredEventArgs> ObliqueRectViewStateUpdateRequired;
        Point NormalisedEnd { get; set; }
        Point NormalisedStart { get; set; }
        double RegionAngle_degrees { get; set; }
        double NormalisedRegionLength { get; set; }
        double NormalisedRegionThickness { get; set; }
        double MinimumNormalisedThickness { get; set; }
        double MaximumNormalisedThickness { get; set; }
        double MaximumNormalisedLength { get; set; }

        /// <summary>
        /// Takes a start point, length and angle instead of an end point.
        /// </summary>
        void Reset(Point normalisedStart, double normalisedLength, double angle_degrees, double normalisedThickness);

        void TriggerUpdateRequired(EventName eventName);
        bool IsEditingEnabled { get; set; }
    }
}
