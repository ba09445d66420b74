/*
 * Draws a horizontal color key in which each pen in Pens becomes one segment of a line, colored by
 * that pen and drawn four times its width thick. Pen thresholds are mapped linearly from the
 * MinimumValue to MaximumValue range onto the span from StartOffset to EndOffset. When EndOffset
 * is NaN, the span ends at the full render width. All five properties are registered with
 * AffectsRender, so changing any of them schedules a redraw.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NORVOLOR.Mustang.EBSD.Common;

namespace NORVOLOR.Mustang.Controls
{
	public class DisplayColorPenKey : FrameworkElement
	{
		#region Dependency Properties
		/// <summary>
		/// The default collection lives in metadata, so every instance that never sets Pens shares
		/// that one object.
		/// </summary>
		public static readonly DependencyProperty PensProperty =
			DependencyProperty.Register(nameof(Pens), typeof(ObservableCollection<IBoundaryPen>), typeof(DisplayColorPenKey),
				new FrameworkPropertyMetadata(new ObservableCollection<IBoundaryPen>(), FrameworkPropertyMetadataOptions.AffectsRender,
				null));

		public static readonly DependencyProperty MinimumValueProperty =
			DependencyProperty.Register(nameof(MinimumValue), typeof(double), typeof(DisplayColorPenKey),
				new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender,
				null));

		public static readonly DependencyProperty MaximumValueProperty =
			DependencyProperty.Register(nameof(MaximumValue), typeof(double), typeof(DisplayColorPenKey),
				new FrameworkPropertyMetadata(255.0, FrameworkPropertyMetadataOptions.AffectsRender,
				null));

		public static readonly DependencyProperty StartingOffsetProperty =
			DependencyProperty.Register(nameof(StartOffset), typeof(double), typeof(DisplayColorPenKey),
				new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender,
				null));

		/// <summary>
		/// NaN is the default and tells OnRender to end the span at the render width.
		/// </summary>
		public static readonly DependencyProperty EndOffsetProperty =
			DependencyProperty.Register(nameof(EndOffset), typeof(double), typeof(DisplayColorPenKey),
				new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsRender,
				null));
		#endregion

		public ObservableCollection<IBoundaryPen> Pens
		{
			get { return (ObservableCollection<IBoundaryPen>)GetValue(PensProperty); }
			set
			{
				SetValue(PensProperty, value);
				Dispatcher.BeginInvoke(new Action(() => InvalidateVisual()));
			}
		}

		public double MinimumValue
		{
			get { return (double)GetValue(MinimumValueProperty); }
			set { SetValue(MinimumValueProperty, value); }
		}

		public double MaximumValue
		{
			get { return (double)GetValue(MaximumValueProperty); }
			set { SetValue(MaximumValueProperty, value); }
		}

		public double StartOffset
		{
			get { return (double)GetValue(StartingOffsetProperty); }
			set { SetValue(StartingOffsetProperty, value); }
		}

		public double EndOffset
		{
			get { return (double)GetValue(EndOffsetProperty); }
			set { SetValue(EndOffsetProperty, value); }
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			// The control asks for a fixed 10x10 size, so its real drawing area comes from the
			// size the parent arranges it to.
			return new Size(10, 10);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (Pens.Count <= 0)
			{
				return;
			}
			// The line is drawn at Height/2 - 4, so a height of 8 would put it at y = 0; only
			// taller areas are drawn.
			if (RenderSize.Width < 0 ||
				RenderSize.Height <= 8)
			{
				return;
			}
			if (this.RenderSize.Width < StartOffset)
			{
				return;
			}
			if (!double.IsNaN(EndOffset))
			{
				if (this.RenderSize.Width < EndOffset)
				{
					return;
				}
			}

			double width = (double.IsNaN(EndOffset) ? RenderSize.Width : EndOffset) - StartOffset;
			// For example, a width of 200 and a range of 0 to 255 give about 0.784 pixels per
			// unit, so a threshold of 51 starts at StartOffset + 40.
			double multiplier = width / (MaximumValue - MinimumValue);
			double height = RenderSize.Height / 2 - 4;
			int count = Pens.Count;
			for (int i = 0; i < count; i++)
			{
				IGrainBoundaryPen startingPen = Pens[i] as IGrainBoundaryPen;
				double start = StartOffset + (startingPen.Threshold - MinimumValue) * multiplier;
				// By default a segment runs to the end of the span; every pen except the last is
				// cut off at the next pen's threshold.
				double end = StartOffset + width;

				if (i < count - 1)
				{
					IGrainBoundaryPen endingPen = Pens[i + 1] as IGrainBoundaryPen;
					end = StartOffset + (endingPen.Threshold - MinimumValue) * multiplier;
				}

				DrawLine(drawingContext, new Point(start, height), new Point(end, height), startingPen.Color, startingPen.Width * 4);
			}
		}

		private static void DrawLine(DrawingContext drawingContext, Point start, Point end,
			Color rectColor, double thickness)
		{
			// Freezing the brush and pen makes them read-only, so WPF does not track them for
			// changes.
			SolidColorBrush colorBrush = new SolidColorBrush(rectColor);
			colorBrush.Freeze();
			Pen pen = new Pen(colorBrush, thickness);
			pen.Freeze();
			drawingContext.DrawLine(pen, start, end);
		}
	}
}
