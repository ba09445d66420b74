/*
 * Draws an editable selection as a dashed, translucent rectangle over the chord region of
 * `ShapeMapArea`, with three labels giving its width, height and area in physical units and
 * pixels. `Draw` runs `DrawChordList`, then `CreateAnnotationLabels`, then `ArrangeAndDrawLabels`,
 * which measures each label with `CreateFormattedText` and paints it with `DrawLabel`. The three
 * `TextAnnotation` objects are created once and rewritten on every draw, and the
 * `textRow`/`textColumn` fields are scratch state for the layout pass. A redraw follows any change
 * to the area, to the area's `ScreenRegion`, or to any label or font property.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Documents;
using NORVOLOR.Mustang.Data.Regions;
using System.Windows.Shapes;
using System.Globalization;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.ReactiveExtensions;
using NORVOLOR.Mustang.Data.Image.Annotations;
using NORVOLOR.Mustang.Controls.Annotations;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Renderers
{
	/// <summary>
	/// Renderer class for a selection mask
	/// </summary>
	public class EditableSelectionRectangleRenderer : MicroscopeAnnotationRenderer
	{
		/// <summary>
		/// The change callback does two things: it moves the `ScreenRegion` subscription to the new
		/// area, and it triggers a redraw like every other drawing property.
		/// </summary>
		public static readonly DependencyProperty ShapeMapAreaProperty = DependencyProperty.Register(
			nameof(ShapeMapArea),
			typeof(MapArea),
			typeof(EditableSelectionRectangleRenderer),
			new FrameworkPropertyMetadata(OnShapeMapAreaChanged));

		/// <summary>
		/// Holds at most one subscription, to the current `ShapeMapArea`, so it can be disposed
		/// when the area is replaced or cleared.
		/// </summary>
		private IDisposable mapAreaPropertyChangedSubscription;
		public MapArea ShapeMapArea
		{
			get { return (MapArea)GetValue(ShapeMapAreaProperty); }
			set { SetValue(ShapeMapAreaProperty, value); }
		}

		/// <summary>
		/// The instance resubscription runs before the change goes to the shared
		/// `OnDrawingPropertyChanged` handler, so the old area is already unhooked when the redraw
		/// is requested.
		/// </summary>
		protected static void OnShapeMapAreaChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
		{
			if (d is EditableSelectionRectangleRenderer renderer)
				renderer.OnShapeMapAreaChanged(ea.NewValue as MapArea);

			OnDrawingPropertyChanged(d, ea);
		}

		private void OnShapeMapAreaChanged(MapArea mapArea)
		{
			// Disposes the old subscription first, so an area that has been replaced can no longer
			// cause redraws of this renderer.
			if(mapAreaPropertyChangedSubscription != null)
			{
				mapAreaPropertyChangedSubscription.Dispose();
				mapAreaPropertyChangedSubscription = null;
			}

			// A null area leaves no subscription. Only `ScreenRegion` notifications reach
			// `RefreshDrawing`, and other property changes on the area are filtered out.
			if (mapArea != null)
			{
				mapAreaPropertyChangedSubscription = mapArea.FromWeakPropertyChanged().WherePropertyIs(nameof(MapArea.ScreenRegion)).Subscribe(
					(e) =>
						{
							RefreshDrawing();
						});
			}
		}

		/// <summary>
		/// Background of each label. `DrawLabel` clones it before setting opacity, so the shared
		/// default `Brushes.CadetBlue`, which is frozen, is never modified.
		/// </summary>
		public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register(
			nameof(BackgroundBrush),
			typeof(Brush),
			typeof(EditableSelectionRectangleRenderer),
			new UIPropertyMetadata(Brushes.CadetBlue, OnDrawingPropertyChanged));
		public Brush BackgroundBrush
		{
			get { return (Brush)GetValue(BackgroundBrushProperty); }
			set { SetValue(BackgroundBrushProperty, value); }
		}

		public static readonly DependencyProperty LabelForegroundColorProperty = DependencyProperty.Register(
			nameof(LabelForegroundColor),
			typeof(Color),
			typeof(EditableSelectionRectangleRenderer),
			new UIPropertyMetadata(Colors.White, OnDrawingPropertyChanged));
		public Color LabelForegroundColor
		{
			get { return (Color)GetValue(LabelForegroundColorProperty); }
			set { SetValue(LabelForegroundColorProperty, value); }
		}

		/// <summary>
		/// Applied only to the label background brush, not to the text.
		/// </summary>
		public static readonly DependencyProperty LabelOpacityProperty = DependencyProperty.Register(
			nameof(LabelOpacity),
			typeof(double),
			typeof(EditableSelectionRectangleRenderer),
			new UIPropertyMetadata(1.0d, OnDrawingPropertyChanged));
		public double LabelOpacity
		{
			get { return (double)GetValue(LabelOpacityProperty); }
			set { SetValue(LabelOpacityProperty, value); }
		}

		/// <summary>
		/// Amount added on every side of the text's highlight bounds before the rounded background
		/// is drawn.
		/// </summary>
		public static readonly DependencyProperty LabelMarginProperty = DependencyProperty.Register(
			nameof(LabelMargin),
			typeof(double),
			typeof(EditableSelectionRectangleRenderer),
			new UIPropertyMetadata(5.0d, OnDrawingPropertyChanged));
		public double LabelMargin
		{
			get { return (double)GetValue(LabelMarginProperty); }
			set { SetValue(LabelMarginProperty, value); }
		}

		/// <summary>
		/// Used as both the X and Y corner radius of the label background.
		/// </summary>
		public static readonly DependencyProperty LabelRoundingProperty = DependencyProperty.Register(
			nameof(LabelRounding),
			typeof(double),
			typeof(EditableSelectionRectangleRenderer),
			new UIPropertyMetadata(5.0d, OnDrawingPropertyChanged));
		public double LabelRounding
		{
			get { return (double)GetValue(LabelRoundingProperty); }
			set { SetValue(LabelRoundingProperty, value); }
		}

		/// <summary>
		/// Reuses the `TextElement` font property identifiers. The static constructor gives this
		/// type redraw callbacks for them.
		/// </summary>
		public static readonly DependencyProperty FontFamilyProperty = TextElement.FontFamilyProperty.AddOwner(typeof(EditableSelectionRectangleRenderer));
		public FontFamily FontFamily
		{
			get { return (FontFamily)GetValue(FontFamilyProperty); }
			set { SetValue(FontFamilyProperty, value); }
		}

		public static readonly DependencyProperty FontSizeProperty = TextElement.FontSizeProperty.AddOwner(typeof(EditableSelectionRectangleRenderer));
		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public static readonly DependencyProperty FontStretchProperty = TextElement.FontStretchProperty.AddOwner(typeof(EditableSelectionRectangleRenderer));
		public FontStretch FontStretch
		{
			get { return (FontStretch)GetValue(FontStretchProperty); }
			set { SetValue(FontStretchProperty, value); }
		}

		public static readonly DependencyProperty FontStyleProperty = TextElement.FontStyleProperty.AddOwner(typeof(EditableSelectionRectangleRenderer));
		public FontStyle FontStyle
		{
			get { return (FontStyle)GetValue(FontStyleProperty); }
			set { SetValue(FontStyleProperty, value); }
		}

		public static readonly DependencyProperty FontWeightProperty = TextElement.FontWeightProperty.AddOwner(typeof(EditableSelectionRectangleRenderer));
		public FontWeight FontWeight
		{
			get { return (FontWeight)GetValue(FontWeightProperty); }
			set { SetValue(FontWeightProperty, value); }
		}

		/// <summary>
		/// Overrides the metadata of the five shared font properties for this type only, so a font
		/// change redraws the labels.
		/// </summary>
		static EditableSelectionRectangleRenderer()
		{
			FontFamilyProperty.OverrideMetadata(typeof(EditableSelectionRectangleRenderer), new FrameworkPropertyMetadata(OnDrawingPropertyChanged));
			FontSizeProperty.OverrideMetadata(typeof(EditableSelectionRectangleRenderer), new FrameworkPropertyMetadata(OnDrawingPropertyChanged));
			FontStretchProperty.OverrideMetadata(typeof(EditableSelectionRectangleRenderer), new FrameworkPropertyMetadata(OnDrawingPropertyChanged));
			FontStyleProperty.OverrideMetadata(typeof(EditableSelectionRectangleRenderer), new FrameworkPropertyMetadata(OnDrawingPropertyChanged));
			FontWeightProperty.OverrideMetadata(typeof(EditableSelectionRectangleRenderer), new FrameworkPropertyMetadata(OnDrawingPropertyChanged));
		}

		/// <summary>
		/// Anchor coordinates in untransformed region space. They are recomputed at the start of
		/// each `ArrangeAndDrawLabels` call and read only there.
		/// </summary>
		private double textRow0;
		private double textRow1;
		private double textColumn0;
		private double textColumn1;
		/// <summary>
		/// Reused label objects: their text, colour and size are overwritten by
		/// `CreateAnnotationLabels` on every draw.
		/// </summary>
		private TextAnnotation widthAnnotation;
		private TextAnnotation heightAnnotation;
		private TextAnnotation areaAnnotation;
		public EditableSelectionRectangleRenderer()
		{
			widthAnnotation = new TextAnnotation();
			heightAnnotation = new TextAnnotation();
			areaAnnotation = new TextAnnotation();
		}

		/// <summary>
		/// Requires a non-null `ShapeMapArea`, which `Draw` checks. Micrometres are divided by 1e6
		/// and square micrometres by 1e12 to give metres for `SIUnit` formatting. For example,
		/// `WidthUM` 2500 is passed as 0.0025. The area format receives a newline as its first
		/// argument.
		/// </summary>
		private void CreateAnnotationLabels()
		{
			widthAnnotation.FontColor = LabelForegroundColor;
			heightAnnotation.FontColor = LabelForegroundColor;
			areaAnnotation.FontColor = LabelForegroundColor;

			widthAnnotation.FontSize = FontSize;
			heightAnnotation.FontSize = FontSize;
			areaAnnotation.FontSize = FontSize;

			string widthUM = SIUnit.Metre.Format(ShapeMapArea.WidthUM / 1e6, CultureInfo.CurrentCulture);
			string heightUM = SIUnit.Metre.Format(ShapeMapArea.HeightUM / 1e6, CultureInfo.CurrentCulture);
			string areaUM2 = SIUnit.MetreSquared.Format(ShapeMapArea.AreaUM2 / 1e12, CultureInfo.CurrentCulture);
			widthAnnotation.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.CalculatorWidthLabelFormat, widthUM, ShapeMapArea.WidthPixels);
			heightAnnotation.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.CalculatorHeightLabelFormat, heightUM, ShapeMapArea.HeightPixels);
			areaAnnotation.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.CalculatorAreaLabelFormat, Environment.NewLine, areaUM2, ShapeMapArea.AreaPixels2);
		}

		private void ArrangeAndDrawLabels(DrawingContext drawingContext)
		{
			// Optimal position of labels calculation.
			// The labels are positioned sequentially in request order widthAnnotation, heightAnnotation, areaAnnotation
			// with one common chosen initial position left and bottom from the region,
			// or right and bottom from the region
			// or top and right from the region
			// or top and left from the region
			// based on whether it is possible to be wholly presented inside the viewBounds

			// Parameters
			bool preferHorizontally = true;
			bool preferVertically = true;

			// Preliminary view bounds estimation (exact viewBounds can be calculated only while Drawing, after formatted texts are created)
			var maxLabelSize = Transform.Inverse.TransformBounds(new Rect(new Point(0, 0), new Size(15, 15)));
			var region = ShapeMapArea.ChordRegion.Rectangle;

			// Column 0 sits a quarter of the way across the region and row 0 a third of the way
			// down. Column 1 and row 1 lie just past the right and bottom edges. For example, left
			// 100 and width 40 give column 0 = 110 and column 1 = 140 plus the offset.
			textColumn0 = region.Left + region.Width / 4;
			textColumn1 = region.Right + maxLabelSize.Width;
			textRow0 = region.Top + region.Height / 3;
			textRow1 = region.Bottom + maxLabelSize.Height;

			// The view bounds are compared in region space, so they are mapped through the inverse
			// transform as well.
			var viewBounds = CalculateViewBounds();

			// Check whether the width label fits into the window
			var viewBoundsInv = Transform.Inverse.TransformBounds(viewBounds);
			// If the right column passes 90% of the view's right edge, it moves back by the region
			// width, to the left edge plus the offset. It is clamped inside the view, and the
			// labels are then laid out to the left. The bottom row is handled the same way below.
			if (textColumn1 > 0.9 * viewBoundsInv.Right)
			{
				textColumn1 = textColumn1 - region.Width;
				if (textColumn1 < viewBoundsInv.Left)
					textColumn1 = viewBoundsInv.Left + maxLabelSize.Width;
				preferHorizontally = false;
			}
			if (textRow1 > 0.9 * viewBoundsInv.Bottom)
			{
				textRow1 = textRow1 - region.Height;
				if (textRow1 < viewBoundsInv.Top)
					textRow1 = viewBoundsInv.Top + maxLabelSize.Height;
				preferVertically = false;
			}

			// Initial width label position
			widthAnnotation.Position = this.Transform.Transform(new Point(textColumn0, textRow1));

			// Initial height label position
			heightAnnotation.Position = this.Transform.Transform(new Point(textColumn1, textRow0));

			// Initial area label position
			areaAnnotation.Position = this.Transform.Transform(new Point(textColumn1, textRow1));

			// Label sizes calculation
			var widthFormattedText = CreateFormattedText(widthAnnotation);
			// Measured after the initial positions are set, because the collision checks below
			// need the rendered text widths and heights.
			var heightFormattedText = CreateFormattedText(heightAnnotation);
			var areaFormattedText = CreateFormattedText(areaAnnotation);

			// Main procedure
			if (preferHorizontally)
			{
				// Width label at the left: the height and area labels move to 10 screen units past
				// the end of the width text, so they never overlap it horizontally.
				var possibleWidthLeft = widthAnnotation.Position.X + widthFormattedText.WidthIncludingTrailingWhitespace;
				if (heightAnnotation.Position.X < (possibleWidthLeft + 10))
				{
					heightAnnotation.Position = new Point(possibleWidthLeft + 10, heightAnnotation.Position.Y);
					areaAnnotation.Position = new Point(possibleWidthLeft + 10, areaAnnotation.Position.Y);
				}

				if (preferVertically)
				{
					// Despite its name, `hTextTop` is the bottom of the height text. The area and
					// width labels are pushed 10 units below it.
					var hTextTop = heightAnnotation.Position.Y + heightFormattedText.Height;
					if (areaAnnotation.Position.Y < (hTextTop + 10))
					{
						areaAnnotation.Position = new Point(areaAnnotation.Position.X, hTextTop + 10);
						widthAnnotation.Position = new Point(widthAnnotation.Position.X, hTextTop + 10);
					}
				}
				else
				{
					// Row 1 was moved up, so the area label sits above. The height label is pushed
					// below the area text instead.
					var textABottom = areaAnnotation.Position.Y + areaFormattedText.Height;
					if (heightAnnotation.Position.Y < (textABottom + 10))
					{
						heightAnnotation.Position = new Point(heightAnnotation.Position.X, textABottom + 10);
					}
				}
			}
			else
			{
				// Labels on the left side: the width label moves 10 units right of the wider of
				// the area and height texts.
				var possibleAreaLeft = areaAnnotation.Position.X + areaFormattedText.WidthIncludingTrailingWhitespace;
				var possibleHeightLeft = heightAnnotation.Position.X + heightFormattedText.WidthIncludingTrailingWhitespace;
				if (possibleHeightLeft > possibleAreaLeft)
					possibleAreaLeft = possibleHeightLeft;
				if (widthAnnotation.Position.X < (possibleAreaLeft + 10))
				{
					widthAnnotation.Position = new Point(possibleAreaLeft + 10, widthAnnotation.Position.Y);
				}

				if (preferVertically)
				{
					var hTextTop = heightAnnotation.Position.Y + heightFormattedText.Height;
					if (areaAnnotation.Position.Y < (hTextTop + 10))
					{
						areaAnnotation.Position = new Point(areaAnnotation.Position.X, hTextTop + 10);
						widthAnnotation.Position = new Point(widthAnnotation.Position.X, hTextTop + 10);
					}
				}
				else
				{
					var textABottom = areaAnnotation.Position.Y + areaFormattedText.Height;
					if (heightAnnotation.Position.Y < (textABottom + 10))
					{
						heightAnnotation.Position = new Point(heightAnnotation.Position.X, textABottom + 10);
					}
				}
			}

			// Drawn in this order, so a later label paints over an earlier one if they still
			// overlap.
			DrawLabel(drawingContext, widthAnnotation.Position, widthFormattedText);
			DrawLabel(drawingContext, heightAnnotation.Position, heightFormattedText);
			DrawLabel(drawingContext, areaAnnotation.Position, areaFormattedText);

		}

		/// <summary>
		/// The order matters: the label texts must be filled in before `ArrangeAndDrawLabels`
		/// measures them. Nothing is drawn while `ShapeMapArea` is null.
		/// </summary>
		public override void Draw(DrawingContext drawingContext)
		{
			if (drawingContext == null)
				throw new ArgumentNullException(nameof(drawingContext));

			if (ShapeMapArea != null)
			{
				DrawChordList(drawingContext);
				CreateAnnotationLabels();
				ArrangeAndDrawLabels(drawingContext);
			}
		}

		/// <summary>
		/// Assumes `ShapeMapArea` is non-null. The chord region's bounds are transformed to screen
		/// space and filled with 20%-opacity dark blue.
		/// </summary>
		public void DrawChordList(DrawingContext drawingContext)
		{
			var region = Transform.TransformBounds(ShapeMapArea.ChordRegion.Rectangle);
			var fillBrush = new SolidColorBrush(Colors.DarkBlue) { Opacity = 0.2 };
			fillBrush.Freeze();
			// A single dash value repeats as equal dash and gap lengths, scaled by the pen
			// thickness. Brushes, pen and dash style are frozen after setup.
			var dashStyle = new System.Windows.Media.DashStyle();
			dashStyle.Dashes.Add(4.0);
			dashStyle.Freeze();
			var pen = new Pen(Brushes.White, LineWidth) { DashStyle = dashStyle };
			pen.Freeze();

			drawingContext.DrawRectangle(fillBrush, pen, region);
		}

		/// <summary>
		/// Skips labels without formatted text, geometry or bounds, so no empty background is
		/// drawn.
		/// </summary>
		private void DrawLabel(DrawingContext drawingContext, Point textPos, FormattedText formattedText)
		{
			if (formattedText == null) return;

			var brush = BackgroundBrush.Clone();
			brush.Opacity = LabelOpacity;
			var geo = formattedText.BuildHighlightGeometry(textPos);
			if (geo == null) return;
			var r = geo.Bounds;
			if (r == Rect.Empty) return;

			// The background is drawn before the text, so the text stays on top.
			r.Inflate(new Size(LabelMargin, LabelMargin));
			drawingContext.DrawRoundedRectangle(brush, null, r, LabelRounding, LabelRounding);
			drawingContext.DrawText(formattedText, textPos);
		}

		/// <summary>
		/// Typeface comes from the renderer's font properties, while colour and size come from the
		/// annotation. Null text is measured as empty, with pixels-per-dip fixed at 1.0.
		/// </summary>
		private FormattedText CreateFormattedText(TextAnnotation textAnnotation)
		{
			var formattedFont = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
			var text = textAnnotation.Text ?? string.Empty;
			var textBrush = new SolidColorBrush(textAnnotation.FontColor);
			textBrush.Freeze();

			return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, formattedFont, textAnnotation.FontSize, textBrush, 1.0);
		}
	}
}
