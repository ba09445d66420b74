/*
 * Draws a selection line between two points, mapped through the inherited Transform, as three
 * stacked strokes before calling the base Draw.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Renderers
{
	public sealed class SelectionLineRenderer : MicroscopeAnnotationRenderer
	{
		/// <summary>
		/// Start defaults to (0,0) and End to (100,100); both report changes through
		/// OnDrawingPropertyChanged.
		/// </summary>
		public static readonly DependencyProperty StartProperty =
			DependencyProperty.Register(nameof(Start), typeof(Point), typeof(SelectionLineRenderer),
				new UIPropertyMetadata(new Point(0, 0),
					OnDrawingPropertyChanged));

		public static readonly DependencyProperty EndProperty =
			DependencyProperty.Register(nameof(End), typeof(Point), typeof(SelectionLineRenderer),
				new UIPropertyMetadata(new Point(100, 100),
					OnDrawingPropertyChanged));

		public Point Start
		{
			get => (Point)GetValue(StartProperty);
			set => SetValue(StartProperty, value);
		}

		public Point End
		{
			get => (Point)GetValue(EndProperty);
			set => SetValue(EndProperty, value);
		}

		public override void Draw(DrawingContext drawingContext)
		{
			if (drawingContext == null)
				throw new ArgumentNullException(nameof(drawingContext));

			var translatedStart = Transform.Transform(Start);
			var translatedEnd = Transform.Transform(End);

			// Drawn first so it lies underneath as a 3-wide, 20%-opaque dark blue halo.
			var strokeBrush = new SolidColorBrush(Colors.DarkBlue) { Opacity = .2 };
			strokeBrush.Freeze();
			var penStroke = new Pen(strokeBrush, 3);
			penStroke.Freeze();
			drawingContext.DrawLine(penStroke, translatedStart, translatedEnd);

			// The black dashed line drawn over this leaves white in its gaps, so the line
			// alternates black and white.
			var pen = new Pen(Brushes.White,
				LineWidth);
			pen.Freeze();
			drawingContext.DrawLine(pen, translatedStart, translatedEnd);

			var dashStyle = new DashStyle();
			// A single entry makes dash and gap equal, each 4 pen thicknesses long.
			dashStyle.Dashes.Add(4);
			dashStyle.Freeze();

			var penb = new Pen(Brushes.Black,
				LineWidth)
			{
				DashStyle = dashStyle
			};
			penb.Freeze();

			drawingContext.DrawLine(penb, translatedStart, translatedEnd);
			// Called last, so anything the base draws appears on top.
			base.Draw(drawingContext);
		}
	}
}
