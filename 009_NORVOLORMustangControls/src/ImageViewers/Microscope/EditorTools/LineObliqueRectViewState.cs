/*
 * Holds the editable state of an oblique line region: its start and end points, length, angle and
 * thickness in normalised coordinates, plus the thickness and length bounds and an editing flag.
 * Each property setter ignores a value equal to the stored one and otherwise stores it and raises
 * PropertyChanged with the property's name. Reset instead rewrites the geometry fields directly
 * and derives the end point from start, length and angle, so it raises no PropertyChanged.
 * Listeners wanting a redraw after Reset can be reached through TriggerUpdateRequired, which
 * raises the separate ObliqueRectViewStateUpdateRequired event.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.EditorTools
{
    public class LineObliqueRectViewState : ILineObliqueRectViewState, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Backing fields: Reset assigns these directly, while the public setters go through the
        /// change check and notification.
        /// </summary>
        private Point normalisedEnd;
        private Point normalisedStart;
        private double normalisedRegionThickness;
        private double normalisedRegionLength;
        private double regionAngle_degrees;
        private double minimumNormalisedThickness;
        private bool isEditingEnabled;
        private double maximumNormalisedLength;
        private double maximumNormalisedThickness;

        #endregion Fields
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the two maxima get non-zero defaults (thickness 0.5, length 1.4143); the other
        /// values start at zero and editing starts disabled.
        /// </summary>
        public LineObliqueRectViewState()
        {
            this.maximumNormalisedThickness = 1.0 / 2.0;
            this.maximumNormalisedLength = 1.4143;
        }

        public double NormalisedRegionThickness
        {
            get
            {
                return this.normalisedRegionThickness;
            }

            set
            {
                // Exact double comparison: a value differing only by rounding still counts as a
                // change and notifies, while NaN never equals itself, so assigning NaN raises the
                // event every time.
                if (this.normalisedRegionThickness == value)
                {
                    return;
                }

                this.normalisedRegionThickness = value;
                // The name is a literal string, so renaming the property means updating this text
                // too, or bindings listening for the old name stop updating.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NormalisedRegionThickness"));
            }
        }

        public double NormalisedRegionLength
        {
            get
            {
                return this.normalisedRegionLength;
            }

            set
            {
                if (this.normalisedRegionLength == value)
                {
                    return;
                }

                this.normalisedRegionLength = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NormalisedRegionLength"));
            }
        }

        public double RegionAngle_degrees
        {
            get
            {
                return this.regionAngle_degrees;
            }

            set
            {
                if (this.regionAngle_degrees == value)
                {
                    return;
                }

                this.regionAngle_degrees = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RegionAngle_degrees"));
            }
        }

        public Point NormalisedStart
        {
            get
            {
                return this.normalisedStart;
            }

            set
            {
                // Point equality compares X and Y, so a new Point with the same coordinates is
                // treated as unchanged and raises nothing.
                if (this.normalisedStart == value)
                {
                    return;
                }

                this.normalisedStart = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NormalisedStart"));
            }
        }

        public Point NormalisedEnd
        {
            get
            {
                return this.normalisedEnd;
            }

            set
            {
                if (this.normalisedEnd == value)
                {
                    return;
                }

                this.normalisedEnd = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NormalisedEnd"));
            }
        }

        public double MinimumNormalisedThickness
        {
            get
            {
                return this.minimumNormalisedThickness;
            }

            set
            {
                if (this.minimumNormalisedThickness == value)
                {
                    return;
                }
                this.minimumNormalisedThickness = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MinimumNormalisedThickness"));
            }
        }

        public double MaximumNormalisedThickness
        {
            get
            {
                return this.maximumNormalisedThickness;
            }

            set
            {
                if (this.maximumNormalisedThickness == value)
                {
                    return;
                }
                this.maximumNormalisedThickness = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MaximumNormalisedThickness"));
            }
        }

        public double MaximumNormalisedLength
        {
            get
            {
                return this.maximumNormalisedLength;
            }

            set
            {
                if (this.maximumNormalisedLength == value)
                {
                    return;
                }
                this.maximumNormalisedLength = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MaximumNormalisedLength"));
            }
        }

        /// <summary>
        /// Kept apart from PropertyChanged: it fires only when TriggerUpdateRequired is called,
        /// never from a setter or from Reset.
        /// </summary>
        public event EventHandler<LineObliqueRectUpdateRequiredEventArgs> ObliqueRectViewStateUpdateRequired;


        /// <summary>
        /// Setting the fields rather than the properties means none of the four values, nor the
        /// derived end point, is announced through PropertyChanged, even when they change.
        /// </summary>
        public void Reset(Point normalisedStart, double normalisedLength, double angle_degrees, double normalisedThickness)
        {
            this.normalisedStart = normalisedStart;

            this.normalisedRegionLength = normalisedLength;
            this.regionAngle_degrees = angle_degrees;
            this.normalisedRegionThickness = normalisedThickness;

            // The angle is converted to radians for Math.Cos and Math.Sin; for example start (0.1,
            // 0.2), length 0.5, angle 0 gives end (0.6, 0.2), while angle 90 gives end (0.1, 0.7),
            // apart from floating-point rounding in the cosine term.
            var angle_radians = angle_degrees * Math.PI / 180.0;
            this.normalisedEnd = new Point(this.normalisedStart.X + normalisedLength * Math.Cos(angle_radians), this.normalisedStart.Y + normalisedLength * Math.Sin(angle_radians));
        }

        public void TriggerUpdateRequired(EventName eventName)
        {
            // Passes the caller's EventName through in new event args each call; with no
            // subscribers the null-conditional call does nothing.
            this.ObliqueRectViewStateUpdateRequired?.Invoke(this, new LineObliqueRectUpdateRequiredEventArgs(eventName));
        }


        public bool IsEditingEnabled
        {
            get
            {
                return this.isEditingEnabled;
            }
            set
            {
                // Same guard as the geometry setters: re-setting the current flag raises no
                // notification.
                if (this.isEditingEnabled == value)
                {
                    return;
                }
                this.isEditingEnabled = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEditingEnabled"));
            }
        }
    }
}
