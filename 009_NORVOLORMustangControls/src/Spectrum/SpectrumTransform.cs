/*
 * Maps points between axis values and plot-area positions using one IAxis per dimension, with a
 * private direction flag choosing the way. Forward asks each axis for GetPlotAreaCoordinate,
 * reverse for GetValueAtPosition, and Inverse returns a new instance sharing both axes with the
 * flag flipped. Setting either axis adds the transform to that axis's listener list, and an axis
 * invalidation then raises the Freezable change notification so consumers re-evaluate.
 */
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// Transform from axis coordinates (e.g. data coordinates) to plot view coordinates
    /// </summary>
    public class SpectrumTransform : GeneralTransform, IAxisListener
    {
        public static readonly DependencyProperty XAxisProperty = DependencyProperty.Register("XAxis", typeof(IAxis), typeof(SpectrumTransform),
                                                                                              new PropertyMetadata(OnAxisChange));

        public IAxis XAxis
        {
            get => (IAxis)GetValue(XAxisProperty);
			set => SetValue(XAxisProperty, value);
		}

        public static readonly DependencyProperty YAxisProperty = DependencyProperty.Register("YAxis", typeof(IAxis), typeof(SpectrumTransform),
                                                                                              new PropertyMetadata(OnAxisChange));

        public IAxis YAxis
        {
            get => (IAxis)GetValue(YAxisProperty);
			set => SetValue(YAxisProperty, value);
		}

        public override GeneralTransform Inverse
        {
            get
            {
                // Setting the axes on the new instance runs OnAxisChange, so the inverse also
                // registers itself as a listener on both axes.
                var result = new SpectrumTransform { XAxis = XAxis, YAxis = YAxis, direction =
                    (direction == Direction.Forward ? Direction.Reverse : Direction.Forward) };
                return result;
            }
        }
        public override Rect TransformBounds(Rect rect)
        {
            // Only two opposite corners are mapped; Min and Abs rebuild a valid rect even when an
            // axis flips direction, e.g. p1 (50, 300) and p2 (150, 100) give left 50, top 100,
            // width 100, height 200.
            var p1 = Transform(rect.TopLeft);
            var p2 = Transform(rect.BottomRight);
            var height = System.Math.Abs(p1.Y - p2.Y);
            var width = System.Math.Abs(p1.X - p2.X);
            var left = System.Math.Min(p1.X, p2.X);
            var top = System.Math.Min(p1.Y, p2.Y);
            return new Rect(left, top, width, height);
        }

        public override bool TryTransform(Point inPoint, out Point result)
        {
            result = new Point();
            // Any exception from the axes, including a call on an unset axis, makes the method
            // return false with result left at (0, 0).
            try
            {
                switch (direction)
                {
                    case Direction.Forward:
                        var xit = XAxis.GetPlotAreaCoordinate(inPoint.X);
                        var yit = YAxis.GetPlotAreaCoordinate(inPoint.Y);
                        result = new Point(xit, yit);
                        break;
                    case Direction.Reverse:
                        var xv = XAxis.GetValueAtPosition(inPoint.X);
                        var yv = YAxis.GetValueAtPosition(inPoint.Y);
                        result = new Point(xv, yv);
                        break;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            // Clones created by Freezable take the direction from this instance here, since the
            // direction field is not a dependency property.
            return new SpectrumTransform { direction = direction };
        }

        private static void OnAxisChange(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is SpectrumTransform transform)
                transform.OnAxisChanged();
        }

        private void OnAxisChanged()
        {
            // The Contains checks stop the same transform being added twice, for example when one
            // axis object serves as both X and Y.
            if (XAxis != null && !XAxis.RegisteredListeners.Contains(this))
                XAxis.RegisteredListeners.Add(this);
            if (YAxis != null && !YAxis.RegisteredListeners.Contains(this))
                YAxis.RegisteredListeners.Add(this);
        }

        public void AxisInvalidated(IAxis axis)
        {
            // No value changes here; calling WritePreamble then WritePostscript only raises the
            // Freezable Changed notification so users pick up the axis's new mapping.
            WritePreamble();
            WritePostscript();
        }

        private enum Direction : int
        {
            Forward = 0,
            Reverse = 1
        }

        /// <summary>
        /// Defaults to Forward (0), so a newly constructed transform maps axis values to plot
        /// positions.
        /// </summary>
        private Direction direction;
    }
}
