/*
 * Shows a Hough image and exposes the EBSD bands drawn over it. Setting HoughImage wraps the image
 * in Display256LinearARGBData and assigns that as DisplayImage, or clears DisplayImage when the
 * image is null. The viewer owns a fixed band collection exposed through the read-only EbsdBands
 * property. An ObservableCollectionListAdapter receives that collection as its source in the
 * constructor and, once the template is applied, the PART_Bands renderer's collection as its
 * target. A HoughPointerTool installed as the editor tool writes HoveredHoughCoordinate.
 */
using NORVOLOR.Mustang.Controls.ImageViewers.Hough.EditorTools;
using NORVOLOR.Mustang.Controls.ImageViewers.Hough.Renderers;
using NORVOLOR.Mustang.Controls.Utilities.Collections;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Image;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Hough;

public partial class HoughImageViewer : ImageViewer
{
	public static readonly DependencyProperty HoughImageProperty = DependencyProperty.Register(
		nameof(HoughImage), typeof(HoughImage), typeof(HoughImageViewer),
		new FrameworkPropertyMetadata(null, OnHoughImageChanged));

	/// <summary>
	/// The key stays private, so outside code can change the collection's contents but cannot
	/// replace the collection.
	/// </summary>
	private static readonly DependencyPropertyKey EbsdBandsKey = DependencyProperty.RegisterReadOnly(
		nameof(EbsdBands), typeof(ObservableCollection<EbsdBand>), typeof(HoughImageViewer),
		new FrameworkPropertyMetadata(null));

	public static readonly DependencyProperty EbsdBandsProperty = EbsdBandsKey.DependencyProperty;

	public static readonly DependencyProperty SelectedBandProperty = DependencyProperty.Register(
		nameof(SelectedBand), typeof(EbsdBand), typeof(HoughImageViewer),
		new FrameworkPropertyMetadata(null));

	public static readonly DependencyProperty EbsdEnvironmentProperty = DependencyProperty.Register(
		nameof(EbsdEnvironment), typeof(EbsdEnvironment), typeof(HoughImageViewer),
		new FrameworkPropertyMetadata(null));

	public static readonly DependencyProperty DisplayAllBandsProperty = DependencyProperty.Register(
		nameof(DisplayAllBands), typeof(bool), typeof(HoughImageViewer),
		new FrameworkPropertyMetadata(true));

	/// <summary>
	/// Null whenever the pointer is outside the image or no image is shown.
	/// </summary>
	public static readonly DependencyProperty HoveredHoughCoordinateProperty =
		DependencyProperty.Register(nameof(HoveredHoughCoordinate), typeof(Point?),
			typeof(HoughImageViewer), new FrameworkPropertyMetadata(null));

	private readonly List<EbsdBand> bandsList;
	private readonly ObservableCollection<EbsdBand> observableBandList;
	private readonly ObservableCollectionListAdapter<EbsdBand> bandListSynchroniser;
	private readonly HoughPointerTool houghPointerTool;

	public HoughImage HoughImage
	{
		get
		{
			return (HoughImage)GetValue(HoughImageProperty);
		}

		set
		{
			SetValue(HoughImageProperty, value);
		}
	}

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

	public EbsdEnvironment EbsdEnvironment
	{
		get
		{
			return (EbsdEnvironment)GetValue(EbsdEnvironmentProperty);
		}

		set
		{
			SetValue(EbsdEnvironmentProperty, value);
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

	public Point? HoveredHoughCoordinate
	{
		get
		{
			return (Point?)GetValue(HoveredHoughCoordinateProperty);
		}

		set
		{
			SetValue(HoveredHoughCoordinateProperty, value);
		}
	}

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors")]
	public HoughImageViewer()
	{
		InitializeComponent();
		bandsList = [];
		// The constructor copies the list's items, none here, so the collection does not track
		// bandsList afterwards.
		observableBandList = new ObservableCollection<EbsdBand>(bandsList);
		SetValue(EbsdBandsKey, observableBandList);
		bandListSynchroniser = new ObservableCollectionListAdapter<EbsdBand>
		{
			Collection = observableBandList
		};
		houghPointerTool = new HoughPointerTool();
		EditorTool = houghPointerTool;
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// The part is optional; without it the adapter gets no target. A PART_Bands of another
		// type makes this cast throw InvalidCastException.
		var renderer = (EbsdBandsRenderer?)GetTemplateChild("PART_Bands");
		if (renderer is not null)
		{
			bandListSynchroniser.TargetList = renderer.EbsdBands;
			// Populate runs only after the target is set. OnApplyTemplate can run again when a new
			// template is applied, and the target is then reassigned.
			bandListSynchroniser.Populate();
		}
	}

	private static void OnHoughImageChanged(DependencyObject? d, DependencyPropertyChangedEventArgs e)
	{
		if (d is not null)
		{
			if (d is HoughImageViewer viewer)
			{
				var image = viewer.HoughImage;
				// A null image clears DisplayImage, which HoughPointerTool then treats as no
				// image: the hover coordinate goes to null and the cursor becomes an arrow.
				if (image is not null)
				{
					var imageCorrection = new Display256LinearARGBData(image);
					viewer.DisplayImage = imageCorrection;
				}
				else
				{
					viewer.DisplayImage = null;
				}
			}
		}
	}
}
