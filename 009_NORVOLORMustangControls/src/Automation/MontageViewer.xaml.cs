/*
 * Shows a set of image fields as a zoomable, pannable montage on a WPF canvas, and passes mouse
 * and key input to an exchangeable edit tool. Montage coordinates map to screen pixels through
 * boundingBox, the montage area shown, and screenPerStage, the pixels per montage unit; every
 * conversion, zoom, pan and drag goes through these two fields. Changes to images, annotations,
 * canvas size or options call ScheduleMontageUpdate. The throttled subscription made in OnLoaded
 * then runs UpdateMontageImages on the dispatcher: Init fits the view when initAreaRequired is
 * set, UpdateMontageArea applies the field width, and RedisplayMontage places controls only for
 * fields on screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using NORVOLOR.Mustang.Automation.Montage;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Controls.Annotations;
using NORVOLOR.Mustang.Controls.Automation.EditTools;
using NORVOLOR.Mustang.Controls.ImageKey;
using NORVOLOR.Mustang.Controls.ImageViewers;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations;
using NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Renderers;
using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.ReactiveExtensions;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls.Automation
{
    /// <summary>
    /// A viewer that is intended to display the montage composed of the specified list of montage images and enable users to
    /// perform specified tasks using the supplied edit tool. 
    /// 
    /// Note that the edit tools for different workflows that have been constructed to date do not fit this class
    /// description well.
    /// </summary>
    public partial class MontageViewer : UserControl, INotifyPropertyChanged, IAutomationViewer
    {
        #region Private Fields

        /// <summary>
        /// Scale bar font size outside reporting mode. OnIsReportingPropertyChanged switches
        /// between this value and 22.
        /// </summary>
        private const double ScaleBarFontSizeDefault = 12;
        /// <summary>
        /// Lower and upper limits, in screen pixels, that DoZoom clamps fieldWidthPixels to. For
        /// example, zooming in by 2 from 20000 would give 40000, which is held at 32768.
        /// </summary>
        private const int MinTileSize = 8;
        private const int MaxTileSize = 32768;
        /// <summary>
        /// When false, DetermineMontageBounds and CreateImageBoxes use only fields whose
        /// HasBeenDisplayed is already true. CreateImageBoxes sets that flag on each field it
        /// shows, so a shown field keeps counting after this is turned off.
        /// </summary>
        private bool showNonAlignedFields = true;
        /// <summary>
        /// Set whenever the view must be fitted to the whole montage again. Init clears it after a
        /// fit succeeds. While it is true, UpdateMontageArea and RedisplayMontage return before
        /// drawing fields.
        /// </summary>
        private bool initAreaRequired = true;

        /// <summary>
        /// Holds one annotation-change subscription per ImageInfo instance. Repeated subscribe
        /// calls therefore never add a second subscription, and unsubscribe can find and dispose
        /// the right one.
        /// </summary>
        private readonly Dictionary<ImageInfo, IDisposable> imageInfoAnnotationsSubscriptions;
        /// <summary>
        /// Collects AnnotationsChanged events from all images, so the pipeline built in OnLoaded
        /// can merge bursts of them before anything is redrawn.
        /// </summary>
        private readonly Subject<AccumulationEventArgs<ImageInfo>> imageInfoAnnnotationsChanges;
        /// <summary>
        /// Every redraw request goes through this subject. Nothing listens until OnLoaded
        /// subscribes, so requests made before loading are dropped and OnLoaded redraws directly
        /// instead.
        /// </summary>
        private readonly Subject<Unit> montageUpdateSubject;
        /// <summary>
        /// Montage-coordinate rectangle currently shown on the canvas. After Init its aspect ratio
        /// matches the canvas; zooming resizes it about its centre and panning offsets it.
        /// </summary>
        private Rect boundingBox;
        /// <summary>
        /// Montage bounds as they stood at the last UpdateMontageArea call that got past its early
        /// returns. It is compared with boundingBox to decide whether the previous view showed the
        /// whole montage.
        /// </summary>
        private Rect lastMontageBounds;
        /// <summary>
        /// Screen pixels per montage unit. Screen x = (montage x - boundingBox.Left) *
        /// screenPerStage, and the reverse mapping divides by it.
        /// </summary>
        private double screenPerStage;
        /// <summary>
        /// Width of one field in screen pixels: the first image's field width times screenPerStage.
        /// Zooming changes this value and screenPerStage in the same ratio.
        /// </summary>
        private double fieldWidthPixels;
        private IDisposable imageCollSub;
        private IDisposable imageInfoSub;
        private IDisposable montageUpdateSub;
        /// <summary>
        /// True only inside OnIsReportingPropertyChanged, so that canvas size changes caused by its
        /// synchronous UpdateLayout do not schedule a redraw.
        /// </summary>
        private bool suppressMontageSizeChangedUpdate;
        /// <summary>
        /// Montage-coordinate corner where a rubber-band selection began. EndSelectionRectangle
        /// pairs it with the release point.
        /// </summary>
        private Point selectionRectangleStart;
        #endregion

        #region DependencyProperties

        //DisplayImages needs to keep track of image collection changes, images in the collection being added/removed.
        public static readonly DependencyProperty DisplayImagesProperty =
            DependencyProperty.Register("DisplayImages",
                                        typeof(ILockingCollection<ImageInfo>),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(default, OnDisplayImagesChanged));

        /// <summary>
        /// The tool that receives canvas mouse, wheel and key events. OnEditToolChanged refuses a
        /// switch while the current tool reports IsToolActive.
        /// </summary>
        public static readonly DependencyProperty EditToolProperty =
            DependencyProperty.Register("EditTool",
                                        typeof(AutomationEditToolBase),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(default, OnEditToolChanged));

        /// <summary>
        /// When true, DragSelectedFields makes dragged field controls half transparent and lifts
        /// them above all other fields until EndDraggingFields restores them.
        /// </summary>
        private static readonly DependencyProperty UseTransparentFieldDraggingProperty =
            DependencyProperty.Register("UseTransparentFieldDragging",
                                        typeof(bool),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(true));

        /// <summary>
        /// While the image collection is empty, changes here switch the viewer between the progress
        /// indicator and the no-images message.
        /// </summary>
        public static readonly DependencyProperty DisplayInProgressProperty =
            DependencyProperty.Register("DisplayInProgress",
                                        typeof(bool),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(false, DisplayInProgressIcon));

        // must be a subset of MontageBounds when in MontageBounds coordinates
        // equal to SelectionBoundsmm when in image collection coordinates, and a subset (normally) of SelectionBoundsPixels
        public static readonly DependencyProperty SelectionBoundsProperty =
            DependencyProperty.Register("SelectionBounds",
                                        typeof(Rect),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(Rect.Empty, OnSelectionBoundsChanged));

        // equal to SelectionBounds when in image collection coordinates and subset (normally) of SelectionBoundsPixels and in mm lengths
        public static readonly DependencyProperty SelectionBoundsmmProperty =
            DependencyProperty.Register("SelectionBoundsmm",
                                        typeof(Rect),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(Rect.Empty));

        // equal to SelectionBounds when in image collection coordinates and supersets SelectionBoundsmm and in pixels
        public static readonly DependencyProperty SelectionBoundsPixelsProperty =
            DependencyProperty.Register("SelectionBoundsPixels",
                                        typeof(Rect),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(Rect.Empty));

        // must be a subset of MontageBounds when in MontageBounds coordinates
        public static readonly DependencyProperty HighlightRegionProperty =
            DependencyProperty.Register("HighlightRegion",
                                        typeof(Rect),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(Rect.Empty, OnHighlightRegionChanged));

        /// <summary>
        /// The only property whose changes are re-raised through INotifyPropertyChanged, via
        /// OnDependencyPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ImageListProperty =
            DependencyProperty.Register("ImageList",
                                        typeof(ImageList),
                                        typeof(MontageViewer),
                                        new FrameworkPropertyMetadata(new ImageList(), OnDependencyPropertyChanged));

        /// <summary>
        /// Registered without metadata, so it defaults to false and has no change callback.
        /// </summary>
        public static readonly DependencyProperty IsColourKeyVisibleProperty =
            DependencyProperty.Register("IsColourKeyVisible",
                                        typeof(bool),
                                        typeof(MontageViewer));

        /// <summary>
        /// A change re-evaluates the context menu. Copying also needs exactly one selected field.
        /// </summary>
        public static readonly DependencyProperty CanCopyFieldSettingsProperty =
            DependencyProperty.Register("CanCopyFieldSettings",
                                        typeof(bool),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(false, OnCanCopyFieldSettingsChanged));

        /// <summary>
        /// A change refreshes the menu, because a selected field carrying this analysis id disables
        /// the delete item.
        /// </summary>
        public static readonly DependencyProperty ActiveAnalysisIdProperty =
            DependencyProperty.Register("ActiveAnalysisId",
                                        typeof(Guid),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(Guid.Empty, (d, e) => ((MontageViewer)d).UpdateMenuItemStates()));

        /// <summary>
        /// A change refreshes the menu. Delete is enabled only when this is true and the selection
        /// is non-empty.
        /// </summary>
        public static readonly DependencyProperty CanDeleteFieldsProperty =
            DependencyProperty.Register("CanDeleteFields",
                                        typeof(bool),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(false, (d, e) => ((MontageViewer)d).UpdateMenuItemStates()));

        /// <summary>
        /// Frozen translate-then-scale group, rebuilt by CreateImageBoxes on every redraw that
        /// reaches the fields.
        /// </summary>
        public static readonly DependencyProperty MontageTransformProperty =
            DependencyProperty.Register("MontageTransform",
                                        typeof(Transform),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Set by SetMontageBounds to the montage width times the full scale deflection found in
        /// DetermineMontageBounds.
        /// </summary>
        public static readonly DependencyProperty MontageWidthmmProperty =
            DependencyProperty.Register(nameof(MontageWidthmm),
                                        typeof(double),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(0.0));

        public static readonly DependencyProperty ScaleBarBackgroundProperty =
            DependencyProperty.Register(nameof(ScaleBarBackground),
                                        typeof(Brush),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty ScaleBarFontSizeProperty =
            DependencyProperty.Register(nameof(ScaleBarFontSize),
                                        typeof(double),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(ScaleBarFontSizeDefault));

        /// <summary>
        /// AffectsRender makes brush changes, such as the swap in reporting mode, trigger a new
        /// render pass.
        /// </summary>
        public static readonly DependencyProperty ScaleBarForegroundProperty =
            DependencyProperty.Register(nameof(ScaleBarForeground),
                                        typeof(Brush),
                                        typeof(MontageViewer),
                                        new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// This flag is the user's choice. IsScaleBarVisible is derived from it together with
        /// whether images exist and whether the view has a usable field width.
        /// </summary>
        public static readonly DependencyProperty IsScaleBarEnabledProperty =
            DependencyProperty.Register(nameof(IsScaleBarEnabled),
                                        typeof(bool),
                                        typeof(MontageViewer),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnIsScaleBarEnabledPropertyChanged));

        /// <summary>
        /// Set by this class, never by a binding source alone. The enabled callback,
        /// UpdateMontageArea and UpdateOnNoMontageData all write it.
        /// </summary>
        public static readonly DependencyProperty IsScaleBarVisibleProperty =
            DependencyProperty.Register(nameof(IsScaleBarVisible),
                                        typeof(bool),
                                        typeof(MontageViewer),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// A change schedules a redraw, so existing ImageBox controls get their OverlayImage set or
        /// cleared.
        /// </summary>
        public static readonly DependencyProperty IsOverlayVisibleProperty =
            DependencyProperty.Register(nameof(IsOverlayVisible),
                                        typeof(bool),
                                        typeof(MontageViewer),
                                        new FrameworkPropertyMetadata(true, OnOverlayVisiblePropertyChanged));

        /// <summary>MontageBounds represents the sum of all of the Field bounds in MontageCanvas coordinates. MontageBounds is
        /// the area drawn in the MontageCanvas, and so MontageBounds determines what fields will appear in the MontageCanvas 
        /// even if they do not have a Control associated for the field. If a change in any field invalidates the area represented 
        /// by MontageBounds then MontageBounds needs to be determined again.</summary>
        public static readonly DependencyProperty MontageBoundsProperty =
            DependencyProperty.Register(nameof(MontageBounds),
                                        typeof(Rect),
                                        typeof(MontageViewer),
                                        new PropertyMetadata(default(Rect)));

        /// <summary>
        /// Reporting mode swaps the scale bar brush and font size through
        /// OnIsReportingPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsReportingProperty =
            DependencyProperty.Register(nameof(IsReporting),
                                        typeof(bool),
                                        typeof(MontageViewer),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, OnIsReportingPropertyChanged));

        #endregion DependencyProperties

        /// <summary>
        /// Keeps track of the montage images related to the DisplayImages.
        /// </summary>
        public ILockingCollection<ImageInfo> DisplayImages
        {
            get => (ILockingCollection<ImageInfo>)GetValue(DisplayImagesProperty);
            // Assigning a new collection runs OnDisplayImagesChanged. That callback moves all
            // subscriptions to the new collection and discards cached controls.
            set => SetValue(DisplayImagesProperty, value);
        }

        // keeps track of mouse move, mouse down, mouse up, mouse wheel, key down and key up operations and the cursor display.
        public AutomationEditToolBase EditTool
        {
            get => (AutomationEditToolBase)GetValue(EditToolProperty);
            set => SetValue(EditToolProperty, value);
        }

        public bool UseTransparentFieldDragging
        {
            get => (bool)GetValue(UseTransparentFieldDraggingProperty);
            set => SetValue(UseTransparentFieldDraggingProperty, value);
        }

        public bool DisplayInProgress
        {
            get => (bool)GetValue(DisplayInProgressProperty);
            set => SetValue(DisplayInProgressProperty, value);
        }


        public Rect SelectionBounds
        {
            get => (Rect)GetValue(SelectionBoundsProperty);
            set
            {
                SetValue(SelectionBoundsProperty, value);
                // Only assignments through this setter refresh the region-size texts. SetValue
                // calls made directly, as data binding does, run only OnSelectionBoundsChanged.
                UpdateRegionSizes();
            }
        }

        public Rect SelectionBoundsmm
        {
            get => (Rect)GetValue(SelectionBoundsmmProperty);
            set => SetValue(SelectionBoundsmmProperty, value);
        }

        public Rect SelectionBoundsPixels
        {
            get => (Rect)GetValue(SelectionBoundsPixelsProperty);
            set => SetValue(SelectionBoundsPixelsProperty, value);
        }

        public Rect HighlightRegion
        {
            get => (Rect)GetValue(HighlightRegionProperty);
            set => SetValue(HighlightRegionProperty, value);
        }

        public ImageList ImageList
        {
            get => (ImageList)GetValue(ImageListProperty);
            set => SetValue(ImageListProperty, value);
        }

        public bool IsColourKeyVisible
        {
            get => (bool)GetValue(IsColourKeyVisibleProperty);
            set => SetValue(IsColourKeyVisibleProperty, value);
        }

        public bool CanCopyFieldSettings
        {
            get => (bool)GetValue(CanCopyFieldSettingsProperty);
            set => SetValue(CanCopyFieldSettingsProperty, value);
        }

        /// <summary>
        /// Indicates the id of the active analysis. Fields with this analysis id may not be deleted.
        /// </summary>
        public Guid ActiveAnalysisId
        {
            get => (Guid)GetValue(ActiveAnalysisIdProperty);
            set => SetValue(ActiveAnalysisIdProperty, value);
        }

        /// <summary>
        /// Restricts when fields can be deleted.
        /// </summary>
        public bool CanDeleteFields
        {
            get => (bool)GetValue(CanDeleteFieldsProperty);
            set => SetValue(CanDeleteFieldsProperty, value);
        }

        // the view of the montage images can include images with no/undefined offsets meaning the origin of these images will all be at the montage origin. However there are some workflows that do not
        // use any fields with offsets and so including these origin based images is undesirable.
        public bool ShowNonAlignedFields
        {
            // A plain field, not a dependency property, so assigning it does not redraw anything.
            // SetShowNonAlignedFields does the redraw.
            get => showNonAlignedFields;
            set => showNonAlignedFields = value;
        }

        public Transform MontageTransform
        {
            get => (Transform)GetValue(MontageTransformProperty);
            set => SetValue(MontageTransformProperty, value);
        }

        public event EventHandler<SelectedImageInfoEventArgs> CopyFieldSettings;

        public event EventHandler<SelectedImageInfoEventArgs> GuidedAlign;

        public double MontageWidthmm
        {
            get => (double)GetValue(MontageWidthmmProperty);
            set => SetValue(MontageWidthmmProperty, value);
        }

        public Brush ScaleBarBackground
        {
            get => (Brush)GetValue(ScaleBarBackgroundProperty);
            set => SetValue(ScaleBarBackgroundProperty, value);
        }

        public double ScaleBarFontSize
        {

            get => (double)GetValue(ScaleBarFontSizeProperty);
            set => SetValue(ScaleBarFontSizeProperty, value);
        }

        public Brush ScaleBarForeground
        {
            get => (Brush)GetValue(ScaleBarForegroundProperty);
            set => SetValue(ScaleBarForegroundProperty, value);
        }

        public bool IsScaleBarEnabled
        {
            get => (bool)GetValue(IsScaleBarEnabledProperty);
            set => SetValue(IsScaleBarEnabledProperty, value);
        }

        public bool IsScaleBarVisible
        {
            get => (bool)GetValue(IsScaleBarVisibleProperty);
            set => SetValue(IsScaleBarVisibleProperty, value);
        }

        public bool IsOverlayVisible
        {
            get => (bool)GetValue(IsOverlayVisibleProperty);
            set => SetValue(IsOverlayVisibleProperty, value);
        }

        public Rect MontageBounds
        {
            get => (Rect)GetValue(MontageBoundsProperty);
            set => SetValue(MontageBoundsProperty, value);
        }

        public bool IsReporting
        {
            get => (bool)GetValue(IsReportingProperty);
            set => SetValue(IsReportingProperty, value);
        }

        public event EventHandler<SelectedPointEventArgs> SelectedPoint;


        public MontageViewer()
        {
            // The subjects and dictionary created below are never replaced, so OnLoaded can
            // rebuild its subscriptions after any number of unloads.
            InitializeComponent();
            imageInfoAnnotationsSubscriptions = new Dictionary<ImageInfo, IDisposable>();
            imageInfoAnnnotationsChanges = new Subject<AccumulationEventArgs<ImageInfo>>();
            montageUpdateSubject = new Subject<Unit>();
            // Makes the control focusable, so MontageCanvas_MouseDown can take keyboard focus and
            // key events reach the edit tool.
            Focusable = true;
        }

        /// <summary>
        /// Re-raises a dependency property change as PropertyChanged under the property's
        /// registered name. Non-MontageViewer senders are ignored.
        /// </summary>
        private static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is MontageViewer myCtl))
            {
                return;
            }
            myCtl.OnPropertyChanged(new PropertyChangedEventArgs(e.Property.Name));
        }

        /// <summary>
        /// A new selection refreshes the menu, since the clear-selection item depends on it, and
        /// redraws the selection rectangle on screen.
        /// </summary>
        private static void OnSelectionBoundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var montageViewer = (MontageViewer)d;
            montageViewer.UpdateMenuItemStates();
            montageViewer.RedisplayMontage();
        }

        private static void OnHighlightRegionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var montageViewer = (MontageViewer)d;
            montageViewer.RedisplayMontage();
        }

        private static void OnCanCopyFieldSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var montageViewer = (MontageViewer)d;
            montageViewer.UpdateMenuItemStates();
        }

        /// <summary>
        /// Turning non-aligned fields on can only add fields, so the bounds are recomputed and a
        /// refit is requested if the current view no longer covers them. Turning them off only
        /// schedules a redraw.
        /// </summary>
        public void SetShowNonAlignedFields(bool showNonAlignedFields)
        {
            ShowNonAlignedFields = showNonAlignedFields;
            if (ShowNonAlignedFields)
            {
                DetermineMontageBounds();
                BoundsChangedIsFitToDisplayAppropriate();
            }
            ScheduleMontageUpdate();
        }

        /// <summary>
        /// Order matters here. Per-image subscriptions are first removed from the old collection.
        /// Then the collection and image subscriptions move to the new one. Finally cached controls
        /// are discarded and a fit is requested.
        /// </summary>
        private static void OnDisplayImagesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MontageViewer montageViewer = (MontageViewer)d;
            var oldList = e.OldValue as ILockingCollection<ImageInfo>;
            montageViewer.UnsubscribeFromImages(oldList);
            montageViewer.SubscribeToImagesCollectionChanging();
            montageViewer.ProcessDisplayImagesChanged();
        }

        /// <summary>
        /// Rebuilds each context menu item's enabled state from one pass over the images under the
        /// read lock. The work is wrapped in ExecuteOnDispatcherThread before any menu item is
        /// touched.
        /// </summary>
        private void UpdateMenuItemStates()
        {
            this.ExecuteOnDispatcherThread(() =>
            {
                var selectedImagesCount = 0;
                int displayImagesCount = 0;
                var things3dPresented = false;
                bool activeAnalysisPresent = false;
                ILockingCollection<ImageInfo> images = DisplayImages;
                if (images != null)
                {
                    using (images.ReadLock)
                    {
                        displayImagesCount = images.Count;
                        foreach (var image in images)
                        {
                            if (image.IsSelected)
                            {
                                selectedImagesCount++;
                                // Only selected fields are compared with ActiveAnalysisId. One
                                // match is enough to disable delete.
                                if (!activeAnalysisPresent && image.Field.AnalysisId == ActiveAnalysisId)
                                {
                                    activeAnalysisPresent = true;
                                }
                            }

                            // Any field, selected or not, with a non-zero X or Y offset counts as
                            // adjusted and enables Discard Adjustments. Z is not checked.
                            if (image.Field.Offset.X == 0 && image.Field.Offset.Y == 0)
                            {
                                continue;
                            }
                            things3dPresented = true;
                        }
                    }
                }

                // Fit to display and guided align need at least one image; bring-to-front and
                // send-to-back need at least one selected image.
                menuFitImageToDisplay.IsEnabled = displayImagesCount > 0;
                menuBringFieldsToFront.IsEnabled = selectedImagesCount > 0;
                menuSendFieldsToBack.IsEnabled = selectedImagesCount > 0;
                // Delete needs three things: a selection, no selected field from the active
                // analysis, and CanDeleteFields. For example, two selected fields where one
                // carries ActiveAnalysisId leave delete disabled.
                menuDeleteFields.IsEnabled = selectedImagesCount > 0 && !activeAnalysisPresent && CanDeleteFields;
                menuGuidedAlign.IsEnabled = displayImagesCount > 0;
                // Copying field settings starts from a single source field, so exactly one
                // selected field is required.
                menuCopyFieldSettings.IsEnabled = (selectedImagesCount == 1) && CanCopyFieldSettings;
                // Deselect works only while a selection rectangle exists.
                menuDeselectRegion.IsEnabled = !SelectionBounds.IsEmpty;
                menuDiscardAdjustments.IsEnabled = things3dPresented;
            });
        }

        /// <summary>
        /// Clears the canvas and drops every cached control, adorner and renderer reference. The
        /// next redraw then recreates them for the new collection, and a full fit is requested.
        /// </summary>
        private void ProcessDisplayImagesChanged()
        {
            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images == null)
            {
                return;
            }

            MontageCanvas.Children.Clear();

            using (images.ReadLock)
            {
                foreach (var image in images)
                {
                    image.Control = null;
                    image.Adorner = null;
                    image.AnnotationRenderer = null;
                }
            }

            // The region texts depend on the new collection's first image, so they are recomputed
            // before the redraw is scheduled.
            UpdateRegionSizes();
            initAreaRequired = true;

            ScheduleMontageUpdate();
        }

        /// <summary>
        /// Converts SelectionBounds into millimetres and pixels, measured from boundingBox's
        /// top-left, and writes the width, height and area texts. It needs a non-empty selection
        /// and a first image whose acquisition area is a ScannedAreaOfInterest. Only the first
        /// image's values are used.
        /// </summary>
        public void UpdateRegionSizes()
        {
            if (SelectionBounds.IsEmpty)
            {
                return;
            }

            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images == null)
            {
                return;
            }

            ScannedAreaOfInterest scannedArea = null;
            double widthPixels = 0;
            using (images.ReadLock)
            {
                if (images.Count > 0)
                {
                    scannedArea = images[0].ImageCorrection.ImageData.AcquisitionArea as ScannedAreaOfInterest;
                    widthPixels = images[0].Width;
                }
            }

            if (scannedArea != null)
            {
                double fullScaleDeflection = scannedArea.FullScaleDeflectionmm;

                // Offsets relative to boundingBox. Width and height are differences of these
                // offsets, so they do not depend on boundingBox; only the X and Y positions do.
                double selectionBoundsYmm = SelectionBounds.Top - boundingBox.Top;
                double selectionBoundsXmm = SelectionBounds.Left - boundingBox.Left;
                double selectionBoundsBottommm = SelectionBounds.Bottom - boundingBox.Top;
                double selectionBoundsRightmm = SelectionBounds.Right - boundingBox.Left;

                // multiplying by the full scale deflection gives lengths in mm, by the image width gives lengths in pixels
                SelectionBoundsmm = new Rect(selectionBoundsXmm * fullScaleDeflection,
                                             selectionBoundsYmm * fullScaleDeflection,
                                             (selectionBoundsRightmm - selectionBoundsXmm) * fullScaleDeflection,
                                             (selectionBoundsBottommm - selectionBoundsYmm) * fullScaleDeflection);

                // Example: a selection 0.5 units wide, with full scale deflection 2 and a first
                // image 1024 wide, gives 1 mm and 512 pixels.
                SelectionBoundsPixels = new Rect(selectionBoundsXmm * widthPixels,
                                                 selectionBoundsYmm * widthPixels,
                                                 (selectionBoundsRightmm - selectionBoundsXmm) * widthPixels,
                                                 (selectionBoundsBottommm - selectionBoundsYmm) * widthPixels);

                // The mm values are divided by 1000 to give metres, and the area by 1e6 to give
                // square metres, before SIUnit formats them.
                string sWidthInMeters = SIUnit.Metre.Format(SelectionBoundsmm.Width / 1000, CultureInfo.CurrentCulture, 999);
                string sHeightInMeters = SIUnit.Metre.Format(SelectionBoundsmm.Height / 1000, CultureInfo.CurrentCulture, 999);
                string sAreaInSquaremeters = SIUnit.MetreSquared.Format(SelectionBoundsmm.Width * SelectionBoundsmm.Height / 1e6, CultureInfo.CurrentCulture, 99);

                // Pixel width, height and area are rounded to whole numbers before formatting.
                string sWidthInPixels = string.Format(CultureInfo.CurrentCulture, Controls.Properties.Resources.MontageViewerPixelsText, Math.Round(SelectionBoundsPixels.Width));
                string sHeightInPixels = string.Format(CultureInfo.CurrentCulture, Controls.Properties.Resources.MontageViewerPixelsText, Math.Round(SelectionBoundsPixels.Height));
                string sAreaInPixels = string.Format(CultureInfo.CurrentCulture, Controls.Properties.Resources.MontageViewerPixelsText, Math.Round(SelectionBoundsPixels.Width * SelectionBoundsPixels.Height));

                ctlRegionWidth.Text = string.Format(CultureInfo.CurrentCulture, Controls.Properties.Resources.MontageViewerWidthText, sWidthInMeters, sWidthInPixels);
                ctlRegionHeight.Text = string.Format(CultureInfo.CurrentCulture, Controls.Properties.Resources.MontageViewerHeightText, sHeightInMeters, sHeightInPixels);
                ctlArea.Text = string.Format(CultureInfo.CurrentCulture, Controls.Properties.Resources.MontageViewerAreaText, sAreaInSquaremeters, sAreaInPixels);
                return;
            }

            // Without a scanned area, the width and height texts are cleared and the millimetre
            // rectangle is reset to empty.
            ctlRegionHeight.Text = string.Empty;
            ctlRegionWidth.Text = string.Empty;
            SelectionBoundsmm = Rect.Empty;
        }

        /// <summary>
        /// Acts only when a collection exists and is empty. With images present, the progress and
        /// no-images elements are handled by RedisplayMontage and UpdateOnNoMontageData.
        /// </summary>
        private static void DisplayInProgressIcon(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MontageViewer montageViewer)
            {
                ILockingCollection<ImageInfo> imageInfos = montageViewer.DisplayImages;
                if (imageInfos != null)
                {
                    using (imageInfos.ReadLock)
                    {
                        if (imageInfos.Count == 0)
                        {
                            if (((bool)e.NewValue))
                            {
                                montageViewer.NoImageMessage.Visibility = Visibility.Hidden;
                                montageViewer.InProgress.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                montageViewer.NoImageMessage.Visibility = Visibility.Visible;
                                montageViewer.InProgress.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switching tools is rejected while the old tool is active. The message names both tool
        /// types; the new one may be null.
        /// </summary>
        private static void OnEditToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldEditTool = e.OldValue as AutomationEditToolBase;
            var newEditTool = e.NewValue as AutomationEditToolBase;
            // this should be possible however if we allow it, then we need to decide if we want the tool that was active to shutdown and to ignore any in flight messages
            // from it, or we require the tool to shut down and allow in flight messages to complete the task
            if ((oldEditTool != null) && (oldEditTool.IsToolActive))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Tried to switch EditTool in the MontageViewer while another tool was active. Old tool: {0}, New Tool: {1}",
                    oldEditTool.GetType().FullName, newEditTool?.GetType().FullName));
            }
        }

        /// <summary>
        /// The scale bar shows only when it is enabled and at least one image exists. With no
        /// collection at all, the visible flag is left as it was.
        /// </summary>
        private static void OnIsScaleBarEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MontageViewer montageViewer = d as MontageViewer;
            if (montageViewer != null)
            {
                var displayImagesHasItems = false;
                ILockingCollection<ImageInfo> images = montageViewer.DisplayImages;
                if (images != null)
                {
                    using (images.ReadLock)
                    {
                        displayImagesHasItems = images.Any();
                    }

                    montageViewer.IsScaleBarVisible = (bool)e.NewValue && displayImagesHasItems;
                }
            }
        }

        /// <summary>
        /// Rebuilds the overlays of field controls through a scheduled redraw, and forces an
        /// immediate render and layout pass.
        /// </summary>
        private static void OnOverlayVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MontageViewer montageViewer)
            {
                montageViewer.IsOverlayVisible = (bool)e.NewValue;
                montageViewer.ScheduleMontageUpdate();
                montageViewer.InvalidateVisual();
                montageViewer.UpdateLayout();
            }
        }

        /// <summary>
        /// The flag blocks the redraw that a size change from UpdateLayout would otherwise
        /// schedule; UpdateLayout is synchronous, so such a SizeChanged sees the flag set.
        /// FindResource throws if either brush key is missing from the application resources.
        /// </summary>
        private static void OnIsReportingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MontageViewer montageViewer)
            {
                montageViewer.suppressMontageSizeChangedUpdate = true;
                var isReporting = (bool)e.NewValue;
                var foregroundBrushKey = isReporting ? "ReportElementBrush" : "GenericBrush";
                montageViewer.ScaleBarForeground = Application.Current.FindResource(foregroundBrushKey) as Brush;
                montageViewer.ScaleBarFontSize = isReporting ? 22 : ScaleBarFontSizeDefault;
                montageViewer.InvalidateVisual();
                montageViewer.UpdateLayout();
                montageViewer.suppressMontageSizeChangedUpdate = false;
            }
        }

        /// <summary>
        /// Requests are ignored once the subject is disposed. Otherwise OnLoaded's subscription
        /// throttles them and runs them on the dispatcher.
        /// </summary>
        private void ScheduleMontageUpdate()
        {
            if (!montageUpdateSubject.IsDisposed)
            {
                montageUpdateSubject.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// The single redraw path: menus first, then a fit if one is pending, then the current
        /// field width, then control placement. Passing fieldWidthPixels makes UpdateMontageArea's
        /// ratio 1, so the zoom is kept and only visibility state and lastMontageBounds change.
        /// </summary>
        private void UpdateMontageImages()
        {
            UpdateMenuItemStates();

            Init();
            UpdateMontageArea(fieldWidthPixels);
            RedisplayMontage();
        }

        /// <summary>
        /// Walks the old images under their read lock and disposes each one's annotation
        /// subscription. A null collection does nothing.
        /// </summary>
        private void UnsubscribeFromImages(IReadOnlyLockingCollection<ImageInfo> oldImages)
        {
            if (oldImages != null)
            {
                using (oldImages.ReadLock)
                {
                    foreach (ImageInfo info in oldImages)
                    {
                        UnsubscribeFromImageInfoHighlights(info);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes any previous collection subscription first, so only one is live at a time.
        /// ChokeCollectionChanged bundles changes over 100 ms before
        /// OnDisplayImages_CollectionChanged sees them.
        /// </summary>
        private void SubscribeToImagesCollectionChanging()
        {
            imageCollSub?.Dispose();

            var images = DisplayImages;
            if (images != null)
            {
                imageCollSub = images.FromCollectionChanged()
                                     .ChokeCollectionChanged(TimeSpan.FromMilliseconds(100))
                                     .Subscribe(OnDisplayImages_CollectionChanged);
                // Images already in the collection get annotation subscriptions here. Images added
                // later are subscribed in the collection-changed handler.
                using (images.ReadLock)
                {
                    foreach (ImageInfo info in images)
                    {
                        SubscribeToImageInfoHighlights(info);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps AnnotationsChanged as an observable. Disposing the stored subscription detaches
        /// the event handler again.
        /// </summary>
        private void SubscribeToImageInfoHighlights(ImageInfo imageInfo)
        {
            if (!imageInfoAnnotationsSubscriptions.ContainsKey(imageInfo))
            {
                IDisposable annotationsChangedSubscription = Observable.FromEventPattern<AccumulationEventArgs<ImageInfo>>(eh => imageInfo.AnnotationsChanged += eh,
                                                                                                                    eh => imageInfo.AnnotationsChanged -= eh)
                                                                       .Subscribe(OnImageInfo_AnnotationsChanged);
                imageInfoAnnotationsSubscriptions.Add(imageInfo, annotationsChangedSubscription);
            }
        }

        private void UnsubscribeFromImageInfoHighlights(ImageInfo imageInfo)
        {
            // Removing the entry as well as disposing it lets a later subscribe for the same image
            // succeed.
            if (imageInfoAnnotationsSubscriptions.TryGetValue(imageInfo, out var subscription))
            {
                subscription.Dispose();
                imageInfoAnnotationsSubscriptions.Remove(imageInfo);
            }
        }

        /// <summary>
        /// Raw event path. It forwards each event's args into the shared subject, where OnLoaded's
        /// Choke pipeline merges them over 250 ms.
        /// </summary>
        private void OnImageInfo_AnnotationsChanged(System.Reactive.EventPattern<AccumulationEventArgs<ImageInfo>> e)
        {
            imageInfoAnnnotationsChanges.OnNext(e.EventArgs);
        }

        /// <summary>
        /// Merged event path. It redraws only the images named in the accumulated args, on the
        /// dispatcher. A null or empty accumulation does nothing.
        /// </summary>
        private void OnImageInfo_AnnotationsChanged(AccumulationEventArgs<ImageInfo> accumulatedArgs)
        {
            if (accumulatedArgs?.AccumulatedEventArgs == null || !accumulatedArgs.AccumulatedEventArgs.Any())
            {
                return;
            }

            // Enumerated into a list here, so the sequence is read before the dispatcher callback
            // runs.
            List<ImageInfo> distinctImages = accumulatedArgs.AccumulatedEventArgs.ToList();
            this.ExecuteOnDispatcherThread(() =>
            {
                // The displayed-field count is not needed for a partial redraw, so it is
                // discarded.
                CreateImageBoxes(distinctImages, out _);
            });
        }

        /// <summary>
        /// Handles bundled collection changes on the dispatcher. Move is not among the handled
        /// actions and is ignored. A Reset normally carries no item lists, so it only triggers the
        /// bounds recomputation and redraw.
        /// </summary>
        private void OnDisplayImages_CollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            this.ExecuteOnDispatcherThread(() =>
            {
                if ((e.Action == NotifyCollectionChangedAction.Reset) ||
                    (e.Action == NotifyCollectionChangedAction.Add) ||
                    (e.Action == NotifyCollectionChangedAction.Remove) ||
                    (e.Action == NotifyCollectionChangedAction.Replace))
                {
                    // New images get annotation subscriptions, so later annotation edits redraw
                    // them.
                    if (e.NewItems != null)
                    {
                        foreach (ImageInfo imageInfo in e.NewItems)
                        {
                            Rect boundingRect = MontageBounds;
                            boundingRect.Union(imageInfo.Field.Bounds);
                            SubscribeToImageInfoHighlights(imageInfo);
                        }
                    }

                    if (e.OldItems != null)
                    {
                        // Removed images lose their canvas control and annotation renderer at
                        // once, because redraws only visit images still in the collection.
                        foreach (ImageInfo info in e.OldItems)
                        {
                            if (info.Control != null)
                            {
                                MontageCanvas.Children.Remove(info.Control);
                                MontageCanvas.Children.Remove(info.AnnotationRenderer);
                                info.Control = null;
                                info.Adorner = null;
                                info.AnnotationRenderer = null;
                            }

                            UnsubscribeFromImageInfoHighlights(info);
                        }
                    }

                    // can't do simple union/unions because this may have introduced transparent gaps between the montage bounds and the bounding box of
                    // this montage viewer
                    DetermineMontageBounds();
                    // Recomputed after the bounds, because the first image used for the scan area
                    // may have changed.
                    UpdateRegionSizes();

                    // if something was removed from the montage then we want to show the whole montage
                    bool isInitAreaRequired = false;
                    // A removal always refits the whole montage. Otherwise a refit happens only if
                    // the new bounds outgrew a view that previously showed everything.
                    if (e.Action == NotifyCollectionChangedAction.Remove)
                    {
                        initAreaRequired = true;
                        isInitAreaRequired = true;
                    }

                    // the montage can transition from undefined bounds to defined bounds by adding a 3D image, or from defined bounds to undefined bounds by removing the last
                    // 3D image. When the current view is of the undefined bounds and we move to defined bounds we want to reset the view i.e. initAreaRequired = true; 
                    if (!isInitAreaRequired)
                    {
                        BoundsChangedIsFitToDisplayAppropriate();
                    }

                    // All the bookkeeping above happens synchronously; only the drawing is
                    // deferred to the throttled redraw.
                    ScheduleMontageUpdate();
                }
            });
        }

        // we want to recognize if the montage bounds area has changed, i.e. the new field bounds are no longer entirely contained in the displayed area.
        // If so set initAreaRequired = true;
        private void BoundsChangedIsFitToDisplayAppropriate()
        {
            // when the EditTool is running the MontageBounds can change when it shouldn't i.e. a field drag can result in the bounds changing. In this case
            // we do not want the fit to display values to change
            if (boundingBox.Contains(lastMontageBounds) && (!(boundingBox.Contains(MontageBounds))))
            {
                // Example: view (0,0,10,10), last bounds (1,1,5,5) and new bounds (1,1,12,5). The
                // view held the old bounds but not the new ones, so a refit is requested, unless
                // the edit tool is active, for example during a field drag.
                if ((EditTool == null) || (!(EditTool.IsToolActive)))
                {
                    initAreaRequired = true;
                }
            }
        }

        // this function determines the outermost bounds of all of the fields and then uses this
        // to set the dimensions of this montage
        private void DetermineMontageBounds()
        {
            // Stays 0 until the first image with a ScannedAreaOfInterest supplies a value, whether
            // or not that image is shown. Only that first value is used.
            double fullScaleDeflection = 0;
            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images == null)
            {
                SetMontageBounds(Rect.Empty, fullScaleDeflection);
                return;
            }

            using (images.ReadLock)
            {
                if (images.Count == 0)
                {
                    SetMontageBounds(Rect.Empty, fullScaleDeflection);
                    return;
                }

                // Starts from extreme values, so the first counted field sets all four sides.
                double top = double.MaxValue;
                double left = double.MaxValue;
                double right = double.MinValue;
                double bottom = double.MinValue;
                int usedFieldsCount = 0;

                foreach (ImageInfo imageInfo in images)
                {
                    // A field counts if it has been shown before or if non-aligned fields are
                    // allowed.
                    if (imageInfo.Field.HasBeenDisplayed || ShowNonAlignedFields)
                    {
                        left = Math.Min(left, imageInfo.Field.Bounds.Left);
                        top = Math.Min(top, imageInfo.Field.Bounds.Top);
                        right = Math.Max(right, imageInfo.Field.Bounds.Right);
                        bottom = Math.Max(bottom, imageInfo.Field.Bounds.Bottom);
                        usedFieldsCount++;
                    }

                    if (fullScaleDeflection == 0)
                    {
                        var scannedArea = imageInfo.ImageCorrection.ImageData.AcquisitionArea as ScannedAreaOfInterest;
                        if (scannedArea != null)
                        {
                            fullScaleDeflection = scannedArea.FullScaleDeflectionmm;
                        }
                    }
                }

                // If no field qualifies, the bounds become Rect.Empty, which Init treats as
                // nothing to fit.
                if (usedFieldsCount > 0)
                {
                    SetMontageBounds(new Rect(left, top, right - left, bottom - top), fullScaleDeflection);
                    return;
                }

                SetMontageBounds(Rect.Empty, fullScaleDeflection);
            }
        }

        private void SetMontageBounds(Rect newMontageBounds, double fieldFullScaleDeflectionmm)
        {
            // MontageBounds and MontageWidthmm are always set together here, so they stay
            // consistent.
            MontageBounds = newMontageBounds;
            MontageWidthmm = newMontageBounds.Width * fieldFullScaleDeflectionmm;
        }

        // Init uses the field width pixels to ensure that the boundingbox has the same aspect ratio as the display.
        private void Init()
        {
            // Reads the first image's field width. It is only called after SkipInitialization has
            // confirmed the collection is non-empty.
            double GetImageWidth()
            {
                ILockingCollection<ImageInfo> images = DisplayImages;
                using (images.ReadLock)
                {
                    Rect firstField = images[0].Field.Bounds;
                    return firstField.Width;
                }
            }

            // Returns true when no fit should happen: none was requested, a tool is active, the
            // canvas has no size yet, or there are no images. As a side effect it recomputes
            // MontageBounds, and it also skips when those bounds are empty.
            bool SkipInitialization()
            {
                // if we don't need to do an initial render skip
                if (!initAreaRequired)
                {
                    return true;
                }

                // because it is distracting whilst the user is using the montageviewer drag editing and moving tools
                if ((EditTool != null) && EditTool.IsToolActive)
                {
                    return true;
                }

                if ((MontageCanvas.ActualWidth == 0d) || (MontageCanvas.ActualHeight == 0d))
                {
                    return true;
                }

                // A using statement on a null ReadLock is allowed in C#. A null collection
                // therefore reaches the count check, where a null count fails the > 0 test.
                using (DisplayImages?.ReadLock)
                {
                    if (!(DisplayImages?.Count > 0))
                    {
                        return true;
                    }
                }

                DetermineMontageBounds();
                return MontageBounds.IsEmpty;
            }

            if (SkipInitialization())
            {
                return;
            }

            // Starts from the montage bounds and widens one axis, so the box matches the canvas
            // aspect ratio and the montage is centred.
            boundingBox = MontageBounds;

            double aspectRatio = MontageCanvas.ActualWidth / MontageCanvas.ActualHeight;
            double montageBoundsAspectRatio = MontageBounds.Width / MontageBounds.Height;

            // Example: canvas 800x400 (ratio 2) and bounds (0,0,3,3) (ratio 1). Then
            // screenPerStage = 400/3 ≈ 133.3, the box width is 800/133.3 = 6, and left = 0 -
            // (6-3)/2 = -1.5, so the box is (-1.5,0,6,3).
            if (aspectRatio > montageBoundsAspectRatio)
            {
                // the canvas is not as high as it is wide
                screenPerStage = MontageCanvas.ActualHeight / boundingBox.Height;
                double boundingBoxWidth = MontageCanvas.ActualWidth / screenPerStage;
                // add space to the left and right
                boundingBox = new Rect(boundingBox.Left - ((boundingBoxWidth - boundingBox.Width) / 2.0), boundingBox.Top, boundingBoxWidth, boundingBox.Height);
            }
            else
            {
                // the canvas is not as wide as is it high
                screenPerStage = MontageCanvas.ActualWidth / boundingBox.Width;
                double boundingBoxHeight = MontageCanvas.ActualHeight / screenPerStage;
                // add space above and below
                boundingBox = new Rect(boundingBox.Left, boundingBox.Top - ((boundingBoxHeight - boundingBox.Height) / 2.0), boundingBox.Width, boundingBoxHeight);
            }

            // With a first field 1 unit wide, that example gives fieldWidthPixels ≈ 133.3.
            // Clearing the flag lets UpdateMontageArea and RedisplayMontage draw.
            fieldWidthPixels = GetImageWidth() * screenPerStage;
            initAreaRequired = false;
        }

        // after the montage images are changed we have a set of characteristics for the MontageCanvas,
        // so use the current characteristics boundingBox and fieldWidth for the MontageCanvas
        private void UpdateMontageArea(double requestedFieldWidthPixels)
        {
            // Applies a requested field width by scaling screenPerStage and resizing boundingBox
            // about its centre. It also updates the no-images message and scale bar visibility.
            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images == null)
            {
                UpdateOnNoMontageData();
                return;
            }

            using (images.ReadLock)
            {
                if (images.Count == 0)
                {
                    UpdateOnNoMontageData();
                    return;
                }
            }
            // calculating the fieldWidthPixels when its meaning less to do so leads to chaos
            if (initAreaRequired)
            {
                // While a fit is pending the current scale means nothing, so the scale bar is
                // hidden and nothing else changes.
                IsScaleBarVisible = false;
                // nothing further to do
                return;
            }

            // Zero is what fieldWidthPixels holds before any fit has set it.
            if (requestedFieldWidthPixels == 0)
            {
                IsScaleBarVisible = false;
                // nothing further to do
                return;
            }

            // something will be displayed, so remove 'No Images to Display'
            NoImageMessage.Visibility = Visibility.Hidden;

            // Storing the bounds here gives BoundsChangedIsFitToDisplayAppropriate and
            // DiscardFieldsAdjustments the bounds of the last drawn view to compare against.
            lastMontageBounds = MontageBounds;
            double constrainedFieldWidthPixels = requestedFieldWidthPixels;

            // Example: fieldWidthPixels 100 and a request of 200 give a ratio of 2. screenPerStage
            // doubles, and a box (0,0,8,4) shrinks to half size about its centre, becoming
            // (2,1,4,2).
            double newOverOldWidth = constrainedFieldWidthPixels / fieldWidthPixels;
            fieldWidthPixels = constrainedFieldWidthPixels;

            screenPerStage *= newOverOldWidth;

            double deltaWidth = boundingBox.Width / newOverOldWidth;
            double deltaHeight = boundingBox.Height / newOverOldWidth;

            // Inflate with negative amounts shrinks the box. Each side moves by half the size
            // difference, so the centre stays where it was.
            boundingBox.Inflate((deltaWidth - boundingBox.Width) / 2, (deltaHeight - boundingBox.Height) / 2);

            // The scale bar is shown here when enabled but never hidden here; the early returns
            // and UpdateOnNoMontageData hide it.
            if (IsScaleBarEnabled)
            {
                IsScaleBarVisible = true;
            }
        }

        // No Montage data means that no fields will be displayed
        private void UpdateOnNoMontageData()
        {
            // The no-images message stays hidden while DisplayInProgress is set, so it does not
            // compete with the progress indicator.
            if (!DisplayInProgress)
            {
                NoImageMessage.Visibility = Visibility.Visible;
            }

            IsScaleBarVisible = false;
        }

        /// <summary>
        /// Places the selection and highlight rectangles. Then, unless a fit is pending, it
        /// creates, moves or removes field controls and updates the status text with the shown
        /// field count and the rounded field width.
        /// </summary>
        private void RedisplayMontage()
        {
            if (SelectionBounds == Rect.Empty)
            {
                ScreenSelectionPosition.Visibility = Visibility.Hidden;
            }
            else
            {
                ScreenSelectionPosition.Visibility = Visibility.Visible;
                // The selection and highlight rectangles are drawn even with no images, since they
                // do not depend on the collection.
                var selectionBoundsScreen = GetScreenPosition(SelectionBounds);
                ScreenSelectionPosition.SetValue(Canvas.TopProperty, selectionBoundsScreen.Top);
                ScreenSelectionPosition.SetValue(Canvas.LeftProperty, selectionBoundsScreen.Left);
                ScreenSelectionWidthHeight.Width = selectionBoundsScreen.Width;
                ScreenSelectionWidthHeight.Height = selectionBoundsScreen.Height;
            }

            if (HighlightRegion == Rect.Empty)
            {
                HighlightRectangle.Visibility = Visibility.Hidden;
            }
            else
            {
                HighlightRectangle.Visibility = Visibility.Visible;
                var highlightRegionScreen = GetScreenPosition(HighlightRegion);
                HighlightRectangle.SetValue(Canvas.TopProperty, highlightRegionScreen.Top);
                HighlightRectangle.SetValue(Canvas.LeftProperty, highlightRegionScreen.Left);
                HighlightRectangle.Width = highlightRegionScreen.Width;
                HighlightRectangle.Height = highlightRegionScreen.Height;
            }

            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images == null)
            {
                StatusDisplay.Text = string.Empty;
                return;
            }

            int displayedFieldCount = 0;
            using (images.ReadLock)
            {
                if (images.Count == 0)
                {
                    StatusDisplay.Text = string.Empty;
                    return;
                }

                // Field controls and the status text stay as they are until a fit has run.
                if (initAreaRequired)
                {
                    return;
                }

                // Reaching this point means there are images and a valid view, so the progress
                // indicator can be hidden.
                InProgress.Visibility = Visibility.Hidden;

                CreateImageBoxes(images, out displayedFieldCount);
            }

            // The count includes only fields whose control exists, which means fields at least
            // partly on the canvas.
            string sStatus = string.Format(CultureInfo.CurrentCulture, Controls.Properties.Resources.MontageViewerStatusDisplay, displayedFieldCount, (int)Math.Round(fieldWidthPixels));
            StatusDisplay.Text = sStatus;
        }

        /// <summary>
        /// Visits each eligible field, marks it as displayed, and builds MontageTransform from the
        /// smallest negated image offsets and the largest offset-plus-baseline extent. Fields
        /// outside the canvas contribute a zero offset and a zero baseline.
        /// </summary>
        private void CreateImageBoxes(IEnumerable<ImageInfo> displayImages,
                                      out int displayedFieldCount)
        {
            displayedFieldCount = 0;
            TransformGroup transformGroup = null;
            double xGroup = double.MaxValue;
            double yGroup = double.MaxValue;
            double maxRight = 0;
            foreach (ImageInfo imageInfo in displayImages)
            {
                if (imageInfo.Field.HasBeenDisplayed || ShowNonAlignedFields)
                {
                    // Once set, this keeps the field in the montage even after
                    // ShowNonAlignedFields is turned off.
                    imageInfo.Field.HasBeenDisplayed = true;
                    AddOneMontageImage(imageInfo, imageInfo.Field.ZOrder, out double baseLine, out Vector offset);
                    { // the image control is null when the field is outside the viewing region
                        if (imageInfo.Control != null)
                        {
                            displayedFieldCount++;
                        }

                        if (offset.X < xGroup)
                        {
                            xGroup = offset.X;
                        }

                        if (offset.Y < yGroup)
                        {
                            yGroup = offset.Y;
                        }

                        // track the maximum right side while we still have the offset we used to do these images
                        double right = offset.X + baseLine - xGroup;      
                        // right is measured from the smallest X offset seen so far, so it uses
                        // xGroup as it stood after this field was counted.
                        if (right > maxRight)
                        {
                            maxRight = right;
                        }
                    }
                }
            }

            // Montage width in pixels at the current zoom. Dividing it by maxRight gives the scale
            // from image data units to screen pixels.
            double scanAreaWidthPixels = MontageBounds.Width * fieldWidthPixels;

            // build the group transformation that moves the montage to point 0,0 and then scales it to the level required
            transformGroup = new TransformGroup();
            transformGroup.Children.Add(new TranslateTransform(xGroup, yGroup));

            double groupScaleFactorRatio = scanAreaWidthPixels / maxRight;
            transformGroup.Children.Add(new ScaleTransform(groupScaleFactorRatio, groupScaleFactorRatio));
            // Freezing makes the transform immutable before it is published through
            // MontageTransform.
            transformGroup.Freeze();

            MontageTransform = transformGroup;
        }

        /// <summary>
        /// Creates or updates the controls for one field if its screen rectangle meets the canvas,
        /// and removes them if it does not. Finally it syncs the selection adorner.
        /// </summary>
        private void AddOneMontageImage(ImageInfo imageInfo, int zIndex, out double baseLine,
                                        out Vector offset)
        {
            var screenBounds = GetScreenPosition(imageInfo.Field.Bounds);
            // A zero margin makes marginRect exactly the canvas area.
            var screenCrossingMargin = 0;

            var marginRect = new Rect(-screenCrossingMargin, -screenCrossingMargin, MontageCanvas.ActualWidth + 2.0 * screenCrossingMargin, MontageCanvas.ActualHeight + 2.0 * screenCrossingMargin);
            // Rect.IntersectsWith counts touching edges, so a field ending exactly at a canvas
            // edge still gets a control.
            bool isWithinBounds = marginRect.IntersectsWith(screenBounds);
            baseLine = 0;
            // something to return in the "out" variable that makes sense
            offset = new Vector();

            // is the image inside the viewing region? If not, any image box already created is removed
            if (isWithinBounds)
            {
                // shortlist the annotations that qualify to be displayed
                List<AcquisitionAreaAnnotation> acquisitionAreas = imageInfo.Annotations.Values.ToList();

                ImageBox imageControl = null;
                // if we don't have an image based control add it
                if (imageInfo.Control == null)
                {
                    // A control is built only the first time a field comes into view. Later
                    // redraws reuse it and only reposition it.
                    imageControl = new ImageBox();
                    imageControl.DisplayImage = imageInfo.ImageCorrection;
                    // The overlay follows IsOverlayVisible when the control is created, and again
                    // on every later redraw in the branch below.
                    imageControl.OverlayImage = IsOverlayVisible ? imageInfo.OverlayCorrection : null;
                    // FocusVisualStyle controls the grey dotted line that is displayed around the currently selected item
                    imageControl.FocusVisualStyle = null;

                    imageInfo.Control = imageControl;

                    SetControlPosition(imageInfo.Control, screenBounds, marginRect, out baseLine, out offset);

                    // The field's ZOrder becomes the canvas ZIndex, so BringSelectedFieldsToFront
                    // and SendSelectedFieldsToBack take effect on the next redraw.
                    imageInfo.Control.SetValue(Panel.ZIndexProperty, zIndex);

                    MontageCanvas.Children.Add(imageControl);
                }
                else
                {
                    // if the control is the right type (as it should be) we need the baseline and field offsets
                    if (imageInfo.Control is ImageBox imageBox)
                    {
                        imageBox.OverlayImage = IsOverlayVisible ? imageInfo.OverlayCorrection : null;
                    }

                    // An existing control gets a new position, visible area and ZIndex on every
                    // redraw, which is how zoom and pan move fields.
                    SetControlPosition(imageInfo.Control, screenBounds, marginRect, out baseLine, out offset);
                    imageInfo.Control.SetValue(Panel.ZIndexProperty, zIndex);
                }

                // do the annotation image box
                if ((acquisitionAreas.Any()) && (imageInfo.AnnotationRenderer == null))
                {
                    // A renderer exists only while the field has annotations. It is hit-test
                    // invisible, so clicks fall through to the ImageBox beneath.
                    imageInfo.AnnotationRenderer = new AcquisitionAreasRenderer();
                    imageInfo.AnnotationRenderer.IsHitTestVisible = false;
                    imageInfo.AnnotationRenderer.ShowAcquisitionAreas = AnnotationDisplayMode.Highlight;
                    MontageCanvas.Children.Add(imageInfo.AnnotationRenderer);
                }
                else if ((!(acquisitionAreas.Any())) && (imageInfo.AnnotationRenderer != null))
                {
                    // nothing to display so remove them
                    MontageCanvas.Children.Remove(imageInfo.AnnotationRenderer);
                    imageInfo.AnnotationRenderer = null;
                }

                // if we have one place it on screen correctly
                if (imageInfo.AnnotationRenderer != null)
                {
                    // determine the AcquisitionAreaRenderer transform, this calculation should be the same calculation as that for the imageviewers.
                    SetControlPosition(imageInfo.AnnotationRenderer, screenBounds, marginRect, out _, out _);
                    // A very large ZIndex keeps annotations above normal field controls.
                    imageInfo.AnnotationRenderer.SetValue(Panel.ZIndexProperty, 100000);
                    imageInfo.AnnotationRenderer.ItemsSource = acquisitionAreas;

                    Rect fieldBounds;
                    var scannedArea = imageInfo.ImageCorrection.ImageData.AcquisitionArea as ScannedAreaOfInterest;
                    if (scannedArea != null)
                    {
                        // the region is comprised of many AreaOfInterest's, but each firstField has only one, so get the overall bounding rectangle
                        fieldBounds = scannedArea.Region.BoundingBox;
                    }
                    else
                    {
                        // Without a scanned area, the annotations are mapped as if they spanned a
                        // unit square.
                        fieldBounds = new Rect(0, 0, 1, 1);
                    }

                    // Maps annotation coordinates onto the field's screen size. For example, a
                    // field region (0.2,0.1,0.5,0.5) with screen width 250 gives scale 500 and a
                    // shift of (-100,-50), so the region's corner lands on the control's origin.
                    var transformValue = screenBounds.Width / fieldBounds.Width;
                    var transformGroup = new TransformGroup();
                    transformGroup.Children.Add(new ScaleTransform(transformValue, transformValue));
                    transformGroup.Children.Add(new TranslateTransform(-(fieldBounds.X * transformValue), -(fieldBounds.Y * transformValue)));

                    // only update if not already set to this value
                    if (imageInfo.AnnotationRenderer.GetValue(AnnotationRendererBase.TransformProperty) is ScaleTransform val)
                    {
                        if (transformGroup.Value != val.Value)
                        {
                            imageInfo.AnnotationRenderer.SetValue(AnnotationRendererBase.TransformProperty, transformGroup);
                        }
                    }
                    else
                    {
                        imageInfo.AnnotationRenderer.SetValue(AnnotationRendererBase.TransformProperty, transformGroup);
                    }
                }
            }
            else
            {
                // not in bounds so destroy this image control
                if (imageInfo.Control != null)
                {
                    // An off-screen field keeps no controls. They are recreated if it scrolls back
                    // into view.
                    MontageCanvas.Children.Remove(imageInfo.Control);
                    MontageCanvas.Children.Remove(imageInfo.AnnotationRenderer);
                    imageInfo.Control = null;
                    imageInfo.Adorner = null;
                    imageInfo.AnnotationRenderer = null;
                }
            }

            // Runs in both branches; for a field without a control it returns at once.
            SetSelectionAdorner(imageInfo);
        }

        /// <summary>
        /// Keeps the adorner in step with IsSelected: it is removed from the control's adorner
        /// layer on deselection, and a SelectedAdorner is added on selection. The control must be
        /// in a visual tree that has an adorner layer.
        /// </summary>
        private static void SetSelectionAdorner(ImageInfo field)
        {
            if (field.Control == null)
            {
                return;
            }
            if ((!field.IsSelected) && (field.Adorner != null))
            {
                AdornerLayer.GetAdornerLayer(field.Control).Remove(field.Adorner);
                field.Adorner = null;
            }
            else if ((field.IsSelected) && (field.Adorner == null))
            {
                var adornerLayer = AdornerLayer.GetAdornerLayer(field.Control);
                field.Adorner = new SelectedAdorner(field.Control);
                adornerLayer.Add(field.Adorner);
            }
        }

        /// <summary>
        /// Converts a montage rectangle to canvas pixels, rounding outward to whole pixels.
        /// </summary>
        private Rect GetScreenPosition(Rect rectangle)
        {
            // rounding to two decimals first avoids potential rounding errors such as 0.49996 or 0.500001 stopping selected fields being included
            double left = Math.Floor(Math.Round(((rectangle.Left - boundingBox.Left) * screenPerStage), 2));
            // Example: a left edge at 12.99996 pixels rounds to 13.00 and floors to 13 rather than
            // 12. A right edge at 13.00004 rounds to 13.00 and ceils to 13 rather than 14.
            double top = Math.Floor(Math.Round(((rectangle.Top - boundingBox.Top) * screenPerStage), 2));

            double right = Math.Ceiling(Math.Round(((rectangle.Right - boundingBox.Left) * screenPerStage), 2));
            double bottom = Math.Ceiling(Math.Round(((rectangle.Bottom - boundingBox.Top) * screenPerStage), 2));

            // Built from two corners, so the width and height are whole numbers too.
            return new Rect(new Point(left, top), new Point(right, bottom));
        }

        // Positions the control on the MontageCanvas and, for image boxes, sets up the image transform and the visible part of the image.
        private void SetControlPosition(UIElement control, Rect screenPos, Rect canvasArea, out double baseLine, out Vector offset)
        {
            control.SetValue(Canvas.LeftProperty, screenPos.Left);
            control.SetValue(Canvas.TopProperty, screenPos.Top);
            control.SetValue(FrameworkElement.WidthProperty, screenPos.Width);
            control.SetValue(FrameworkElement.HeightProperty, screenPos.Height);

            // Only ImageBox controls get an image transform and visible area. Other controls, such
            // as annotation renderers, are only placed and sized.
            var imageViewer = control as ImageBox;

            if (imageViewer != null)
            {
                IImageData imageData = imageViewer.DisplayImage.ImageData;
                // The baseline is the image width in data units: pixel count times pixel size.
                baseLine = imageData.ImageWidth * imageData.PixelSize;

                Point point = imageData.Offset;

                // normally applied to DisplayImage but is on the ImageBox in this case as the display image is a composite image
                ImageViewers.ImageViewer.SetOrigin(imageViewer, point);

                // The baseline is base of the transformation matrix
                ImageViewers.ImageViewer.SetBaseline(imageViewer, baseLine);

                ImageViewers.ImageViewer.CalculateAndApplyTransform(imageViewer, screenPos.Width + 1);

                // only the part of the image within the canvas is displayed
                Rect visibleArea = Rect.Intersect(screenPos, canvasArea);
                // the visible portion of the image is relative to the image position on the MontageCanvas
                visibleArea.Offset(-(Vector)screenPos.Location);

                // screen pixels to stage lengths
                visibleArea.Scale(1 / screenPerStage, 1 / screenPerStage);

                // scaling by the baseline brings us into the image data coordinates
                visibleArea.Scale(baseLine, baseLine);

                // move to the offset point of its stage image
                visibleArea.Offset((Vector)point);

                // Example: screenPos (-50,0,200,200) on an 800x400 canvas intersects to
                // (0,0,150,200) and shifts to (50,0,150,200). With screenPerStage 100 and baseline
                // 10 it becomes (5,0,15,20), then moves by the image offset.
                imageViewer.VisibleRect = visibleArea;

                // CreateImageBoxes uses this negated image offset for its group translation.
                offset = -(Vector)point;
            }
            else
            {
                // default
                baseLine = 0;
                offset = new Vector();
            }
        }

        /// <summary>
        /// Puts every field back at a zero offset, including Z, then recomputes the bounds. A refit
        /// follows only if the last drawn view covered the old bounds.
        /// </summary>
        private void DiscardFieldsAdjustments()
        {
            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images == null)
            {
                return;
            }

            using (images.ReadLock)
            {
                if (images.Count == 0)
                {
                    return;
                }

                foreach (ImageInfo imageInfo in images)
                {
                    // OffsetSource.Switch is the same source DragSelectedFields records, so drag
                    // and discard write offsets the same way.
                    imageInfo.Field.SetOffset(new Point3D(0, 0, 0), OffsetSource.Switch);
                }
            }

            DetermineMontageBounds();

            // if the current fit to display contains the old montage bounds, then reset initAreaRequired so that the new montage bounds are used
            if (boundingBox.Contains(lastMontageBounds))
            {
                initAreaRequired = true;
            }

            // after the non graphical changes have been done then the render can be applied
            ScheduleMontageUpdate();
        }

        /// <summary>
        /// Pans by screen pixels. For example, 100 pixels to the right at screenPerStage 50 moves
        /// the box 2 units left, so the content follows the mouse.
        /// </summary>
        public void MoveView(double movePixelsX, double movePixelsY)
        {
            double xOffset = movePixelsX / screenPerStage;
            double yOffset = movePixelsY / screenPerStage;

            boundingBox.Offset(-xOffset, -yOffset);

            RedisplayMontage();
        }

        /// <summary>
        /// Selects only the field whose control is topmost under the point and deselects all
        /// others. A hit on anything other than an ImageBox clears the whole selection.
        /// </summary>
        internal void SelectOnlyAt(Point mousePoint)
        {
            HitTest(mousePoint, result =>
            {
                if (result != null)
                {
                    var currentHitImageControl = result.VisualHit as ImageBox;

                    ILockingCollection<ImageInfo> images = DisplayImages;
                    if (images != null)
                    {
                        using (images.ReadLock)
                        {
                            foreach (ImageInfo info in images)
                            {
                                if (info.Control == currentHitImageControl && currentHitImageControl != null)
                                {
                                    info.IsSelected = true;
                                }
                                else
                                {
                                    info.IsSelected = false;
                                }
                            }
                        }
                    }

                    UpdateMenuItemStates();

                    RedisplayMontage();
                }

                // Stop ends the hit test after the first, topmost, result.
                return HitTestResultBehavior.Stop;
            });
        }

        /// <summary>
        /// Reports the topmost field under the point through SelectedPoint, with the point given
        /// relative to the field's top-left in montage units. A miss reports null with multi-select
        /// off.
        /// </summary>
        internal void SendSelectionEvent(Point mousePoint, bool isMultiSelect)
        {
            HitTest(mousePoint, result =>
            {
                if (result != null)
                {
                    var currentHitImageControl = result.VisualHit as ImageBox;

                    ILockingCollection<ImageInfo> images = DisplayImages;
                    if (images != null)
                    {
                        ImageInfo hitImageInfo = null;
                        using (images.ReadLock)
                        {
                            foreach (ImageInfo info in images)
                            {
                                if (info.Control == currentHitImageControl && currentHitImageControl != null)
                                {
                                    hitImageInfo = info;
                                    break;
                                }
                            }
                        }

                        if (hitImageInfo != null)
                        {
                            // Example: a mouse at montage (3.5,2.25) over a field whose bounds
                            // start at (3,2) gives a position of (0.5,0.25).
                            Point positionInField = (Point)(MouseToMontageCoords(mousePoint) - hitImageInfo.Field.Bounds.TopLeft);
                            SendSelectionEvent(hitImageInfo, positionInField, isMultiSelect);
                        }
                        else
                        {
                            SendSelectionEvent(null, default, false);
                        }
                    }
                }

                return HitTestResultBehavior.Stop;
            });
        }

        /// <summary>
        /// Hit tests the canvas only, skipping invisible and hit-test-invisible elements through
        /// HitTestFilterInvisible.
        /// </summary>
        public void HitTest(Point mousePoint,
                         Func<HitTestResult, HitTestResultBehavior> func)
        {
            var resultCallback = new HitTestResultCallback(func);
            VisualTreeHelper.HitTest(MontageCanvas, HitTestFilterInvisible, resultCallback, new PointHitTestParameters(mousePoint));
        }

        /// <summary>
        /// Visible, hit-testable elements are tested. Visible elements that are not hit-testable
        /// are skipped while their children are still tested. Invisible elements, and anything that
        /// is neither UIElement nor UIElement3D, are skipped together with their children.
        /// </summary>
        public static HitTestFilterBehavior HitTestFilterInvisible(DependencyObject potentialHitTestTarget)
        {
            bool isVisible = false;
            bool isHitTestVisible = false;
            UIElement uIElement = potentialHitTestTarget as UIElement;
            if (uIElement != null)
            {
                isVisible = uIElement.IsVisible;
                if (isVisible)
                {
                    isHitTestVisible = uIElement.IsHitTestVisible;
                }
            }
            else
            {
                UIElement3D iElement3D = potentialHitTestTarget as UIElement3D;
                if (iElement3D != null)
                {
                    isVisible = iElement3D.IsVisible;
                    if (isVisible)
                    {
                        isHitTestVisible = iElement3D.IsHitTestVisible;
                    }
                }
            }

            if (isVisible)
            {
                if (isHitTestVisible)
                {
                    return HitTestFilterBehavior.Continue;
                }
                return HitTestFilterBehavior.ContinueSkipSelf;
            }
            return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
        }

        private void SendSelectionEvent(ImageInfo imageInfo, Point positionInField, bool isMultiSelect)
        {
            // The delegate is copied before the null check, so the check and the call see the same
            // handler list.
            var handler = SelectedPoint;
            if (handler != null)
            {
                handler(this, new SelectedPointEventArgs(imageInfo, positionInField, isMultiSelect));
            }
        }

        /// <summary>
        /// Flips the selection of the field under the point and redraws at once. A hit on anything
        /// other than an ImageBox does nothing.
        /// </summary>
        internal void ToggleSelectedItem(Point mousePoint)
        {
            HitTest(mousePoint, result =>
            {
                if (result != null)
                {
                    ImageBox currentHitImageControl = result.VisualHit as ImageBox;
                    if (currentHitImageControl != null)
                    {
                        ILockingCollection<ImageInfo> images = DisplayImages;
                        using (images.ReadLock)
                        {
                            foreach (ImageInfo info in images)
                            {
                                if (info.Control == currentHitImageControl)
                                {
                                    info.IsSelected = !info.IsSelected;
                                    UpdateMenuItemStates();
                                    RedisplayMontage();
                                    break;
                                }
                            }
                        }
                    }
                }

                return HitTestResultBehavior.Stop;
            });
        }

        /// <summary>
        /// Reports whether the topmost ImageBox under the point belongs to a selected field. No
        /// hit, or a hit on something else, gives false.
        /// </summary>
        internal bool IsSelectedAt(Point mousePoint)
        {
            var isSelected = false;
            HitTest(mousePoint, result =>
            {
                if (result != null)
                {
                    ImageBox currentHitImageControl = result.VisualHit as ImageBox;
                    if (currentHitImageControl != null)
                    {
                        ILockingCollection<ImageInfo> images = DisplayImages;
                        using (images.ReadLock)
                        {
                            foreach (ImageInfo info in images)
                            {
                                if (info.Control == currentHitImageControl)
                                {
                                    if (info.IsSelected)
                                    {
                                        isSelected = true;
                                        break;
                                    }

                                    isSelected = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                return HitTestResultBehavior.Stop;
            });
            return isSelected;
        }

        /// <summary>
        /// Moves every selected field by a screen delta. The field offset changes in montage units,
        /// and existing controls are shifted directly without a full redraw.
        /// </summary>
        internal void DragSelectedFields(double mouseDragX, double mouseDragY)
        {
            ILockingCollection<ImageInfo> images = DisplayImages;
            using (images.ReadLock)
            {
                // Walks from the end. The second loop uses the same order, so later fields in the
                // collection get the higher drag ZIndex.
                for (int fieldIndex = images.Count - 1; fieldIndex >= 0; fieldIndex--)
                {
                    ImageInfo imageInfo = images[fieldIndex];
                    if (imageInfo.IsSelected)
                    {
                        // Example: a 30-pixel drag at screenPerStage 60 moves the field offset by
                        // 0.5 units.
                        var fieldOffsetScreenMillimetres = new Vector
                        {
                            X = mouseDragX / screenPerStage,
                            Y = mouseDragY / screenPerStage
                        };

                        // Z is kept unchanged, and the change is recorded with
                        // OffsetSource.Switch.
                        imageInfo.Field.SetOffset(new Point3D(imageInfo.Field.Offset.X + fieldOffsetScreenMillimetres.X,
                                                              imageInfo.Field.Offset.Y + fieldOffsetScreenMillimetres.Y,
                                                              imageInfo.Field.Offset.Z),
                                                              OffsetSource.Switch);

                        if (imageInfo.Control != null)
                        {
                            imageInfo.Control.SetValue(Canvas.LeftProperty, (double)imageInfo.Control.GetValue(Canvas.LeftProperty) + mouseDragX);
                            imageInfo.Control.SetValue(Canvas.TopProperty, (double)imageInfo.Control.GetValue(Canvas.TopProperty) + mouseDragY);
                        }
                        if (imageInfo.AnnotationRenderer != null)
                        {
                            imageInfo.AnnotationRenderer.SetValue(Canvas.LeftProperty, (double)imageInfo.Control.GetValue(Canvas.LeftProperty) + mouseDragX);
                            imageInfo.AnnotationRenderer.SetValue(Canvas.TopProperty, (double)imageInfo.Control.GetValue(Canvas.TopProperty) + mouseDragY);
                        }
                    }
                }
            }

            // Moving offsets can enable Discard Adjustments, so the menu is refreshed.
            UpdateMenuItemStates();

            // allow dragging semi-transparent objects                
            int currentZIndex = 0;
            using (images.ReadLock)
            {
                for (int fieldIndex = images.Count - 1; fieldIndex >= 0; fieldIndex--)
                {
                    ImageInfo imageInfo = images[fieldIndex];
                    if (imageInfo.IsSelected)
                    {
                        if (UseTransparentFieldDragging)
                        {
                            if (imageInfo.Control != null)
                            {
                                imageInfo.Control.SetValue(Control.OpacityProperty, 0.5);
                                // ZIndex values just below int.MaxValue put dragged fields above
                                // everything else, including renderers at 100000. With two
                                // selected fields, the last in the collection gets int.MaxValue
                                // and the other int.MaxValue - 1.
                                imageInfo.Control.SetValue(Panel.ZIndexProperty, int.MaxValue - currentZIndex);
                                currentZIndex++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the drag styling by restoring full opacity and the field's own ZOrder, then
        /// recomputes the bounds. No redraw is scheduled here.
        /// </summary>
        internal void EndDraggingFields()
        {
            ILockingCollection<ImageInfo> images = DisplayImages;
            using (images.ReadLock)
            {
                foreach (ImageInfo imageInfo in images)
                {
                    if (imageInfo.IsSelected)
                    {
                        if (imageInfo.Control != null)
                        {
                            imageInfo.Control.SetValue(Control.OpacityProperty, 1.0);
                            imageInfo.Control.SetValue(Panel.ZIndexProperty, imageInfo.Field.ZOrder);
                        }
                    }
                }
            }

            // montage bounds could have changed so redetermine it
            DetermineMontageBounds();
        }

        /// <summary>
        /// Moves selected fields to ZOrder 1 under the write lock, shifting up each field that was
        /// below. Processing in reverse collection order leaves the first selected field lowest.
        /// </summary>
        internal void SendSelectedFieldsToBack()
        {
            ILockingCollection<ImageInfo> images = DisplayImages;
            using (images.WriteLock)
            {
                var fields = new List<MontageField>();
                for (int fieldIndex = 0; fieldIndex < images.Count; fieldIndex++)
                {
                    ImageInfo imageInfo = images[fieldIndex];
                    if (imageInfo.IsSelected)
                    {
                        fields.Add(imageInfo.Field);
                    }
                }

                fields.Reverse();

                foreach (MontageField field in fields)
                {
                    int zOrder = field.ZOrder;
                    // Example: A (3, selected), B (1), C (2). A becomes 1, and B and C, both below
                    // 3, rise to 2 and 3. When the ZOrders start as 1..Count with no gaps, they
                    // remain 1..Count.
                    field.ZOrder = 1;
                    foreach (ImageInfo info in images)
                    {
                        if (info.Field.ZOrder < zOrder && info.Field != field)
                        {
                            info.Field.ZOrder++;
                        }
                    }
                }
            }

            RedisplayMontage();
        }

        /// <summary>
        /// Mirror of SendSelectedFieldsToBack: each selected field goes to ZOrder Count, and each
        /// field above its old value drops by one.
        /// </summary>
        internal void BringSelectedFieldsToFront()
        {
            ILockingCollection<ImageInfo> images = DisplayImages;
            using (images.WriteLock)
            {
                var fields = new List<MontageField>();
                for (int fieldIndex = 0; fieldIndex < images.Count; fieldIndex++)
                {
                    ImageInfo imageInfo = images[fieldIndex];
                    if (imageInfo.IsSelected)
                    {
                        fields.Add(imageInfo.Field);
                    }
                }
                int imagesCount = images.Count;
                foreach (MontageField field in fields)
                {
                    int zOrder = field.ZOrder;
                    // Example with three fields: A (1, selected), B (2) and C (3) become A 3, B 1
                    // and C 2.
                    field.ZOrder = imagesCount;
                    foreach (ImageInfo info in images)
                    {
                        if (info.Field.ZOrder > zOrder && info.Field != field)
                        {
                            info.Field.ZOrder--;
                        }
                    }
                }
            }
            RedisplayMontage();
        }

        public bool ZoomIn(double factor, Point mousePos)
        {
            return DoZoom(factor, mousePos);
        }

        public bool ZoomOut(double factor, Point mousePos)
        {
            return DoZoom(1 / factor, mousePos);
        }

        /// <summary>
        /// Zooms by a factor about the mouse position. It returns false when clamping leaves the
        /// width unchanged, for example when zooming in again at 32768, so callers can tell nothing
        /// happened.
        /// </summary>
        private bool DoZoom(double factor, Point mousePos)
        {
            double newFieldWidthPixels = fieldWidthPixels * factor;

            if (newFieldWidthPixels > MaxTileSize)
            {
                newFieldWidthPixels = MaxTileSize;
            }

            if (newFieldWidthPixels < MinTileSize)
            {
                newFieldWidthPixels = MinTileSize;
            }

            if (newFieldWidthPixels == fieldWidthPixels)
            {
                return false;
            }

            // position of the mouse click in montage coordinates.
            double x = (mousePos.X / screenPerStage) + boundingBox.Left;
            double y = (mousePos.Y / screenPerStage) + boundingBox.Top;

            // The montage point under the mouse is taken before the change. After the box is
            // resized about its centre, the offset below moves the box back so that point is under
            // the mouse again.
            UpdateMontageArea(newFieldWidthPixels);

            // now correct the image position so that the point the mouse was clicked on stays under the mouse
            double newX = (mousePos.X / screenPerStage) + boundingBox.Left;
            double newY = (mousePos.Y / screenPerStage) + boundingBox.Top;

            // Example: the mouse at x 0 over a box at left 0, width 20, at screenPerStage 10.
            // Doubling shrinks the box to left 5 and width 10, so x 0 maps to montage 5; the box
            // is shifted by -5 back to left 0.
            boundingBox.Offset(x - newX, y - newY);

            RedisplayMontage();
            return true;
        }

        /// <summary>
        /// Captures the mouse to the canvas rather than to the viewer itself. This and
        /// ReleaseMouseCapture hide the UIElement members of the same names.
        /// </summary>
        public bool CaptureMouse()
        {
            return MontageCanvas.CaptureMouse();
        }

        public void ReleaseMouseCapture()
        {
            MontageCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// A resize refits only when the view currently shows all of the montage; a zoomed-in view
        /// keeps its scale. The flag is set before the suppression check, so it still takes effect
        /// at the next redraw.
        /// </summary>
        private void MontageCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (boundingBox.Contains(MontageBounds))
            {
                initAreaRequired = true;
            }

            if (suppressMontageSizeChangedUpdate)
            {
                return;
            }
            ScheduleMontageUpdate();
        }

        /// <summary>
        /// Shows the stage conditions of the field under the cursor and clears the text when
        /// nothing, or no ImageBox, is hit. Then it passes the move to the edit tool and takes the
        /// tool's cursor.
        /// </summary>
        private void MontageCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            var mousePoint = e.GetPosition(MontageCanvas);
            HitTest(mousePoint, result =>
            {
                if (result != null)
                {
                    var hitImageControl = result.VisualHit as ImageBox;
                    if (hitImageControl?.DisplayImage != null)
                    {
                        IImageDataSource imageData = hitImageControl.DisplayImage.ImageData as IImageDataSource;
                        if (imageData != null)
                        {
                            var acquisitionArea = imageData.AcquisitionArea as ScannedAreaOfInterest;

                            if (acquisitionArea != null)
                            {
                                CoordsDisplay.Text =
                                    string.Format(CultureInfo.CurrentCulture,
                                                  Controls.Properties.Resources.MontageViewerCoordinatesPattern,
                                                  acquisitionArea.MicroscopeConditions.StageConditions.StageX,
                                                  acquisitionArea.MicroscopeConditions.StageConditions.StageY,
                                                  acquisitionArea.MicroscopeConditions.StageConditions.StageZ,
                                                  acquisitionArea.MicroscopeConditions.StageConditions.StageTilt,
                                                  acquisitionArea.MicroscopeConditions.StageConditions.StageRotate);
                            }
                        }
                    }
                    else
                    {
                        CoordsDisplay.Text = string.Empty;
                    }
                }
                else
                {
                    CoordsDisplay.Text = string.Empty;
                }

                return HitTestResultBehavior.Stop;
            });

            if (EditTool != null)
            {
                EditTool.OnMouseMove(this, e);
                Cursor = EditTool.GetCursor();
            }
        }

        private void MontageCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Taking focus lets key events reach the edit tool through this control.
            Focus();

            if (EditTool != null)
            {
                EditTool.OnMouseDown(this, e);
            }
        }

        private void MontageCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnMouseUp(this, e);
                // After the tool has handled the release, any selection rectangle is trimmed to
                // the montage bounds.
                ClipSelectedRegion();
            }
        }

        private void MontageCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnMouseWheel(this, e);
            }
        }

        private void FitImageToDisplay_Click(object sender, RoutedEventArgs e)
        {
            // Requests a fit; it takes effect at the next throttled redraw.
            initAreaRequired = true;
            ScheduleMontageUpdate();
        }

        private void DiscardAdjustments_Click(object sender, RoutedEventArgs e)
        {
            DiscardFieldsAdjustments();
        }

        private void MontageCanvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnKeyDown(this, e);
                // Marked handled so the key does not route further once the tool has seen it.
                e.Handled = true;
            }
        }

        private void MontageCanvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnKeyUp(this, e);
            }
        }

        private void BringFieldsToFront_Click(object sender, RoutedEventArgs e)
        {
            BringSelectedFieldsToFront();
        }

        private void SendFieldsToBack_Click(object sender, RoutedEventArgs e)
        {
            SendSelectedFieldsToBack();
        }

        private void DeleteFields_Click(object sender, RoutedEventArgs e)
        {
            DeleteFieldsRequested();
        }

        public event EventHandler<SelectedImageInfoEventArgs> DeleteImages;

        /// <summary>
        /// Raises DeleteImages with the given list. The viewer does not remove images itself; the
        /// removal arrives later as a collection change.
        /// </summary>
        private void OnDeleteFieldsRequestedImageInfoList(Collection<ImageInfo> selectedDisplayImages)
        {
            var handler = DeleteImages;
            handler?.Invoke(this, new SelectedImageInfoEventArgs(selectedDisplayImages));
        }

        /// <summary>
        /// Collects the selected images, which may be none, asks listeners to delete them, then
        /// requests a fit of whatever remains.
        /// </summary>
        internal void DeleteFieldsRequested()
        {
            var selectedImagesInfo = new Collection<ImageInfo>();

            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images != null)
            {
                using (images.ReadLock)
                {
                    for (int fieldIndex = 0; fieldIndex < images.Count; fieldIndex++)
                    {
                        ImageInfo imageInfo = images[fieldIndex];
                        if (imageInfo.IsSelected)
                        {
                            selectedImagesInfo.Add(imageInfo);
                        }
                    }
                }
            }

            OnDeleteFieldsRequestedImageInfoList(selectedImagesInfo);

            // after a delete the montage is fitted to the display again
            initAreaRequired = true;

            ScheduleMontageUpdate();
        }

        public event EventHandler<SelectedImageInfoEventArgs> MontageStageMove;

        /// <summary>
        /// Raises MontageStageMove for the first selected image in collection order, if there is
        /// one. Handlers run while the read lock is still held.
        /// </summary>
        public void MoveStageRequested()
        {
            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images != null)
            {
                using (images.ReadLock)
                {
                    ImageInfo firstSelectedImage = images.Where((im) => im.IsSelected).FirstOrDefault();
                    if (firstSelectedImage != null)
                    {
                        var handler = MontageStageMove;
                        handler?.Invoke(this, new SelectedImageInfoEventArgs(new Collection<ImageInfo> { firstSelectedImage }));
                    }
                }
            }
        }

        internal void StartSelectionRectangle(Point mousePos)
        {
            // Stored in montage coordinates, so panning or zooming during the drag does not move
            // the start point.
            selectionRectangleStart = MouseToMontageCoords(mousePos);
        }

        /// <summary>
        /// Inverse of GetScreenPosition without rounding: montage = screen / screenPerStage +
        /// boundingBox corner.
        /// </summary>
        private Point MouseToMontageCoords(Point mousePos)
        {
            double x = (mousePos.X / screenPerStage) + boundingBox.Left;
            double y = (mousePos.Y / screenPerStage) + boundingBox.Top;
            return new Point(x, y);
        }

        /// <summary>
        /// Normalizes the two corners, so dragging in any direction gives a positive rectangle. A
        /// zero width or height clears the selection instead.
        /// </summary>
        internal void EndSelectionRectangle(Point mousePos)
        {
            Point mouseUpPosition = MouseToMontageCoords(mousePos);
            double left = Math.Min(mouseUpPosition.X, selectionRectangleStart.X);
            double top = Math.Min(mouseUpPosition.Y, selectionRectangleStart.Y);
            double width = Math.Abs(mouseUpPosition.X - selectionRectangleStart.X);
            double height = Math.Abs(mouseUpPosition.Y - selectionRectangleStart.Y);
            if ((width == 0) || (height == 0))
            {
                SelectionBounds = Rect.Empty;
            }
            else
            {
                SelectionBounds = new Rect(left, top, width, height);
            }

            UpdateMenuItemStates();

            RedisplayMontage();
        }

        /// <summary>
        /// Moves the selection by a screen delta converted to montage units. It does nothing when
        /// there is no selection.
        /// </summary>
        internal void MoveSelectionRectangle(double mouseDeltaX, double mouseDeltaY)
        {
            if (SelectionBounds.IsEmpty)
            {
                return;
            }

            double deltaX = mouseDeltaX / screenPerStage;
            double deltaY = mouseDeltaY / screenPerStage;

            // updating selectionrectangle
            Rect newSelectionBounds = SelectionBounds;
            newSelectionBounds.Offset(deltaX, deltaY);
            SelectionBounds = newSelectionBounds;

            UpdateMenuItemStates();

            RedisplayMontage();
        }

        /// <summary>
        /// Trims the selection to MontageBounds. If they do not overlap, Intersect leaves
        /// Rect.Empty and the selection is cleared.
        /// </summary>
        internal void ClipSelectedRegion()
        {
            if (SelectionBounds.IsEmpty)
            {
                return;
            }

            if (MontageBounds.IsEmpty)
            {
                return;
            }

            // this works for the bounds because the selectionRectangle is a value type and hence its assigned
            var tmpBounds = SelectionBounds;
            // the selected region is limited to the montage bounds
            tmpBounds.Intersect(MontageBounds);
            SelectionBounds = tmpBounds;

            UpdateMenuItemStates();
            RedisplayMontage();
        }

        /// <summary>
        /// An empty selection contains no point, so the result is false then.
        /// </summary>
        internal bool IsPointInSelectionRegion(Point mousePos)
        {
            double x = (mousePos.X / screenPerStage) + boundingBox.Left;
            double y = (mousePos.Y / screenPerStage) + boundingBox.Top;

            if (SelectionBounds.Contains(new Point(x, y)))
            {
                return true;
            }
            return false;
        }

        internal enum Edge
        {
            None,
            Top,
            Left,
            Bottom,
            Right,
            TopRight,
            BottomRight,
            TopLeft,
            BottomLeft,
        }

        /// <summary>
        /// Returns which edge or corner of the selection lies within 2 screen pixels of the point.
        /// Corners are tested first, so a point near both a side and a corner is reported as the
        /// corner. Sides also require the other coordinate to lie within the rectangle's span.
        /// </summary>
        internal MontageViewer.Edge WhichSelectionEdgeIsUnder(Point mousePos)
        {
            if (SelectionBounds.IsEmpty)
            {
                return Edge.None;
            }

            var top = (SelectionBounds.Top - boundingBox.Top) * screenPerStage;
            var bottom = (SelectionBounds.Bottom - boundingBox.Top) * screenPerStage;
            var left = (SelectionBounds.Left - boundingBox.Left) * screenPerStage;
            var right = (SelectionBounds.Right - boundingBox.Left) * screenPerStage;

            // Tolerance in screen pixels on each side of an edge.
            const double if80percentMatch = 2;

            if (IsBetween(mousePos.X, left - if80percentMatch, left + if80percentMatch))
            {
                if (IsBetween(mousePos.Y, top - if80percentMatch, top + if80percentMatch))
                {
                    return Edge.TopLeft;
                }
            }

            if (IsBetween(mousePos.X, right - if80percentMatch, right + if80percentMatch))
            {
                if (IsBetween(mousePos.Y, top - if80percentMatch, top + if80percentMatch))
                {
                    return Edge.TopRight;
                }
            }

            if (IsBetween(mousePos.X, left - if80percentMatch, left + if80percentMatch))
            {
                if (IsBetween(mousePos.Y, bottom - if80percentMatch, bottom + if80percentMatch))
                {
                    return Edge.BottomLeft;
                }
            }

            if (IsBetween(mousePos.X, right - if80percentMatch, right + if80percentMatch))
            {
                if (IsBetween(mousePos.Y, bottom - if80percentMatch, bottom + if80percentMatch))
                {
                    return Edge.BottomRight;
                }
            }

            if (IsBetween(mousePos.X, left - if80percentMatch, left + if80percentMatch))
            {
                if (IsBetween(mousePos.Y, top, bottom))
                {
                    return Edge.Left;
                }
            }

            if (IsBetween(mousePos.X, right - if80percentMatch, right + if80percentMatch))
            {
                if (IsBetween(mousePos.Y, top, bottom))
                {
                    return Edge.Right;
                }
            }

            if (IsBetween(mousePos.Y, top - if80percentMatch, top + if80percentMatch))
            {
                if (IsBetween(mousePos.X, left, right))
                {
                    return Edge.Top;
                }
            }

            if (IsBetween(mousePos.Y, bottom - if80percentMatch, bottom + if80percentMatch))
            {
                if (IsBetween(mousePos.X, left, right))
                {
                    return Edge.Bottom;
                }
            }

            return Edge.None;
        }

        /// <summary>
        /// Moves one edge or corner of the selection by a screen delta and returns the edge to keep
        /// dragging. If the move crosses the opposite side, the returned edge is swapped and the
        /// rectangle is re-normalized.
        /// </summary>
        internal MontageViewer.Edge MoveSelectionEdge(Edge edge, double mouseDeltaX, double mouseDeltaY)
        {
            var edgeToMove = edge;
            if ((mouseDeltaX == 0) && (mouseDeltaY == 0))
            {
                return edgeToMove;
            }

            var deltaX = mouseDeltaX / screenPerStage;
            var deltaY = mouseDeltaY / screenPerStage;


            var top = SelectionBounds.Top;
            var left = SelectionBounds.Left;
            var right = SelectionBounds.Right;
            var bottom = SelectionBounds.Bottom;

            if (edge == Edge.Top || edge == Edge.TopLeft || edge == Edge.TopRight)
            {
                top += deltaY;
            }

            if (edge == Edge.Bottom || edge == Edge.BottomLeft || edge == Edge.BottomRight)
            {
                bottom += deltaY;
            }

            if ((edge == Edge.Left) || (edge == Edge.TopLeft) || (edge == Edge.BottomLeft))
            {
                left += deltaX;
            }

            if ((edge == Edge.Right) || (edge == Edge.TopRight) || (edge == Edge.BottomRight))
            {
                right += deltaX;
            }

            // has the selection rectangle gone right to left?
            if (left > right)
            {
                // Example: left 1 and right 2, dragging Left by 1.5 units gives left 2.5 > right
                // 2. The caller then continues with Right, and the rectangle becomes (2, top, 0.5,
                // height).
                switch (edgeToMove)
                {
                    case Edge.Left:
                        edgeToMove = Edge.Right;
                        break;
                    case Edge.Right:
                        edgeToMove = Edge.Left;
                        break;
                    case Edge.TopLeft:
                        edgeToMove = Edge.TopRight;
                        break;
                    case Edge.BottomLeft:
                        edgeToMove = Edge.BottomRight;
                        break;
                    case Edge.TopRight:
                        edgeToMove = Edge.TopLeft;
                        break;
                    case Edge.BottomRight:
                        edgeToMove = Edge.BottomLeft;
                        break;
                }
            }

            // or has the selection rectangle gone bottom to top
            if (top > bottom)
            {
                switch (edgeToMove)
                {
                    case Edge.Top:
                        edgeToMove = Edge.Bottom;
                        break;
                    case Edge.Bottom:
                        edgeToMove = Edge.Top;
                        break;
                    case Edge.TopLeft:
                        edgeToMove = Edge.BottomLeft;
                        break;
                    case Edge.BottomLeft:
                        edgeToMove = Edge.TopLeft;
                        break;
                    case Edge.TopRight:
                        edgeToMove = Edge.BottomRight;
                        break;
                    case Edge.BottomRight:
                        edgeToMove = Edge.TopRight;
                        break;
                }
            }

            // Min and Abs keep the rectangle valid whichever sides crossed over.
            SelectionBounds = new Rect(Math.Min(left, right), Math.Min(top, bottom), Math.Abs(right - left), Math.Abs(bottom - top));

            RedisplayMontage();
            return edgeToMove;
        }

        private static bool IsBetween(double value, double lower, double upper)
        {
            // Inclusive at both ends.
            return ((value >= lower) && (value <= upper));
        }

        internal void ClearSelectionRectangle()
        {
            // Clearing through the property setter also empties the millimetre rectangle and
            // refreshes the menu through the change callback.
            SelectionBounds = Rect.Empty;
            RedisplayMontage();
        }

        private void ClearSelection_Click(object sender, RoutedEventArgs e)
        {
            ClearSelectionRectangle();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only for properties routed through OnDependencyPropertyChanged.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs ea)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, ea);
            }
        }

        /// <summary>
        /// Passes every selected image to CopyFieldSettings. The menu item is enabled only when
        /// exactly one image is selected.
        /// </summary>
        private void CopyFieldSettings_Click(object sender, RoutedEventArgs e)
        {
            var selectedDisplayImages = new Collection<ImageInfo>();
            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images != null)
            {
                using (images.ReadLock)
                {
                    foreach (ImageInfo info in images)
                    {
                        if (info.IsSelected)
                        {
                            selectedDisplayImages.Add(info);
                        }
                    }
                }

                CopyFieldSettings?.Invoke(this, new SelectedImageInfoEventArgs(selectedDisplayImages));
            }
        }

        /// <summary>
        /// GuidedAlign is raised with the selected images, which may be none, since the menu item
        /// only requires that images exist.
        /// </summary>
        private void GuidedAlign_Click(object sender, RoutedEventArgs e)
        {
            var selectedDisplayImages = new Collection<ImageInfo>();
            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images != null)
            {
                using (images.ReadLock)
                {
                    foreach (ImageInfo info in images)
                    {
                        if (info.IsSelected)
                        {
                            selectedDisplayImages.Add(info);
                        }
                    }
                }

                GuidedAlign?.Invoke(this, new SelectedImageInfoEventArgs(selectedDisplayImages));
            }
        }

        /// <summary>
        /// Builds the throttled pipelines on each load, and OnUnloaded disposes them, so a reload
        /// subscribes again. It then subscribes to the current collection and redraws directly,
        /// because requests made before loading had no subscriber.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Choke merges annotation events arriving within 250 ms into one
            // AccumulationEventArgs, using the combine lambda.
            imageInfoSub = imageInfoAnnnotationsChanges.Choke((a, b) => new AccumulationEventArgs<ImageInfo>(a, b), TimeSpan.FromMilliseconds(250))
                                                       .Subscribe(OnImageInfo_AnnotationsChanged);
            // ObserveOn(Dispatcher) makes UpdateMontageImages run on the UI thread, wherever
            // ScheduleMontageUpdate was called.
            montageUpdateSub = montageUpdateSubject.ThrottleResponsive(TimeSpan.FromMilliseconds(250))
                                                  .ObserveOn(Dispatcher)
                                                  .Subscribe(_ =>
                                                  {
                                                      UpdateMontageImages();
                                                  });
            SubscribeToImagesCollectionChanging();
            UpdateMontageImages();
        }

        /// <summary>
        /// Mirrors OnLoaded. It removes all controls and cached references, disposes the pipelines
        /// and the collection subscription, and drops per-image annotation subscriptions. The
        /// subjects themselves stay alive for a later load.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            MontageCanvas.Children.Clear();
            ILockingCollection<ImageInfo> images = DisplayImages;
            if (images != null)
            {
                using (images.ReadLock)
                {
                    foreach (var image in images)
                    {
                        // The canvas was just cleared, so the cached controls are dropped.
                        image.Control = null;
                        image.Adorner = null;
                        image.AnnotationRenderer = null;
                    }
                }
            }
            montageUpdateSub?.Dispose();
            imageInfoSub?.Dispose();

            imageCollSub?.Dispose();
            UnsubscribeFromImages(DisplayImages);
        }
    }
}
