/*
 * Draws each EBSD band as a cross at its transformed Hough coordinate, labelled in a rounded box
 * with its 1-based position in EbsdBands. The renderer owns its band collection and listens to it
 * through a weak CollectionChangedEventManager subscription. Collection changes, and changes to
 * the colour, brush, selection and display properties, all go through OnDrawingPropertyChanged.
 * Draw renders either every band, marking the one that is reference-equal to SelectedBand, or only
 * the selected band. Label placement tries four positions around the cross and keeps the first
 * that fits inside the transformed image rectangle.
 */
using NORVOLOR.Mustang.Controls.Annotations;
using NORVOLOR.Mustang.Data.Ebsd;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Hough.Renderers;

public sealed class EbsdBandsRenderer : AnnotationRenderer, IWeakEventListener
{
	/// <summary>
	/// Read-only with a private key, so the collection is never replaced; HoughImageViewer uses it
	/// as its adapter target.
	/// </summary>
	private static readonly DependencyPropertyKey EbsdBandsKey = DependencyProperty.RegisterReadOnly(
		nameof(EbsdBands), typeof(ObservableCollection<EbsdBand>), typeof(EbsdBandsRenderer),
		new FrameworkPropertyMetadata(null, null));

	public static readonly DependencyProperty EbsdBandsProperty = EbsdBandsKey.DependencyProperty;

	public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register(
		nameof(BackgroundBrush), typeof(Brush), typeof(EbsdBandsRenderer), new UIPropertyMetadata(
			Brushes.LightGray, OnDrawingPropertyChanged));

	public static readonly DependencyProperty SelectedBackgroundBrushProperty = DependencyProperty.Register(
		nameof(SelectedBackgroundBrush), typeof(Brush), typeof(EbsdBandsRenderer), new UIPropertyMetadata(
			Brushes.Red, OnDrawingPropertyChanged));

	public static readonly DependencyProperty SelectedBandProperty = DependencyProperty.Register(
		nameof(SelectedBand), typeof(EbsdBand), typeof(EbsdBandsRenderer),
		new FrameworkPropertyMetadata(null, OnDrawingPropertyChanged));

	public static readonly DependencyProperty DisplayAllBandsProperty = DependencyProperty.Register(
		nameof(DisplayAllBands), typeof(bool), typeof(EbsdBandsRenderer),
		new FrameworkPropertyMetadata(true, OnDrawingPropertyChanged));

	public static readonly DependencyProperty ColorSelectedProperty = DependencyProperty.Register(
		nameof(ColorSelected), typeof(Color), typeof(EbsdBandsRenderer),
		new FrameworkPropertyMetadata(Colors.Red, OnDrawingPropertyChanged));

	public static readonly DependencyProperty ColorNormalProperty = DependencyProperty.Register(
		nameof(ColorNormal), typeof(Color), typeof(EbsdBandsRenderer),
		new FrameworkPropertyMetadata(Colors.Yellow, OnDrawingPropertyChanged));

	/// <summary>
	/// Cross and label colour for bands whose UserDefined flag is set; other bands use ColorNormal.
	/// </summary>
	public static readonly DependencyProperty ColorUserDefinedProperty = DependencyProperty.Register(
		nameof(ColorUserDefined), typeof(Color), typeof(EbsdBandsRenderer),
		new FrameworkPropertyMetadata(Colors.LightGreen, OnDrawingPropertyChanged));

	/// <summary>
	/// The font properties reuse TextElement's identifiers and metadata, so label text can be
	/// styled with the usual font settings.
	/// </summary>
	public static readonly DependencyProperty FontFamilyProperty = TextElement.FontFamilyProperty.AddOwner(
		typeof(EbsdBandsRenderer));

	public static readonly DependencyProperty FontSizeProperty = TextElement.FontSizeProperty.AddOwner(
		typeof(EbsdBandsRenderer));

	public static readonly DependencyProperty FontStretchProperty = TextElement.FontStretchProperty.AddOwner(
		typeof(EbsdBandsRenderer));

	public static readonly DependencyProperty FontStyleProperty = TextElement.FontStyleProperty.AddOwner(
		typeof(EbsdBandsRenderer));

	public static readonly DependencyProperty FontWeightProperty = TextElement.FontWeightProperty.AddOwner(
		typeof(EbsdBandsRenderer));

	private readonly ObservableCollection<EbsdBand> observableBandList;

	public ObservableCollection<EbsdBand> EbsdBands => (ObservableCollection<EbsdBand>)GetValue(EbsdBandsProperty);

	public EbsdBand SelectedBand
	{
		get
		{
			return (EbsdBand)GetValue(SelectedBandProperty);
		}

		set
		{
			SetValue(SelectedBandProperty, value);
		}
	}

	public Brush BackgroundBrush
	{
		get
		{
			return (Brush)GetValue(BackgroundBrushProperty);
		}

		set
		{
			SetValue(BackgroundBrushProperty, value);
		}
	}

	public Brush SelectedBackgroundBrush
	{
		get
		{
			return (Brush)GetValue(SelectedBackgroundBrushProperty);
		}

		set
		{
			SetValue(SelectedBackgroundBrushProperty, value);
		}
	}

	public Color ColorSelected
	{
		get
		{
			return (Color)GetValue(ColorSelectedProperty);
		}

		set
		{
			SetValue(ColorSelectedProperty, value);
		}
	}

	public Color ColorNormal
	{
		get
		{
			return (Color)GetValue(ColorNormalProperty);
		}

		set
		{
			SetValue(ColorNormalProperty, value);
		}
	}

	public Color ColorUserDefined
	{
		get
		{
			return (Color)GetValue(ColorUserDefinedProperty);
		}

		set
		{
			SetValue(ColorUserDefinedProperty, value);
		}
	}

	[Localizability(LocalizationCategory.Font)]
	public FontFamily FontFamily
	{
		get
		{
			return (FontFamily)GetValue(FontFamilyProperty);
		}

		set
		{
			SetValue(FontFamilyProperty, value);
		}
	}

	[TypeConverter(typeof(FontSizeConverter))]
	[Localizability(LocalizationCategory.None)]
	public double FontSize
	{
		get
		{
			return (double)GetValue(FontSizeProperty);
		}

		set
		{
			SetValue(FontSizeProperty, value);
		}
	}

	public FontStretch FontStretch
	{
		get
		{
			return (FontStretch)GetValue(FontStretchProperty);
		}

		set
		{
			SetValue(FontStretchProperty, value);
		}
	}

	public FontStyle FontStyle
	{
		get
		{
			return (FontStyle)GetValue(FontStyleProperty);
		}

		set
		{
			SetValue(FontStyleProperty, value);
		}
	}

	public FontWeight FontWeight
	{
		get
		{
			return (FontWeight)GetValue(FontWeightProperty);
		}

		set
		{
			SetValue(FontWeightProperty, value);
		}
	}

	public bool DisplayAllBands
	{
		get
		{
			return (bool)GetValue(DisplayAllBandsProperty);
		}

		set
		{
			SetValue(DisplayAllBandsProperty, value);
		}
	}

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors")]
	public EbsdBandsRenderer()
	{
		var bandsList = new List<EbsdBand>();
		observableBandList = new ObservableCollection<EbsdBand>(bandsList);
		// A weak listener keeps the collection from holding the renderer alive; the subscription
		// is made before the collection is published.
		CollectionChangedEventManager.AddListener(observableBandList, this);
		SetValue(EbsdBandsKey, observableBandList);
	}

	bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object? sender, EventArgs e)
	{
		// Events from CollectionChangedEventManager are reported as handled even when another
		// collection sent them, but only this renderer's own collection triggers a redraw.
		if (managerType == typeof(CollectionChangedEventManager))
		{
			if (ReferenceEquals(sender, observableBandList))
			{
				ObservableBandList_CollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
			}

			return true;
		}

		return false;
	}

	private void ObservableBandList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// No property changed here, so default event args are passed to the shared handler.
		OnDrawingPropertyChanged(this, default);
	}

	private void DrawBand(DrawingContext drawingContext, EbsdBand band, bool isSelected, int index)
	{
		const double lineWidth = 1.0;
		const double pointSize = 10;
		var point = band.HoughCoordinate;
		// HoughCoordinate is in image space. Transform maps it into display space, where the cross
		// and label sizes below are fixed.
		var displayPoint = Transform.Transform(point);
		Brush backBrush;
		Brush lineBrush;
		if (band.UserDefined)
		{
			lineBrush = new SolidColorBrush(ColorUserDefined);
		}
		else
		{
			lineBrush = new SolidColorBrush(ColorNormal);
		}

		var linePen = new Pen(lineBrush, lineWidth);
		Pen backPen;
		// Selected labels use SelectedBackgroundBrush with a 0.5 outline. Other labels use
		// BackgroundBrush with a zero-width pen, so they get no outline.
		if (isSelected)
		{
			backBrush = SelectedBackgroundBrush;
			backPen = new Pen(backBrush, 0.5);
		}
		else
		{
			backBrush = BackgroundBrush;
			backPen = new Pen(backBrush, 0);
		}

		// Two 10-unit lines cross at the point: for a display point (50,40) they run from (50,35)
		// to (50,45) and from (45,40) to (55,40).
		drawingContext.DrawLine(linePen, new Point(displayPoint.X, displayPoint.Y - (pointSize / 2d)),
			new Point(displayPoint.X, displayPoint.Y + (pointSize / 2d)));
		drawingContext.DrawLine(linePen, new Point(displayPoint.X - (pointSize / 2d), displayPoint.Y),
			new Point(displayPoint.X + (pointSize / 2d), displayPoint.Y));
		var text = index.ToString(CultureInfo.CurrentCulture);
		var typeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
		// The number is drawn in the band's line colour at 1.0 pixels per DIP.
		var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
			FontSize, lineBrush, 1.0);
		const double xMargin = 2;
		const double yMargin = 1;
		const double xOffset = 2;
		const double yOffset = 2;
		const double cornerRadius = 2;
		var textRectangle = GetTextRectangle(displayPoint, backPen, formattedText, xMargin, yMargin, xOffset, yOffset);
		var textPoint = textRectangle.TopLeft;
		// The text starts inside the box, offset by the margins, so the box is the text size plus
		// twice each margin.
		textPoint.Offset(xMargin, yMargin);
		drawingContext.DrawRoundedRectangle(backBrush, backPen, textRectangle, cornerRadius, cornerRadius);
		drawingContext.DrawText(formattedText, textPoint);
	}

	private Rect GetTextRectangle(in Point position, Pen backPen, FormattedText text, in double xMargin,
		in double yMargin, in double xOffset, in double yOffset)
	{
		var textSize = new Size(text.Width + (2 * xMargin), text.Height + (2 * yMargin));
		var left = position.X + xOffset;
		// Candidates are tried in this order: label up-right, up-left, down-right, then down-left
		// of the point. For example, with position (50,40), text 12×10, margins 2 and 1 and
		// offsets 2, the size is 16×12, left 52, right 32, top 26 and bottom 42. The first
		// candidate therefore spans x 52..68 and y 26..38.
		var right = position.X - (xOffset + (2 * xMargin) + text.Width);
		var top = position.Y - (yOffset + (2 * yMargin) + text.Height);
		var bottom = position.Y + yOffset;
		var positions = new[]
		{
			new Point(left, top),
			new Point(right, top),
			new Point(left, bottom),
			new Point(right, bottom)
		};
		var clipGeometry = new RectangleGeometry(Transform.TransformBounds(ImageRectangle));
		foreach (var p in positions)
		{
			var rect = new Rect(p, textSize);
			// GetRenderBounds widens the transformed image rectangle by the pen, and the first
			// candidate wholly inside it wins.
			if (clipGeometry.GetRenderBounds(backPen).Contains(rect))
			{
				return rect;
			}
		}

		// When no position fits, for example near a corner of a small image, the label goes
		// up-right and may extend past the image.
		return new Rect(positions[0], textSize);
	}

	/// <inheritdoc />
	public override void Draw(DrawingContext drawingContext)
	{
		if (drawingContext is null)
		{
			throw new ArgumentNullException(nameof(drawingContext));
		}

		// Rect.Empty has negative infinite width, so this check also skips drawing when there is
		// no image rectangle.
		if (ImageRectangle.Width <= 0 || ImageRectangle.Height <= 0)
		{
			return;
		}

		var bands = EbsdBands;
		if (DisplayAllBands)
		{
			if (bands is not null && bands.Count > 0)
			{
				foreach (var band in bands)
				{
					var isSelected = ReferenceEquals(band, SelectedBand);
					// IndexOf compares with Equals, so if a band occurs twice, both copies get the
					// label of the first.
					var index = 1 + bands.IndexOf(band);
					DrawBand(drawingContext, band, isSelected, index);
				}
			}
		}
		else
		{
			var band = SelectedBand;
			if (band is not null)
			{
				// The selected band is always drawn as selected. If it is not in EbsdBands,
				// IndexOf returns -1 and the label reads 0.
				var index = 1 + bands.IndexOf(band);
				DrawBand(drawingContext, band, true, index);
			}
		}
	}
}
