/*
 * Draws a scaled 2D preview of automation areas and their acquisition and survey fields on a WPF
 * canvas, and forwards mouse and key input to a pluggable edit tool. The Area, Fields and Areas
 * properties all end up as one list of AreaFields. Property-changed handlers on those objects and
 * on their Field items request redraws. Each redraw clears the canvas and converts stage positions
 * through sample space into layout space while widening shared min/max extents. It then derives a
 * pixel scale and centring padding from those extents and draws fields, outlines, ghost outlines,
 * reference markers and survey fields in that order. Layout points reach the screen either through
 * the RedrawManager's stage-to-screen conversion or through local zoom and pan state, which
 * zooming, panning and resizing change.
 */
using NORVOLOR.Mustang.Automation;
using NORVOLOR.Mustang.Automation.AreasAndLayouts;
using NORVOLOR.Mustang.Automation.Stage;
using NORVOLOR.Mustang.Controls.Automation.EditTools;
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace NORVOLOR.Mustang.Controls.Automation
{
    /// <summary>
    /// Interaction logic for FieldViewer.xaml
    /// </summary>
    public partial class FieldViewer : UserControl, EditTools.IAutomationViewer
    {
        public FieldViewer()
        {
            this.InitializeComponent();
        }

        #region properties

        /// <summary>
        /// Has no storage role of its own for drawing: the change callback folds the new area into
        /// the Areas list, and only Areas is read when drawing.
        /// </summary>
        public static readonly DependencyProperty AreaProperty = DependencyProperty.Register("Area", typeof(AreaBase), typeof(FieldViewer), new PropertyMetadata(null, OnAreaPropertyChanged));

        public AreaBase Area
        {
            get { return (AreaBase)GetValue(AreaProperty); }
            set { SetValue(AreaProperty, value); }
        }

        /// <summary>
        /// Like Area, a new value is folded into Areas by the change callback, so drawing and
        /// subscriptions only ever see it through that list.
        /// </summary>
        public static readonly DependencyProperty FieldsProperty = DependencyProperty.Register("Fields", typeof(Fields), typeof(FieldViewer), new PropertyMetadata(null, OnFieldsPropertyChanged));

        public Fields Fields
        {
            get { return (Fields)GetValue(FieldsProperty); }
            set { SetValue(FieldsProperty, value); }
        }

        /// <summary>
        /// The collection every redraw reads. Any assignment, including the one-item lists built by
        /// the Area and Fields callbacks, moves event subscriptions from the old list to the new
        /// one and resets zoom and pan before redrawing.
        /// </summary>
        public static readonly DependencyProperty AreasProperty = DependencyProperty.Register("Areas", typeof(IEnumerable<AreaFields>), typeof(FieldViewer), new PropertyMetadata(null, OnAreasPropertyChanged));

        public IEnumerable<AreaFields> Areas
        {
            get { return (IEnumerable<AreaFields>)GetValue(AreasProperty); }
            set { SetValue(AreasProperty, value); }
        }

        /// <summary>
        /// Defaults to SampleNormal. StageNormal changes the coordinate conversions, scales circle
        /// radii by the tilt correction, and mirrors Y within the extents when mapping layout to
        /// screen.
        /// </summary>
        public static readonly DependencyProperty ViewFromProperty = DependencyProperty.Register("ViewFrom", typeof(ViewPosition), typeof(FieldViewer), new PropertyMetadata(ViewPosition.SampleNormal, ViewFromChanged));

        public ViewPosition ViewFrom
        {
            get { return (ViewPosition)GetValue(ViewFromProperty); }
            set { SetValue(ViewFromProperty, value); }
        }

        /// <summary>
        /// Shares the ViewFromChanged callback, so a change just redraws. Stage rotation is applied
        /// to layout points only when this is true and the area's first reference position has a
        /// non-zero Rotate.
        /// </summary>
        public static readonly DependencyProperty ShowWithStageRotationProperty =
            DependencyProperty.Register("ShowWithStageRotation", typeof(bool), typeof(FieldViewer), new PropertyMetadata(true, ViewFromChanged));

        public bool ShowWithStageRotation
        {
            get { return (bool)GetValue(ShowWithStageRotationProperty); }
            set { SetValue(ShowWithStageRotationProperty, value); }
        }

        /// <summary>
        /// Only suppresses the stage-position markers and their labels drawn by
        /// DrawReferencePositions. Area outlines and fields are still drawn.
        /// </summary>
        public static readonly DependencyProperty HideReferencePositionsProperty =
            DependencyProperty.Register("HideReferencePositions", typeof(bool), typeof(FieldViewer), new PropertyMetadata(false, HideReferencePositionsChanged));

        public bool HideReferencePositions
        {
            get { return (bool)GetValue(HideReferencePositionsProperty); }
            set { SetValue(HideReferencePositionsProperty, value); }
        }

        /// <summary>
        /// When false, every field uses the single layout outline and fill brush whatever its
        /// state. FieldState changes also trigger a redraw only while this is true.
        /// </summary>
        public static readonly DependencyProperty ShowTrafficLightsProperty = DependencyProperty.Register("ShowTrafficLights", typeof(bool), typeof(FieldViewer), new PropertyMetadata(false, ShowTrafficLightsChanged));

        public bool ShowTrafficLights
        {
            get { return (bool)GetValue(ShowTrafficLightsProperty); }
            set { SetValue(ShowTrafficLightsProperty, value); }
        }

        /// <summary>
        /// Receives all forwarded mouse and key input. Replacing a tool while the old one reports
        /// IsToolActive makes the change callback throw.
        /// </summary>
        public static readonly DependencyProperty EditToolProperty = DependencyProperty.Register("EditTool", typeof(AutomationEditToolBase), typeof(FieldViewer), new PropertyMetadata(null, OnEditToolChanged));

        public AutomationEditToolBase EditTool
        {
            get { return (AutomationEditToolBase)GetValue(EditToolProperty); }
            set { SetValue(EditToolProperty, value); }
        }

        /// <summary>
        /// Registered without a change callback, so toggling it shows only at the next redraw
        /// triggered by something else.
        /// </summary>
        public static readonly DependencyProperty HideSelectionHighlightingProperty = DependencyProperty.Register("HideSelectionHighlighting", typeof(bool), typeof(FieldViewer), new PropertyMetadata(false));

        public bool HideSelectionHighlighting
        {
            get { return (bool)GetValue(HideSelectionHighlightingProperty); }
            set { SetValue(HideSelectionHighlightingProperty, value); }
        }

        /// <summary>
        /// Bubbling event raised when the mouse enters a tagged area shape, carrying that shape's
        /// area, and when it leaves one, carrying null.
        /// </summary>
        public static readonly RoutedEvent HoverAreaEvent = EventManager.RegisterRoutedEvent("HoverArea", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FieldViewer));

        public event RoutedEventHandler HoverArea
        {
            add { AddHandler(HoverAreaEvent, value); }
            remove { RemoveHandler(HoverAreaEvent, value); }
        }

        /// <summary>
        /// When set, layout points are mapped to the screen through its StageToScreenConversion,
        /// and the local zoom and resize handling return early. Its RedrawRequired event triggers a
        /// redraw.
        /// </summary>
        public static readonly DependencyProperty RedrawManagerProperty = DependencyProperty.Register("RedrawManager", typeof(IRedrawManager), typeof(FieldViewer), new PropertyMetadata(null, OnRedrawManagerChanged));

        public IRedrawManager RedrawManager
        {
            get { return (IRedrawManager)GetValue(RedrawManagerProperty); }
            set { SetValue(RedrawManagerProperty, value); }
        }

        /// <summary>
        /// Moves the RedrawRequired subscription from the old manager to the new one. Local zoom
        /// and pan are reset only when a new manager is attached, but the preview is redrawn in
        /// every case, including when the manager is cleared.
        /// </summary>
        private static void OnRedrawManagerChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FieldViewer fieldViewer = (FieldViewer)source;

            IRedrawManager oldRedrawManager = e.OldValue as IRedrawManager;
            if (oldRedrawManager != null)
            {
                oldRedrawManager.RedrawRequired -= fieldViewer.OnRedrawRequired;
            }

            IRedrawManager newRedrawManager = e.NewValue as IRedrawManager;
            if (newRedrawManager != null)
            {
                newRedrawManager.RedrawRequired += fieldViewer.OnRedrawRequired;
                fieldViewer.zoomFactor = 1;
                fieldViewer.viewOffsetX = 0;
                fieldViewer.viewOffsetY = 0;
            }

            fieldViewer.UpdateAreaLayoutPreview();
        }

        /// <summary>
        /// RedrawRequired may be raised off the UI thread. Canvas children can only be touched on
        /// the dispatcher thread, so such calls are queued with BeginInvoke and redraw later
        /// instead of blocking the caller.
        /// </summary>
        private void OnRedrawRequired(object sender, EventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(UpdateAreaLayoutPreview));
                return;
            }

            UpdateAreaLayoutPreview();
        }

        /// <summary>
        /// Defaults to a uniform 8 on every side. There is no change callback, so nothing here
        /// redraws when it changes.
        /// </summary>
        public static readonly DependencyProperty CanvasMarginProperty = DependencyProperty.Register("CanvasMargin", typeof(Thickness), typeof(FieldViewer), new PropertyMetadata(new Thickness(8)));

        public Thickness CanvasMargin
        {
            get { return (Thickness)GetValue(CanvasMarginProperty); }
            set { SetValue(CanvasMarginProperty, value); }
        }

        #endregion properties

        #region events

        /// <summary>
        /// Multiplies screenPerStage in the local mapping. A value of 1 fits all extents inside the
        /// canvas; DoZoom changes it and resets put it back to 1.
        /// </summary>
        private double zoomFactor = 1;

        /// <summary>
        /// Pan offsets in screen pixels, added after scaling. Only the local mapping reads them, so
        /// they have no visible effect while a RedrawManager conversion is in use.
        /// </summary>
        private double viewOffsetX;
        private double viewOffsetY;

        /// <summary>
        /// Pixels per layout unit, plus the padding that centres the drawing along the axis with
        /// spare room. DetermineImageScaling recomputes all three on every redraw.
        /// </summary>
        private double screenPerStage;
        private double screenOffsetX;
        private double screenOffsetY;

        /// <summary>
        /// Bounding box of every layout-space point in the last redraw. They are reset and widened
        /// through ref parameters, and the screen mappings need them, so a mapping is only valid
        /// after UpdateAreaLayoutPreview has run.
        /// </summary>
        private double minX;
        private double minY;
        private double maxX;
        private double maxY;

        private void FieldViewerUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reattaches to the model objects detached in Unloaded, keeping one handler each.
            IEnumerable<AreaFields> areaFields = Areas;
            if (areaFields != null)
            {
                // Removing a handler that was never added does nothing, so this is harmless on the
                // first Loaded, and it stops a second subscription when Loaded fires again without
                // Unloaded.
                UnsubscribeFromAreaFields(areaFields);
                SubscribeToAreaFields(areaFields);
            }

            UpdateAreaLayoutPreview();
        }

        /// <summary>
        /// Detaches from the model objects, whose event delegates would otherwise keep referencing
        /// this control while it is out of the visual tree.
        /// </summary>
        private void FieldViewerUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            IEnumerable<AreaFields> areaFields = Areas;
            if (areaFields != null)
            {
                // Unsubscribe from previous AreaFields events
                UnsubscribeFromAreaFields(areaFields);
            }
        }

        /// <summary>
        /// With exactly one existing entry, that entry is changed in place, and the same object is
        /// put into a fresh list. Otherwise, including with several entries, they are all replaced
        /// by one entry without fields. Because the list is new, the Areas callback always runs: it
        /// unsubscribes, resubscribes and redraws. Count() enumerates Areas before Single()
        /// enumerates it again.
        /// </summary>
        private static void OnAreaPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FieldViewer fieldViewer = (FieldViewer)source;

            AreaFields areaFields;
            if ((fieldViewer.Areas != null) && (fieldViewer.Areas.Count() == 1))
            {
                areaFields = fieldViewer.Areas.Single();
                areaFields.Area = (AreaBase)e.NewValue;
            }
            else
            {
                areaFields = new AreaFields((AreaBase)e.NewValue, null, null);
            }

            // Update normal Areas (creates temporary AreaFields with no Fields)
            fieldViewer.Areas = new List<AreaFields>() { areaFields };
        }

        /// <summary>
        /// Mirrors OnAreaPropertyChanged for fields. In the reuse case SurveyFields is also
        /// cleared, so the single entry then shows only the new acquisition fields. Otherwise the
        /// new entry has no area and no survey fields.
        /// </summary>
        private static void OnFieldsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FieldViewer fieldViewer = (FieldViewer)source;

            AreaFields areaFields;
            if ((fieldViewer.Areas != null) && (fieldViewer.Areas.Count() == 1))
            {
                areaFields = fieldViewer.Areas.Single();
                areaFields.Fields = (Fields)e.NewValue;
                areaFields.SurveyFields = null;
            }
            else
            {
                areaFields = new AreaFields(null, (Fields)e.NewValue, null);
            }

            // Update normal Areas (creates temporary AreaFields with no area information)
            fieldViewer.Areas = new List<AreaFields>() { areaFields };
        }

        /// <summary>
        /// Subscriptions are swapped first, then zoom and pan reset, so the redraw fits the new
        /// content to the canvas.
        /// </summary>
        private static void OnAreasPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FieldViewer fieldViewer = (FieldViewer)source;

            fieldViewer.OnAreasChanging((IEnumerable<AreaFields>)e.OldValue, (IEnumerable<AreaFields>)e.NewValue);

            fieldViewer.viewOffsetX = 0;
            fieldViewer.viewOffsetY = 0;
            fieldViewer.zoomFactor = 1;

            fieldViewer.UpdateAreaLayoutPreview();
        }

        /// <summary>
        /// Raised when the user has changed something that will alter the Areas of this viewer.
        /// </summary>
        private void OnAreasChanging(IEnumerable<AreaFields> oldAreas, IEnumerable<AreaFields> newAreas)
        {
            if (oldAreas != null)
            {
                // Unsubscribe from previous AreaFields events
                UnsubscribeFromAreaFields(oldAreas);                
            }

            if (newAreas != null)
            {
                // Subscribe to new AreaFields events
                SubscribeToAreaFields(newAreas);
            }
        }

        /// <summary>
        /// Hooks the AreaFields object and each Field currently in its Fields and SurveyFields
        /// collections. Only the Field items present at this moment are hooked.
        /// </summary>
        private void SubscribeToAreaFields(IEnumerable<AreaFields> areaFields)
        {
            foreach (AreaFields area in areaFields)
            {
                area.PropertyChanged += OnAreaFields_PropertyChanged;

                if (area.Fields != null)
                {
                    foreach (Field field in area.Fields)
                    {
                        field.PropertyChanged += OnField_PropertyChanged;
                    }
                }

                if (area.SurveyFields != null)
                {
                    foreach (Field field in area.SurveyFields)
                    {
                        field.PropertyChanged += OnField_PropertyChanged;
                    }
                }
            }            
        }

        /// <summary>
        /// Must visit the same objects SubscribeToAreaFields visited. It reads Fields and
        /// SurveyFields as they are now, so a field collection swapped out before this runs keeps
        /// its handlers.
        /// </summary>
        private void UnsubscribeFromAreaFields(IEnumerable<AreaFields> areaFields)
        {
            foreach (AreaFields area in areaFields)
            {
                area.PropertyChanged -= OnAreaFields_PropertyChanged;

                if (area.Fields != null)
                {
                    foreach (Field field in area.Fields)
                    {
                        field.PropertyChanged -= OnField_PropertyChanged;
                    }
                }

                if (area.SurveyFields != null)
                {
                    foreach (Field field in area.SurveyFields)
                    {
                        field.PropertyChanged -= OnField_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Redraws only for IsSelected and IsInvalid, the two AreaFields properties that change
        /// outline styling. Other property names are ignored.
        /// </summary>
        private void OnAreaFields_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == nameof(AreaFields.IsSelected)) || (e.PropertyName == nameof(AreaFields.IsInvalid)))
            {
                this.ExecuteOnDispatcherThread(UpdateAreaLayoutPreview);
            }            
        }

        /// <summary>
        /// ShowTrafficLights is read inside the queued action, so its value when the action runs
        /// decides whether the redraw happens.
        /// </summary>
        private void OnField_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Field.FieldState))
            {
                this.ExecuteOnDispatcherThread(() =>
                {
                    if (ShowTrafficLights)
                    {
                        UpdateAreaLayoutPreview();
                    }
                });                
            }
        }

        /// <summary>
        /// This callback serves both ViewFrom and ShowWithStageRotation. Each change redraws with
        /// the new conversion settings.
        /// </summary>
        private static void ViewFromChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FieldViewer fieldViewer = (FieldViewer)source;
            fieldViewer.UpdateAreaLayoutPreview();
        }

        private static void HideReferencePositionsChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FieldViewer fieldViewer = (FieldViewer)source;
            fieldViewer.UpdateAreaLayoutPreview();
        }

        private static void ShowTrafficLightsChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FieldViewer fieldViewer = (FieldViewer)source;
            fieldViewer.UpdateAreaLayoutPreview();
        }

        /// <summary>
        /// Only guards the swap: the new tool gets no setup here and is simply used by the input
        /// forwarders. The new tool may be null, so its type name is read with ?. in the message.
        /// </summary>
        private static void OnEditToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutomationEditToolBase oldEditTool = e.OldValue as AutomationEditToolBase;
            AutomationEditToolBase newEditTool = e.NewValue as AutomationEditToolBase;

            if (oldEditTool != null && oldEditTool.IsToolActive)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Tried to switch EditTool in the FieldViewer while another tool was active. Old tool: {0}, New Tool: {1}", oldEditTool.GetType().FullName, newEditTool?.GetType().FullName));
            }
        }

        private void UpdateAreaLayoutPreview()
        {
            // remove any existing event handlers
            foreach (var child in AreaPreviewCanvas.Children)
            {
                var shape = child as Shape;
                if (shape != null)
                {
                    shape.MouseEnter -= OnAreaShape_MouseEnter;
                    shape.MouseLeave -= OnAreaShape_MouseLeave;
                }
            }

            // Handlers were detached above so the discarded shapes no longer raise hover events.
            // Everything is rebuilt from scratch on each call.
            AreaPreviewCanvas.Children.Clear();

            // With no areas the canvas is left empty, and the extents and scale keep their values
            // from the previous redraw.
            if ((Areas == null) || (!Areas.Any()))
            {
                return;
            }

            try
            {
                var layoutAreas = new List<LayoutArea>();
                var acquisitionFields = new List<LayoutField>();
                var surveyFields = new List<LayoutField>();

                // Sentinels that any first real point replaces. DoLayoutFields and DoLayoutArea
                // only ever widen these through their ref parameters.
                minX = double.MaxValue;
                minY = double.MaxValue;
                maxX = double.MinValue;
                maxY = double.MinValue;

                foreach (AreaFields areaFields in Areas)
                {
                    bool drawFields = true;

                    // Areas implementing IPointAnalysis get no field rectangles drawn, though
                    // their fields still widen the extents.
                    if (areaFields.Area is IPointAnalysis)
                    {
                        drawFields = false;
                    }

                    if (drawFields)
                    {
                        // Survey rectangles are laid out here but drawn last so they sit above
                        // everything else. Acquisition rectangles are drawn first and sit
                        // underneath.
                        surveyFields.AddRange(DoLayoutFields(areaFields, true, ref minX, ref maxX, ref minY, ref maxY, ViewFrom, ShowWithStageRotation));
                        acquisitionFields.AddRange(DoLayoutFields(areaFields, false, ref minX, ref maxX, ref minY, ref maxY, ViewFrom, ShowWithStageRotation));
                    }
                    else
                    {
                        // the fields are not drawn but still contribute to the extents
                        DoLayoutFields(areaFields, false, ref minX, ref maxX, ref minY, ref maxY, ViewFrom, ShowWithStageRotation);
                    }

                    // Also widens the extents with the area's reference points and, when present,
                    // its modified-area points, so outlines and markers fit inside the canvas.
                    layoutAreas.Add(DoLayoutArea(
                        areaFields, ref minX, ref maxX, ref minY, ref maxY, ViewFrom,
                        ShowWithStageRotation));
                }

                // Must run after every layout call and before any drawing, because screen
                // positions depend on the final extents and scale.
                DetermineImageScaling();

                // Read once so the whole redraw uses one mapping. When it is null, the local zoom
                // and extent mapping is used.
                IRedrawManagerStageToScreen conversion = RedrawManager?.StageToScreenConversion;

                // The order of these calls is the canvas stacking order. Fields come first, then
                // outlines, then ghosts and markers, then survey fields. The exception is
                // stage-position markers, whose ZIndex of 1 lifts them above all default-index
                // children.
                DrawFields(acquisitionFields, false, conversion);

                foreach (LayoutArea layoutArea in layoutAreas)
                {
                    DrawArea(layoutArea, conversion);
                }

                foreach (LayoutArea layoutArea in layoutAreas)
                {
                    DrawAreaGhostOutline(layoutArea, conversion);
                    DrawReferencePositions(layoutArea, conversion);
                }

                DrawFields(surveyFields, true, conversion);
            }
            catch (Exception)
            {
                // Any exception ends the redraw quietly. Shapes already added stay on the canvas,
                // and only an attached debugger stops here.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }

        private void DetermineImageScaling()
        {
            // determine image extremes
            Vector3D p1 = new Vector3D(minX, minY, 0.0);
            Vector3D p2 = new Vector3D(maxX, minY, 0.0);
            Vector3D p3 = new Vector3D(maxX, maxY, 0.0);
            Vector3D p4 = new Vector3D(minX, maxY, 0.0);
            List<Vector3D> points = new List<Vector3D>
            {
                p1,p2,p3,p4
            };

            minX = double.MaxValue;
            minY = double.MaxValue;
            maxX = double.MinValue;
            maxY = double.MinValue;

            // Re-derives the extents from the four corners of the current box.
            foreach (Vector3D p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }

            screenPerStage = 0;
            screenOffsetX = 0;
            screenOffsetY = 0;

            // to maintain the x/y aspect ratio
            double gridW = maxX - minX;
            double gridH = maxY - minY;
            // Scales the tighter axis to fill the canvas and centres the other. Example: extents
            // 2000 by 1000 on a 400 by 300 canvas give aspects 2 and 1.33. The first branch gives
            // screenPerStage 400/2000 = 0.2, drawH 200 and screenOffsetY (300 - 200)/2 = 50.
            // Extents 1000 by 2000 give 0.15 and screenOffsetX 125.
            double stageAspect = gridW / gridH;
            double screenAspect = AreaPreviewCanvas.ActualWidth / AreaPreviewCanvas.ActualHeight;
            if (stageAspect > screenAspect)
            {
                // pad y
                screenPerStage = AreaPreviewCanvas.ActualWidth / gridW;

                double drawH = gridH * screenPerStage;
                screenOffsetY = (AreaPreviewCanvas.ActualHeight - drawH) / 2.0;
            }
            else
            {
                // pad x
                screenPerStage = AreaPreviewCanvas.ActualHeight / gridH;

                double drawW = gridW * screenPerStage;
                screenOffsetX = (AreaPreviewCanvas.ActualWidth - drawW) / 2.0;
            }
        }

        /// <summary>
        /// With a modified area present, the modified shape is drawn here as the main outline using
        /// its own positions. The original shape is drawn later by DrawAreaGhostOutline.
        /// </summary>
        private void DrawArea(LayoutArea layoutArea, IRedrawManagerStageToScreen conversion)
        {
            AreaFields areaFields = layoutArea.AreaFields;
            bool updatedAreaMode = layoutArea.ModifiedAreaDisplayPositions != null;
            AreaBase area = updatedAreaMode ? areaFields.Area.ModifiedArea : areaFields.Area;
            IEnumerable<StageDisplayPosition> displayPositions = updatedAreaMode ? layoutArea.ModifiedAreaDisplayPositions : layoutArea.DisplayPositions;

            IList<Shape> areaOutlines = GetAreaShapes(displayPositions, area, areaFields.Fields, conversion);

            foreach (Shape areaOutline in areaOutlines)
            {
                // Invalid areas get the invalid brush, a dot-dash pattern and the error message as
                // tooltip. Valid ones get a plain dash. Selection then overrides the dash with a
                // solid stroke twice as thick, unless highlighting is hidden.
                if (areaFields.IsInvalid)
                {
                    areaOutline.Stroke = (Brush)FindResource("AreaOutlineInvalidBrush");
                    areaOutline.ToolTip = areaFields.ErrorMessage;
                    areaOutline.StrokeDashArray = new DoubleCollection(new double[] { 3.0f, 3.0f, 1.0f, 1.0f, 1.0f, 3.0f });
                    areaOutline.StrokeThickness = 3;
                }
                else
                {
                    areaOutline.Stroke = (Brush)FindResource("AreaOutlineBrush");
                    areaOutline.StrokeDashArray = new DoubleCollection(new double[] { 3.0f });
                    areaOutline.StrokeThickness = 3;
                }

                if (areaFields.IsSelected && !HideSelectionHighlighting)
                {
                    areaOutline.StrokeDashArray = null;
                    areaOutline.StrokeThickness = 6;
                }

                // A transparent fill, unlike no fill, makes the inside of the shape hit-testable
                // for hover and GetAreaAtMousePoint.
                areaOutline.Fill = Brushes.Transparent;
                // When a modified area is no larger than the original, its outline gets no hover
                // handlers or tag, and the interactive ghost outline of the original is used
                // instead. The tag is always the original area, never ModifiedArea.
                if (!updatedAreaMode || !layoutArea.IsModifiedAreaContainedWithinOriginal)
                {
                    areaOutline.MouseEnter += OnAreaShape_MouseEnter;
                    areaOutline.MouseLeave += OnAreaShape_MouseLeave;
                    areaOutline.Tag = areaFields.Area;
                }

                AreaPreviewCanvas.Children.Add(areaOutline);
            }
        }

        /// <summary>
        /// Returns one polygon for quadrilateral areas, one scaled ellipse for circular areas, and
        /// one 13-pixel dot per position for discrete locations. Any other area type gives an empty
        /// list, so nothing is drawn for it.
        /// </summary>
        private IList<Shape> GetAreaShapes(IEnumerable<StageDisplayPosition> stageDisplayPositions, AreaBase area, Fields fields, IRedrawManagerStageToScreen conversion)
        {
            List<Shape> shapes = new List<Shape>();

            CircularArea circleArea = area as CircularArea;
            if (area is QuadrilateralArea)
            {
                Polygon polygon = new Polygon();

                // Every display position becomes a polygon vertex in sequence. This includes
                // corners that have no stage position, which GetDisplayReferencePoints adds in
                // perimeter order.
                PointCollection pointCollection = new PointCollection();
                foreach (StageDisplayPosition stageDisplayPosition in stageDisplayPositions)
                {
                    Vector3D displayPosition = (Vector3D)stageDisplayPosition.DisplayPosition;
                    Point point = LayoutSpaceToScreenSpace(area, fields, new Point(displayPosition.X, displayPosition.Y), conversion);
                    pointCollection.Add(point);
                }

                polygon.Points = pointCollection;

                shapes.Add(polygon);
            }
            else if (circleArea != null)
            {
                Vector3D radius = new Vector3D(circleArea.Radius, circleArea.Radius, circleArea.Centre.Z);
                // In StageNormal the radius is divided by the negated tilt correction per axis.
                // Math.Abs below makes the sign irrelevant, so an ellipse results when the two
                // corrections differ.
                if (ViewFrom == ViewPosition.StageNormal)
                {
                    radius.X = radius.X / -fields.TiltCorrection.X;
                    radius.Y = radius.Y / -fields.TiltCorrection.Y;
                }
                Ellipse ellipse = new Ellipse();
                // The size always uses the local screenPerStage and zoomFactor, even when a
                // RedrawManager conversion places the centre.
                ellipse.Width = Math.Abs(radius.X) * 2.0f * screenPerStage * zoomFactor;
                ellipse.Height = Math.Abs(radius.Y) * 2.0f * screenPerStage * zoomFactor;

                // Relies on the circle centre being the first display position, which is the order
                // GetDisplayReferencePoints produces.
                Point screenCenter = LayoutSpaceToScreenSpace(area, fields, new Point(stageDisplayPositions.First().DisplayPosition.X, stageDisplayPositions.First().DisplayPosition.Y), conversion);

                ellipse.SetValue(Canvas.LeftProperty, screenCenter.X - ellipse.Width / 2.0f);
                ellipse.SetValue(Canvas.TopProperty, screenCenter.Y - ellipse.Height / 2.0f);


                shapes.Add(ellipse);
            }
            else if (area is DiscreteStageLocations)
            {
                foreach (StageDisplayPosition displayPosition in stageDisplayPositions)
                {
                    Ellipse ellipse = new Ellipse();
                    ellipse.Width = 13;
                    ellipse.Height = 13;

                    Point3D p = displayPosition.DisplayPosition;
                    Point visualPoint = LayoutSpaceToScreenSpace(area, fields, new Point(p.X, p.Y), conversion);
                    ellipse.SetValue(Canvas.LeftProperty, visualPoint.X - ellipse.Width / 2.0);
                    ellipse.SetValue(Canvas.TopProperty, visualPoint.Y - ellipse.Height / 2.0);

                    shapes.Add(ellipse);
                }
            }
            return shapes;
        }

        private void OnAreaShape_MouseLeave(object sender, MouseEventArgs e)
        {
            // The shape that was left is not reported. Listeners receive null as the area.
            RoutedEventArgs routedEvent = new EditTools.HoverAreaEventArgs(HoverAreaEvent, null);
            RaiseEvent(routedEvent);
        }

        private void OnAreaShape_MouseEnter(object sender, MouseEventArgs e)
        {
            Shape shape = (Shape)sender;
            // Handlers are only attached to shapes whose Tag was set to an AreaBase, so this cast
            // sees an area.
            RoutedEventArgs routedEvent = new EditTools.HoverAreaEventArgs(HoverAreaEvent, (AreaBase)shape.Tag);
            RaiseEvent(routedEvent);
        }

        /// <summary>
        /// mousePos is relative to the canvas. The topmost element under it gives an area through
        /// its Tag; field paths, labels, inner dots and untagged outlines give null, as does empty
        /// space.
        /// </summary>
        public AreaBase GetAreaAtMousePoint(Point mousePos)
        {
            AreaBase area = null;

            IInputElement hit = AreaPreviewCanvas.InputHitTest(mousePos);
            if (hit != null)
            {
                FrameworkElement frameworkElement = hit as FrameworkElement;
                if (frameworkElement != null)
                {
                    area = frameworkElement.Tag as AreaBase;
                }
            }

            return area;
        }

        /// <summary>
        /// Only entries backed by a stage position get markers, except for start-end line areas,
        /// which mark every point. Labels are either the first-line label on that area's first
        /// reference position or, for IndividualPoints, a running number.
        /// </summary>
        private void DrawReferencePositions(LayoutArea layoutArea, IRedrawManagerStageToScreen conversion)
        {
            AreaFields areaFields = layoutArea.AreaFields;
            bool updatedAreaMode = layoutArea.ModifiedAreaDisplayPositions != null;

            if (!HideReferencePositions)
            {
                //for each reference position show the location, this is a subset of the layout points
                int count = 0;
                foreach (StageDisplayPosition stageDisplayPosition in layoutArea.DisplayPositions)
                {
                    // Incremented before any skip, so an IndividualPoints label is the point's
                    // position in the full list, not a count of drawn markers.
                    count++;
                    string label = string.Empty;
                    if (stageDisplayPosition.CorrespondingStagePosition == null &&
                        !(layoutArea.AreaFields.Area is PointAnalysisLineAreaStartEnd))
                    {
                        continue;
                    }

                    PointAnalysisLineAreaStartEnd pointAnalysisLineAreaStartEnd = layoutArea.AreaFields.Area as PointAnalysisLineAreaStartEnd;

                    if (pointAnalysisLineAreaStartEnd != null)
                    {
                        // The first-line label goes only to the entry whose stage position is the
                        // area's first reference position, compared with ==.
                        if (stageDisplayPosition.CorrespondingStagePosition != null &&
                            stageDisplayPosition.CorrespondingStagePosition ==
                            pointAnalysisLineAreaStartEnd.ReferencePositions.First())
                        {
                            label = Controls.Properties.Resources.FirstLinePositionLabel;
                        }
                    }
                    else if (layoutArea.AreaFields.Area is IndividualPoints)
                    {
                        label = $"{count}";
                    }

                    // With a modified area present, the original markers use the ghost brush. The
                    // modified markers below use the normal brush and the acquisition-area tooltip
                    // header.
                    DrawStagePositionPoint(stageDisplayPosition, areaFields, !updatedAreaMode, false, conversion, label);
                }
                
                if (updatedAreaMode)
                {
                    foreach (StageDisplayPosition modifiedStageDisplayPosition in layoutArea.ModifiedAreaDisplayPositions)
                    {
                        if (modifiedStageDisplayPosition.CorrespondingStagePosition != null)
                        {
                            DrawStagePositionPoint(modifiedStageDisplayPosition, areaFields, true, true, conversion);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws one marker centred on the screen position: 13 pixels for points backed by a stage
        /// position, 5 for derived ones. Invalid areas always use the invalid brush. Markers are
        /// tagged with the area, raised to ZIndex 1 and wired for hover, so they also report the
        /// area under the mouse.
        /// </summary>
        private void DrawStagePositionPoint(
            StageDisplayPosition point, 
            AreaFields areaFields, 
            bool isAcquisitionAreaPoint, 
            bool isModifiedAreaPoint, 
            IRedrawManagerStageToScreen conversion,
            string label = null)
        {
            Point visualPoint = LayoutSpaceToScreenSpace(areaFields.Area, areaFields.Fields, new Point(point.DisplayPosition.X, point.DisplayPosition.Y), conversion);
            double radius = point.CorrespondingStagePosition != null ? 13 : 5;
            Size radiusSize = new Size(radius, radius);

            double strokeThickness = 2;
            var stroke = areaFields.IsInvalid
                ? (Brush)FindResource("AreaOutlineInvalidBrush")
                : (isAcquisitionAreaPoint) ? (Brush)FindResource("AreaOutlineBrush") : (Brush)FindResource("AcquisitionAreaGhostBrush");

            Brush fill = stroke;
            // For start-end line areas, stage-backed markers become hollow rings, and field points
            // without a stage position stay as small solid dots.
            if (areaFields.Area is PointAnalysisLineAreaStartEnd)
            {
                fill = point.CorrespondingStagePosition != null ? Brushes.Transparent : stroke;
            }

            Ellipse ellipse = CreateEllipse(radiusSize, stroke, strokeThickness, fill);
            ellipse.SetValue(Canvas.LeftProperty, visualPoint.X - ellipse.Width / 2.0);
            ellipse.SetValue(Canvas.TopProperty, visualPoint.Y - ellipse.Height / 2.0);
            if (point.CorrespondingStagePosition != null)
            {
                var tooltipHeader = isModifiedAreaPoint
                    ? Controls.Properties.Resources.AutomationLayoutAcquisitionAreaPointTooltipHeader
                    : Controls.Properties.Resources.AutomationLayoutStageDefinedPointTooltipHeader;
                ellipse.ToolTip = GetStagePositionTooltip(point, tooltipHeader);
            }
            ellipse.Tag = areaFields.Area;
            Panel.SetZIndex(ellipse, 1);

            ellipse.MouseEnter += OnAreaShape_MouseEnter;
            ellipse.MouseLeave += OnAreaShape_MouseLeave;

            AreaPreviewCanvas.Children.Add(ellipse);

            // Labels are only drawn for stage-backed points. CreateLabel returns null while the
            // canvas width is still zero.
            if (point.CorrespondingStagePosition != null && !string.IsNullOrWhiteSpace(label))
            {
                TextBlock textBlock = CreateLabel(ellipse.Width, ellipse.Height, label, visualPoint, AreaPreviewCanvas.ActualWidth);

                if (textBlock != null)
                {
                    AreaPreviewCanvas.Children.Add(textBlock);
                }

            }

            // A small solid dot inside the ring shows that a field sits exactly on this line start
            // or end. It is false only for an end point appended without a matching field.
            if (point.CorrespondingStagePosition != null
                && areaFields.Area is PointAnalysisLineAreaStartEnd
                && point.PointMatchesFieldStagePosition)
            {
                Ellipse innerEllipse = CreateEllipse(size: new Size(5, 5), strokeBrush: stroke, strokeThickness: strokeThickness, fillBrush: stroke);

                innerEllipse.SetValue(Canvas.LeftProperty, visualPoint.X - innerEllipse.Width / 2.0);
                innerEllipse.SetValue(Canvas.TopProperty, visualPoint.Y - innerEllipse.Height / 2.0);
                Panel.SetZIndex(innerEllipse, 0);

                AreaPreviewCanvas.Children.Add(innerEllipse);
            }
        }

        /// <summary>
        /// Places the label to the right of the marker, starting three quarters of a marker width
        /// from its centre, and flips it to the left if it would cross the canvas width. Example: X
        /// = 390, marker 13 and label 20 wide give 399.75 + 20 &gt; 400, so the left edge becomes
        /// 390 - 9.75 - 20 = 360.25.
        /// </summary>
        private static TextBlock CreateLabel(double ellipseWidth, double ellipseHeight, string label, Point displayPoint, double parentControlWidth)
        {
            TextBlock textBlock = null;
            if (parentControlWidth > 0)
            {
                double labelLeft = displayPoint.X + (ellipseWidth * 0.75);
                textBlock = new TextBlock { Text = label };

                // Measuring and arranging outside the visual tree gives ActualWidth and
                // ActualHeight before the label is on the canvas, which the flip test and vertical
                // centring need.
                textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                textBlock.Arrange(new Rect(0, 0, textBlock.DesiredSize.Width, textBlock.DesiredSize.Height));

                // With a 13-pixel marker and a 16-pixel label, the top sits (6.5 + 8)/2 = 7.25
                // above the centre, so the label straddles the marker's middle.
                double labelTop = displayPoint.Y - (ellipseHeight / 2 + textBlock.ActualHeight / 2) / 2;
                double labelWidth = textBlock.ActualWidth;

                if (labelLeft + labelWidth > parentControlWidth)
                {
                    labelLeft = displayPoint.X - (ellipseWidth * 0.75) - labelWidth;
                }

                textBlock.SetValue(Canvas.LeftProperty, labelLeft);
                textBlock.SetValue(Canvas.TopProperty, labelTop);
            }

            return textBlock;
        }

        private static Ellipse CreateEllipse(Size size, Brush strokeBrush, double strokeThickness, Brush fillBrush)
        {
            return new Ellipse
            {
                Width = size.Width,
                Height = size.Height,
                Stroke = strokeBrush,
                StrokeThickness = strokeThickness,
                Fill = fillBrush
            };
        }

        private static StackPanel GetStagePositionTooltip(StageDisplayPosition point, string header)
        {
            return new StackPanel
            {
                Children =
                {
                    new TextBlock {Text = header},
                    new TextBlock
                    {
                        Text = BuildStagePositionString(point),
                        Margin = new Thickness(0, 5, 0, 0),
                        TextAlignment = TextAlignment.Right
                    }
                }
            };
        }

        /// <summary>
        /// Five lines of stage X, Y, Z, Tilt and Rotate, each formatted through a resource format
        /// string in the current culture. The last line has no trailing newline, so the
        /// right-aligned block ends cleanly.
        /// </summary>
        private static string BuildStagePositionString(StageDisplayPosition point)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(string.Format(
                CultureInfo.CurrentCulture, Controls.Properties.Resources.StagePositionX, point.CorrespondingStagePosition.X));
            stringBuilder.AppendLine(string.Format(
                CultureInfo.CurrentCulture, Controls.Properties.Resources.StagePositionY, point.CorrespondingStagePosition.Y));
            stringBuilder.AppendLine(string.Format(
                CultureInfo.CurrentCulture, Controls.Properties.Resources.StagePositionZ, point.CorrespondingStagePosition.Z));
            stringBuilder.AppendLine(string.Format(
                CultureInfo.CurrentCulture, Controls.Properties.Resources.StagePositionTilt, point.CorrespondingStagePosition.Tilt));
            stringBuilder.Append(string.Format(
                CultureInfo.CurrentCulture, Controls.Properties.Resources.StagePositionRotate, point.CorrespondingStagePosition.Rotate));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Draws only while a modified area exists. The original area's shape at its original
        /// positions becomes a dashed ghost. It is always interactive and tagged, so hovering still
        /// works when the modified outline is not.
        /// </summary>
        private void DrawAreaGhostOutline(LayoutArea layoutArea, IRedrawManagerStageToScreen conversion)
        {
            AreaFields areaFields = layoutArea.AreaFields;
            if (layoutArea.ModifiedAreaDisplayPositions != null)
            {
                IList<Shape> areaModifiedGhostsOutlines = GetAreaShapes(
                    layoutArea.DisplayPositions, areaFields.Area, areaFields.Fields, conversion);
                foreach (Shape areaModifiedGhostOutline in areaModifiedGhostsOutlines)
                {
                    areaModifiedGhostOutline.Stroke = (Brush)FindResource("AcquisitionAreaGhostBrush");
                    areaModifiedGhostOutline.StrokeDashArray = new DoubleCollection(new[] {3.0});
                    areaModifiedGhostOutline.StrokeThickness = 3;
                    areaModifiedGhostOutline.Fill = Brushes.Transparent;
                    areaModifiedGhostOutline.MouseEnter += OnAreaShape_MouseEnter;
                    areaModifiedGhostOutline.MouseLeave += OnAreaShape_MouseLeave;
                    areaModifiedGhostOutline.Tag = areaFields.Area;
                    AreaPreviewCanvas.Children.Add(areaModifiedGhostOutline);
                }
            }
        }

        /// <summary>
        /// Defines a <see cref="Point3D"/> within an <see cref="AreaBase"/>'s cordinate space 
        /// and its corresponding <see cref="Position"/> (if there is one). 
        /// </summary>
        private class StageDisplayPosition
        {
            /// <summary>
            /// PointMatchesFieldStagePosition defaults to true. Only the line end point appended
            /// without a matching field passes false.
            /// </summary>
            public StageDisplayPosition(Point3D displayPosition, Position correspondingStagePosition, bool pointMatchesFieldStagePosition = true)
            {
                DisplayPosition = displayPosition;
                CorrespondingStagePosition = correspondingStagePosition;
                PointMatchesFieldStagePosition = pointMatchesFieldStagePosition;
            }

            /// <summary>
            /// Holds stage coordinates when produced by GetDisplayReferencePoints, and layout
            /// coordinates after GetDisplaySamplePoints converts it.
            /// </summary>
            public Point3D DisplayPosition { get; }

            /// <summary>
            /// Null for derived points: the generated rectangle corners, the circle centre and
            /// bounds, and line fields that sit on neither the start nor the end.
            /// </summary>
            public Position CorrespondingStagePosition { get; }

            public bool PointMatchesFieldStagePosition { get; }
        }

        /// <summary>
        /// Layout result for one AreaFields entry. A non-null ModifiedAreaDisplayPositions is what
        /// switches drawing into modified-area mode.
        /// </summary>
        private class LayoutArea
        {
            public AreaFields AreaFields { get; set; }
            public IEnumerable<StageDisplayPosition> DisplayPositions { get; set; }

            public IEnumerable<StageDisplayPosition> ModifiedAreaDisplayPositions { get; set; }

            /// <summary>
            /// Set only when a modified area exists. It compares the Area values of the two areas,
            /// not their shapes, and controls which outline receives hover handlers.
            /// </summary>
            public bool IsModifiedAreaContainedWithinOriginal { get; set; }
        }

        private class LayoutField
        {
            public AreaBase SourceArea { get; set; }
            public Fields SourceFields { get; set; }

            public Field Field { get; set; }
            /// <summary>
            /// The four field corners in layout space: bottom-left, bottom-right, top-right,
            /// top-left in sample terms. They are joined into a closed path in this order.
            /// </summary>
            public IEnumerable<Point3D> PointsOrdered { get; set; }
        }

        /// <summary>
        /// sample space is in microns, uses the applicator origin, has no tilt correction
        /// layout space is in microns, aligned with the stage, uses the applicator origin, has tilt correction
        /// beam space is in microns is inverted from stage space, uses the stage origin, has tilt correction
        /// </summary>
        private static LayoutArea DoLayoutArea(AreaFields areaFields, ref double minX, ref double maxX, ref double minY, ref double maxY, ViewPosition viewFrom, bool showWithStageRotation)
        {
            AreaBase area = areaFields.Area;

            CircularArea circleArea = area as CircularArea;

            // get the reference points, these are the ones defined in the area
            System.Collections.ObjectModel.Collection<StageDisplayPosition> referencePointsForArea = GetDisplayReferencePoints(areaFields, area, circleArea);
            // Converts the area's points into layout space and widens the shared extents, so
            // off-screen reference points still fit.
            IEnumerable<StageDisplayPosition> layoutPositions = GetDisplaySamplePoints(
                referencePointsForArea, areaFields, viewFrom, showWithStageRotation, ref minX, ref maxX, ref minY, ref maxY);

            LayoutArea result = new LayoutArea
            {
                AreaFields = areaFields,
                DisplayPositions = layoutPositions
            };

            AreaBase modifiedArea = areaFields.Area.ModifiedArea;

            if (modifiedArea != null)
            {
                CircularArea modifiedCircularArea = modifiedArea as CircularArea;
                Collection<StageDisplayPosition> modifiedAreaReferencePoints = GetDisplayReferencePoints(areaFields, modifiedArea, modifiedCircularArea);

                // The modified area's points are converted with the original entry's area and
                // fields, so both outlines share one stage geometry and tilt correction.
                result.ModifiedAreaDisplayPositions = GetDisplaySamplePoints(
                    modifiedAreaReferencePoints, areaFields, viewFrom, showWithStageRotation, ref minX, ref maxX, ref minY, ref maxY);

                result.IsModifiedAreaContainedWithinOriginal = modifiedArea.Area <= area.Area;
            }

            return result;
        }

        /// <summary>
        /// Returns the reference points for the given area in stage space.
        /// </summary>
        private static Collection<StageDisplayPosition> GetDisplayReferencePoints(AreaFields areaFields, AreaBase area, CircularArea circleArea)
        {
            // Returns an empty collection for quadrilaterals with a reference count other than 1
            // to 4, and for area types not handled below. Those areas then draw no outline or
            // markers.
            var displayReferencePoints = new Collection<StageDisplayPosition>();

            if (area is QuadrilateralArea)
            {
                if (area.ReferencePositions.Count == 1)
                {
                    displayReferencePoints.Add(
                        new StageDisplayPosition(area.ReferencePositions[0].Point3D, area.ReferencePositions[0]));
                }
                else if (area.ReferencePositions.Count == 2)
                {
                    // Two references are treated as opposite corners, and the other two corners
                    // are made up in perimeter order. Example: (0,0) and (100,50) give (0,0),
                    // (100,0), (100,50), (0,50), where the middle and last points have no stage
                    // position.
                    displayReferencePoints.Add(new StageDisplayPosition(
                        area.ReferencePositions[0].Point3D, area.ReferencePositions[0]));
                    displayReferencePoints.Add(new StageDisplayPosition(
                        new Point3D(area.ReferencePositions[1].X, area.ReferencePositions[0].Y, area.ReferencePositions[0].Z),
                        null));

                    displayReferencePoints.Add(new StageDisplayPosition(
                        area.ReferencePositions[1].Point3D, area.ReferencePositions[1]));
                    displayReferencePoints.Add(new StageDisplayPosition(
                        new Point3D(area.ReferencePositions[0].X, area.ReferencePositions[1].Y, area.ReferencePositions[1].Z),
                        null));
                }
                else if (area.ReferencePositions.Count == 4 || area.ReferencePositions.Count == 3)
                {
                    foreach (Position position in area.ReferencePositions)
                    {
                        displayReferencePoints.Add(new StageDisplayPosition(position.Point3D, position));
                    }
                }
            }
            else if (area is DiscreteStageLocations)
            {
                foreach (Position position in area.ReferencePositions)
                {
                    displayReferencePoints.Add(new StageDisplayPosition(position.Point3D, position));
                }
            }
            else if (area is PointAnalysisLineAreaStartEnd && areaFields.Fields != null && area.ReferencePositions.Count >= 2)
            {
                Position startPosition = area.ReferencePositions[0];
                Position endPosition = area.ReferencePositions[1];
                bool layoutEndPoint = false;

                foreach (Field field in areaFields.Fields)
                {
                    Position correspondingStagePosition = null;

                    bool firstLinePointMatch = startPosition.Point3D == field.StagePosition.Point3D;
                    // Overwritten for every field, so after the loop it reflects only the last
                    // field. Empty fields also leave it false.
                    layoutEndPoint = endPosition.Point3D == field.StagePosition.Point3D;
                    if (firstLinePointMatch || layoutEndPoint)
                    {
                        correspondingStagePosition = field.StagePosition;
                    }

                    StageDisplayPosition stageDisplayPosition = new StageDisplayPosition(
                        field.StagePosition.Point3D, correspondingStagePosition);
                    displayReferencePoints.Add(stageDisplayPosition);
                }

                if (!layoutEndPoint)
                {
                    // Adds the end position as an extra point, marked as not matching a field, so
                    // the end is always shown.
                    displayReferencePoints.Add(new StageDisplayPosition(endPosition.Point3D, endPosition, false));
                }
            }
            else if (circleArea != null)
            {
                // The centre goes first because GetAreaShapes takes the first position as the
                // ellipse centre. It has no stage position, so it gets no marker.
                displayReferencePoints.Add(new StageDisplayPosition(circleArea.Centre, null));
                foreach (Position stagePosition in circleArea.ReferencePositions)
                {
                    displayReferencePoints.Add(new StageDisplayPosition(stagePosition.Point3D, stagePosition));
                }

                // The two bounding corners are built in sample space as centre plus or minus the
                // radius, then converted back to stage space. This makes the extents include the
                // whole circle, not only its reference points.
                Vector3D circleAreaCentre = ConvertCoordinatesStageToSample(
                    areaFields.Area, areaFields.Fields, circleArea.Centre.X, circleArea.Centre.Y, circleArea.Centre.Z);

                Vector3D minVec = new Vector3D(
                    circleAreaCentre.X - circleArea.Radius, circleAreaCentre.Y - circleArea.Radius, circleAreaCentre.Z);
                Vector3D maxVec = new Vector3D(
                    circleAreaCentre.X + circleArea.Radius, circleAreaCentre.Y + circleArea.Radius, circleAreaCentre.Z);

                minVec = ConvertCoordinatesSampleToStage(areaFields.Area, areaFields.Fields, minVec);
                maxVec = ConvertCoordinatesSampleToStage(areaFields.Area, areaFields.Fields, maxVec);

                displayReferencePoints.Add(new StageDisplayPosition((Point3D)minVec, null));
                displayReferencePoints.Add(new StageDisplayPosition((Point3D)maxVec, null));
            }

            return displayReferencePoints;
        }

        /// <summary>
        /// Returns the points for the given area in layout space.
        /// </summary>
        private static IEnumerable<StageDisplayPosition> GetDisplaySamplePoints(
            Collection<StageDisplayPosition> referencePoints, 
            AreaFields areaFields, 
            ViewPosition viewFrom, 
            bool showWithStageRotation, 
            ref double minX, 
            ref double maxX, 
            ref double minY, 
            ref double maxY)
        {
            var layoutReferencePoints = new Collection<StageDisplayPosition>();
            foreach (StageDisplayPosition stageDisplayPosition in referencePoints)
            {
                // Each point goes stage to sample to layout. The stage position and field-match
                // flag are carried over unchanged into the new entry.
                Vector3D displayPosition = ConvertCoordinatesStageToSample(areaFields.Area, areaFields.Fields, 
                                                              stageDisplayPosition.DisplayPosition.X, 
                                                              stageDisplayPosition.DisplayPosition.Y, 
                                                              stageDisplayPosition.DisplayPosition.Z);
                displayPosition = ConvertSampleToLayout(areaFields.Area, areaFields.Fields, displayPosition, viewFrom, showWithStageRotation);

                StageDisplayPosition layoutStageDisplayPosition = new StageDisplayPosition((Point3D)displayPosition, stageDisplayPosition.CorrespondingStagePosition, stageDisplayPosition.PointMatchesFieldStagePosition);
                layoutReferencePoints.Add(layoutStageDisplayPosition);

                minX = Math.Min(minX, displayPosition.X);
                maxX = Math.Max(maxX, displayPosition.X);
                minY = Math.Min(minY, displayPosition.Y);
                maxY = Math.Max(maxY, displayPosition.Y);
            }

            return layoutReferencePoints;
        }

        /// <summary>
        /// Convert a point from sample space coordinates to the layout space.
        /// </summary>
        internal static Vector3D ConvertSampleToLayout(AreaBase area, Fields fields, Vector3D point, ViewPosition viewFrom, bool showWithStageRotation)
        {
            // Reads ReferencePositions[0], so the area needs at least one reference. The rotation
            // branch undoes the tilt correction, moves to stage space, applies the stage rotation,
            // and in StageNormal returns to beam space with only the sign of the tilt reapplied.
            // Without rotation, StageNormal maps sample to stage and SampleNormal leaves the point
            // unchanged.
            Vector3D layoutPoint = point;
            if (area.ReferencePositions[0].Rotate != 0 && showWithStageRotation)
            {
                if (fields != null)
                {
                    if (viewFrom == ViewPosition.StageNormal)
                    {
                        // Only the sign of each tilt component is divided out here, and the same
                        // sign is multiplied back in after rotation, so StageNormal keeps the axis
                        // orientation but not the scaling.
                        layoutPoint.X = layoutPoint.X / Math.Sign(fields.TiltCorrection.X);
                        layoutPoint.Y = layoutPoint.Y / Math.Sign(fields.TiltCorrection.Y);
                    }
                    else
                    {
                        layoutPoint.X = layoutPoint.X / fields.TiltCorrection.X;
                        layoutPoint.Y = layoutPoint.Y / fields.TiltCorrection.Y;
                    }
                }

                StageManipulator manipulator = new StageManipulator(area.Stage);
                layoutPoint = manipulator.BeamToStage3D(layoutPoint, area.Normal);
                layoutPoint = RotateStage(layoutPoint, area, false);
                if (viewFrom == ViewPosition.StageNormal)
                {
                    layoutPoint = manipulator.StageToBeam3D(layoutPoint, area.Normal);
                    if (fields != null)
                    {
                        layoutPoint.X = layoutPoint.X * Math.Sign(fields.TiltCorrection.X);
                        layoutPoint.Y = layoutPoint.Y * Math.Sign(fields.TiltCorrection.Y);
                    }
                }
            }
            else if (viewFrom == ViewPosition.StageNormal)
            {
                layoutPoint = ConvertCoordinatesSampleToStage(area, fields, layoutPoint);
            }

            // Mirrors for stage orientations. Y is flipped when Dirn X and Y are opposite unit
            // values, and both axes are flipped when Dirn.X and Beam.X have opposite signs.
            if (viewFrom == ViewPosition.StageNormal)
            {
                // flip by Y for non-left/right aligned angle
                if ((area.Stage.Dirn.X == 1 && area.Stage.Dirn.Y == -1) ||
                    (area.Stage.Dirn.X == -1 && area.Stage.Dirn.Y == 1))
                {
                    layoutPoint.Y = -layoutPoint.Y;
                }

                // flip by X and Y for inverted layout
                if ((area.Stage.Dirn.X > 0 && area.Stage.Beam.X < 0) ||
                    (area.Stage.Dirn.X < 0 && area.Stage.Beam.X > 0))
                {
                    layoutPoint.X = -layoutPoint.X;
                    layoutPoint.Y = -layoutPoint.Y;
                }
            }

            return layoutPoint;
        }

        /// <summary>
        /// Converts a point in layout space to sample space.  This reverses ConvertSampleToLayout.
        /// </summary>
        internal static Vector3D ConvertLayoutToSample(AreaBase area, Fields fields, Vector3D point, ViewPosition viewFrom, bool showWithStageRotation)
        {
            Vector3D samplePoint = point;

            // Applies the same flips as ConvertSampleToLayout before undoing the rotation. Each
            // flip is its own inverse, and the two flips are independent of each other.
            if (viewFrom == ViewPosition.StageNormal)
            {
                // undo flip by X and Y for inverted layout
                if ((area.Stage.Dirn.X > 0 && area.Stage.Beam.X < 0) ||
                    (area.Stage.Dirn.X < 0 && area.Stage.Beam.X > 0))
                {
                    samplePoint.X = -samplePoint.X;
                    samplePoint.Y = -samplePoint.Y;
                }

                // undo flip by Y for non-left/right aligned angle
                if ((area.Stage.Dirn.X == 1 && area.Stage.Dirn.Y == -1) ||
                    (area.Stage.Dirn.X == -1 && area.Stage.Dirn.Y == 1))
                {
                    samplePoint.Y = -samplePoint.Y;
                }
            }

            if (area.ReferencePositions[0].Rotate != 0 && showWithStageRotation)
            {
                StageManipulator manipulator = new StageManipulator(area.Stage);
                // The remaining steps undo the forward steps in roughly reverse order: leave beam
                // space, remove the tilt sign, unrotate, return to beam space, and reapply either
                // the tilt sign or the full tilt correction.
                if (viewFrom == ViewPosition.StageNormal)
                {
                    samplePoint = manipulator.BeamToStage3D(samplePoint, area.Normal);
                    if (fields != null)
                    {
                        samplePoint.X = samplePoint.X / Math.Sign(fields.TiltCorrection.X);
                        samplePoint.Y = samplePoint.Y / Math.Sign(fields.TiltCorrection.Y);
                    }
                }
                samplePoint = RotateStage(samplePoint, area, true);
                samplePoint = manipulator.StageToBeam3D(samplePoint, area.Normal);

                if (fields != null)
                {
                    if (viewFrom == ViewPosition.StageNormal)
                    {
                        samplePoint.X = samplePoint.X * Math.Sign(fields.TiltCorrection.X);
                        samplePoint.Y = samplePoint.Y * Math.Sign(fields.TiltCorrection.Y);
                    }
                    else
                    {
                        samplePoint.X = samplePoint.X * fields.TiltCorrection.X;
                        samplePoint.Y = samplePoint.Y * fields.TiltCorrection.Y;
                    }
                }
            }
            else if (viewFrom == ViewPosition.StageNormal)
            {
                samplePoint = ConvertCoordinatesStageToSample(area, fields, samplePoint.X, samplePoint.Y, samplePoint.Z);
            }

            return samplePoint;
        }

        private static List<LayoutField> DoLayoutFields(AreaFields areaFields, bool survey, ref double minX, ref double maxX, ref double minY, ref double maxY, ViewPosition viewFrom, bool showWithStageRotation)
        {
            List<LayoutField> layoutFields = new List<LayoutField>();

            // Uses SurveyFields or Fields, and that same collection's tilt correction is used for
            // conversion. A null collection returns an empty list and leaves the extents
            // unchanged.
            Fields fields = survey ? areaFields.SurveyFields : areaFields.Fields;
            if (fields != null)
            {
                double w = fields.FieldWidth;
                double h = fields.FieldHeight;
                double halfW = w / 2.0f;
                double halfH = h / 2.0f;

                // determine field locations
                foreach (Field f in fields)
                {
                    // convert to sample space, bottom left is the reference
                    Vector3D linedUp = ConvertCoordinatesStageToSample(areaFields.Area, fields, f.StagePosition.X, f.StagePosition.Y, f.StagePosition.Z);

                    // Corners are built around the field centre in sample space, so rectangles
                    // stay aligned to sample axes before any layout rotation. Example: centre
                    // (1000,500) with width 200 and height 100 gives (900,450), (1100,450),
                    // (1100,550), (900,550).
                    Point3D p0 = new Point3D(linedUp.X - halfW, linedUp.Y - halfH, linedUp.Z);
                    Point3D p1 = new Point3D(linedUp.X + halfW, linedUp.Y - halfH, linedUp.Z);
                    Point3D p2 = new Point3D(linedUp.X + halfW, linedUp.Y + halfH, linedUp.Z);
                    Point3D p3 = new Point3D(linedUp.X - halfW, linedUp.Y + halfH, linedUp.Z);

                    List<Point3D> points = new List<Point3D>();
                    points.Add(p0);
                    points.Add(p1);
                    points.Add(p2);
                    points.Add(p3);

                    List<Point3D> layoutPoints = new List<Point3D>();

                    foreach (Point3D p in points)
                    {
                        Vector3D v = (Vector3D)p;
                        v = ConvertSampleToLayout(areaFields.Area, fields, v, viewFrom, showWithStageRotation);
                        layoutPoints.Add((Point3D)v);

                        minX = Math.Min(minX, v.X);
                        maxX = Math.Max(maxX, v.X);
                        minY = Math.Min(minY, v.Y);
                        maxY = Math.Max(maxY, v.Y);
                    }

                    LayoutField layoutField = new LayoutField();
                    layoutField.SourceArea = areaFields.Area;
                    layoutField.SourceFields = fields;
                    layoutField.Field = f;
                    layoutField.PointsOrdered = layoutPoints;

                    layoutFields.Add(layoutField);
                }
            }

            return layoutFields;
        }

        private void DrawFields(IEnumerable<LayoutField> fields, bool survey, IRedrawManagerStageToScreen conversion)
        {
            // Rectangles are grouped by field state so each state becomes one Path with one stroke
            // and fill. Survey drawing only creates groups for Acquiring, PausedDuringAcquisition,
            // CancelledBeforeAcquisition and Error, so survey fields in other states are skipped.
            Dictionary<FieldState, GeometryGroup> geometryGroups = new Dictionary<FieldState, GeometryGroup>();
            geometryGroups.Add(FieldState.Acquiring, new GeometryGroup());
            geometryGroups.Add(FieldState.PausedDuringAcquisition, new GeometryGroup());
            geometryGroups.Add(FieldState.CancelledBeforeAcquisition, new GeometryGroup());
            geometryGroups.Add(FieldState.Error, new GeometryGroup());

            if (!survey)
            {
                geometryGroups.Add(FieldState.NotYetAcquired, new GeometryGroup());
                geometryGroups.Add(FieldState.Complete, new GeometryGroup());
                geometryGroups.Add(FieldState.CancelledDuringAcquisition, new GeometryGroup());
            }

            foreach (LayoutField field in fields)
            {
                if (!geometryGroups.ContainsKey(field.Field.FieldState))
                {
                    continue;
                }

                // Each closed figure starts at the first corner and adds line segments to the
                // rest. The IsClosed flag supplies the closing edge back to the start.
                PathFigure figure = new PathFigure();
                figure.IsClosed = true;
                bool first = true;
                // loop 4 corners
                foreach (Point3D p in field.PointsOrdered)
                {
                    Point current = LayoutSpaceToScreenSpace(field.SourceArea, field.SourceFields, new Point(p.X, p.Y), conversion);
                    if (first)
                    {
                        first = false;
                        figure.StartPoint = current;
                    }
                    else
                    {
                        figure.Segments.Add(new LineSegment(current, true));
                    }
                }

                PathGeometry myPathGeometry = new PathGeometry();
                myPathGeometry.Figures.Add(figure);
                geometryGroups[field.Field.FieldState].Children.Add(myPathGeometry);
            }

            // draw order and colors
            FieldState[] order = new FieldState[] { FieldState.Acquiring, FieldState.NotYetAcquired, FieldState.Complete, FieldState.PausedDuringAcquisition, FieldState.CancelledBeforeAcquisition, FieldState.Error, FieldState.CancelledDuringAcquisition };

            foreach (FieldState state in order)
            {
                GeometryGroup geometry;
                if (geometryGroups.TryGetValue(state, out geometry))
                {
                    if (geometry.Children.Count > 0)
                    {
                        // Frozen once it is complete. The Path spans the whole canvas from its
                        // origin, and the geometry already holds screen coordinates.
                        geometry.FillRule = FillRule.Nonzero;
                        geometry.Freeze();

                        Path myPath = new Path();
                        myPath.Data = geometry;

                        myPath.Stroke = GetOutlineForFieldState(state);
                        myPath.StrokeThickness = 1;

                        myPath.Fill = GetFillForFieldState(state, survey);

                        if (survey)
                        {
                            myPath.Opacity = 0.5;
                        }

                        myPath.SetValue(Canvas.LeftProperty, 0.0);
                        myPath.SetValue(Canvas.TopProperty, 0.0);
                        myPath.SetValue(WidthProperty, AreaPreviewCanvas.ActualWidth);
                        myPath.SetValue(HeightProperty, AreaPreviewCanvas.ActualHeight);
                        AreaPreviewCanvas.Children.Add(myPath);

                    }
                }
            }
        }

        /// <summary>
        /// Chooses the outline by state only when ShowTrafficLights is on. Paused and both
        /// cancelled states share the cancelled brush, and unlisted states fall back to the pending
        /// brush. FindResource throws when a key cannot be resolved.
        /// </summary>
        private Brush GetOutlineForFieldState(FieldState fieldState)
        {
            Brush brush;

            if (!ShowTrafficLights)
            {
                brush = (Brush)FindResource("FieldOutlineLayoutBrush");
            }
            else
            {
                switch (fieldState)
                {
                    case FieldState.Complete:
                        brush = (Brush)FindResource("FieldOutlineCompleteBrush");
                        break;
                    case FieldState.Error:
                        brush = (Brush)FindResource("FieldOutlineErrorBrush");
                        break;
                    case FieldState.Acquiring:
                        brush = (Brush)FindResource("FieldOutlineAcquiringBrush");
                        break;
                    case FieldState.NotYetAcquired:
                        brush = (Brush)FindResource("FieldOutlinePendingBrush");
                        break;
                    case FieldState.PausedDuringAcquisition:
                    case FieldState.CancelledBeforeAcquisition:
                        brush = (Brush)FindResource("FieldOutlineCancelledBrush");
                        break;
                    case FieldState.CancelledDuringAcquisition:
                        brush = (Brush)FindResource("FieldOutlineCancelledBrush");
                        break;
                    default:
                        brush = (Brush)FindResource("FieldOutlinePendingBrush");
                        break;
                }
            }

            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Like the outline choice, but Error, Acquiring and the paused or cancelled states switch
        /// to the survey-specific fills when drawing survey fields.
        /// </summary>
        private Brush GetFillForFieldState(FieldState fieldState, bool survey)
        {
            Brush brush;

            if (!ShowTrafficLights)
            {
                brush = (Brush)FindResource("FieldFillLayoutBrush");
            }
            else
            {
                switch (fieldState)
                {
                    case FieldState.Complete:
                        brush = (Brush)FindResource("FieldFillCompleteBrush");
                        break;
                    case FieldState.Error:
                        brush = survey ?
                            (Brush)FindResource("SurveyScanFillErrorBrush")
                            : (Brush)FindResource("FieldFillErrorBrush");
                        break;
                    case FieldState.Acquiring:
                        brush = survey ? (Brush)FindResource("SurveyScanFillAcquiringBrush") : (Brush)FindResource("FieldFillAcquiringBrush");
                        break;
                    case FieldState.NotYetAcquired:
                        brush = (Brush)FindResource("FieldFillPendingBrush");
                        break;
                    case FieldState.PausedDuringAcquisition:
                    case FieldState.CancelledBeforeAcquisition:
                    case FieldState.CancelledDuringAcquisition:
                        brush = survey ?
                            (Brush)FindResource("SurveyScanFillCancelledBrush")
                            : (Brush)FindResource("FieldFillCancelledBrush");
                        break;
                    default:
                        brush = (Brush)FindResource("FieldFillPendingBrush");
                        break;
                }
            }

            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Stage to beam using the area's stage and normal, then each axis is multiplied by the
        /// fields' tilt correction. Without fields, no correction is applied.
        /// </summary>
        internal static Vector3D ConvertCoordinatesStageToSample(AreaBase area, Fields fields, double x, double y, double z)
        {
            Vector3D result = new StageManipulator(area.Stage).StageToBeam3D(new Vector3D(x, y, z), area.Normal);

            if (fields != null)
            {
                // apply some sample compensation
                result.X = result.X * fields.TiltCorrection.X;
                result.Y = result.Y * fields.TiltCorrection.Y;
            }

            return result;
        }

        /// <summary>
        /// Undoes ConvertCoordinatesStageToSample in reverse order: divide by the tilt correction
        /// first, then convert from beam to stage.
        /// </summary>
        internal static Vector3D ConvertCoordinatesSampleToStage(AreaBase area, Fields fields, Vector3D position)
        {
            Vector3D result = position;
            if (fields != null)
            {
                result.X = result.X / fields.TiltCorrection.X;
                result.Y = result.Y / fields.TiltCorrection.Y;
            }
            result = new StageManipulator(area.Stage).BeamToStage3D(result, area.Normal);
            return result;
        }

        private static Vector3D RotateStage(Vector3D point, AreaBase area, bool unrotate)
        {
            Vector3D result = point;
            // Rotates about the stage rotation axis position, with Z forced to 0, around the Z
            // axis by the first reference's Rotate in degrees, signed by RotateAxisZDir. Example:
            // axis (100,0), point (110,0), 90 degrees with direction 1: translated to (10,0),
            // turned to (0,10), moved back to (100,10).
            if (area.ReferencePositions[0].Rotate != 0)
            {
                Point3D rotateAxisPos = new Point3D(area.Stage.RotateAxisPos.X, area.Stage.RotateAxisPos.Y, 0.0);
                // translate
                Vector3D translated = new Vector3D(result.X - rotateAxisPos.X, result.Y - rotateAxisPos.Y, result.Z - rotateAxisPos.Z);
                // rotate
                int zDir = area.Stage.RotateAxisZDir;
                if (unrotate)
                {
                    // Negating the direction turns the rotation into its inverse, which
                    // ConvertLayoutToSample uses.
                    zDir *= -1;
                }
                Matrix3D matrix = Matrix3D.Identity;
                matrix.Rotate(new Quaternion(new Vector3D(0, 0, 1), zDir * area.ReferencePositions[0].Rotate));
                Vector3D afterMatrix = matrix.Transform(translated);
                // translate
                result = new Vector3D(afterMatrix.X + rotateAxisPos.X, afterMatrix.Y + rotateAxisPos.Y, afterMatrix.Z + rotateAxisPos.Z);
            }

            return result;
        }

        /// <summary>
        /// Only meaningful with the local mapping, so its callers exit first when a RedrawManager
        /// is set.
        /// </summary>
        private Point ScreenSpaceToLayoutSpace(Point screenPoint)
        {
            return ScreenSpaceToLayoutSpaceCore(
                screenPoint, new Point(minX, minY), new Point(maxX, maxY), ViewFrom, 
                zoomFactor, screenPerStage, new Point(screenOffsetX, screenOffsetY),
                new Point(viewOffsetX, viewOffsetY));
        }

        internal static Point ScreenSpaceToLayoutSpaceCore(
            Point screenPoint, 
            Point minXY, 
            Point maxXY,
            ViewPosition viewFrom,
            double zoomFactor,
            double screenPerStage,
            Point screenOffset,
            Point viewOffset)
        {
            // Exact inverse of LayoutSpaceToScreenSpaceCore. The maximum layout X and Y map to the
            // top-left corner, so screen coordinates grow as layout values shrink.
            Point result = new Point(
                maxXY.X - ((screenPoint.X - viewOffset.X - screenOffset.X) / (zoomFactor * screenPerStage)),
                maxXY.Y - ((screenPoint.Y - viewOffset.Y - screenOffset.Y) / (zoomFactor * screenPerStage)));

            if (viewFrom == ViewPosition.StageNormal)
            {
                // minXY.Y - -maxXY.Y is minY + maxY, so this mirrors Y within the extents, undoing
                // the StageNormal flip applied on the way to the screen.
                result.Y = -(result.Y - (minXY.Y - -maxXY.Y));
            }
            return result;
        }

        private Point LayoutSpaceToScreenSpace(AreaBase area, Fields fields, Point layoutPoint)
        {
            // Called only with null area and fields from the zoom and resize code, which first
            // return when a RedrawManager is set. The null checks in the other overload are
            // therefore not reached from there.
            IRedrawManagerStageToScreen conversion = RedrawManager?.StageToScreenConversion;

            return LayoutSpaceToScreenSpace(area, fields, layoutPoint, conversion);
        }

        private Point LayoutSpaceToScreenSpace(AreaBase area, Fields fields, Point layoutPoint, IRedrawManagerStageToScreen conversion)
        {
            // With a conversion, a layout point must go back to stage space through sample space,
            // which needs both an area and its fields.
            if (conversion != null)
            {
                if (area == null)
                {
                    throw new ArgumentNullException(nameof(area), "Must have an area if using the RedrawManager");
                }

                if (fields == null)
                {
                    throw new ArgumentNullException(nameof(fields), "Must have fields if using the RedrawManager");
                }

                Vector3D sampleSpacePoint = ConvertLayoutToSample(
                    area, fields, new Vector3D(layoutPoint.X, layoutPoint.Y, 0), ViewFrom, ShowWithStageRotation);
                Vector3D stageSpacePoint = ConvertCoordinatesSampleToStage(area, fields, sampleSpacePoint);

                return conversion.ConvertStageToScreen((Point3D)stageSpacePoint);
            }

            return LayoutSpaceToScreenSpaceCore(
                layoutPoint, new Point(minX, minY), new Point(maxX, maxY),
                ViewFrom, zoomFactor, screenPerStage, new Point(screenOffsetX, screenOffsetY),
                new Point(viewOffsetX, viewOffsetY));
        }

        internal static Point LayoutSpaceToScreenSpaceCore(
            Point layoutPoint, 
            Point minXY, 
            Point maxXY,
            ViewPosition viewFrom,
            double zoomFactor,
            double screenPerStage,
            Point screenOffset,
            Point viewOffset)
        {
            // Mirrors Y within the extents for StageNormal: with extents 0 to 1000, Y = 200
            // becomes 800.
            if (viewFrom == ViewPosition.StageNormal)
            {
                layoutPoint.Y = -layoutPoint.Y + (minXY.Y - -maxXY.Y);
            }

            // Example: extents up to (2000,1000), screenPerStage 0.2, zoom 1 and no offsets.
            // Layout (2000,1000) maps to (0,0), and layout (0,0) maps to (400,200), before any
            // padding is added.
            return new Point(
                ((maxXY.X - layoutPoint.X) * (zoomFactor * screenPerStage)) + screenOffset.X + viewOffset.X,
                ((maxXY.Y - layoutPoint.Y) * (zoomFactor * screenPerStage)) + screenOffset.Y + viewOffset.Y);
        }

        private void FieldViewerUserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (RedrawManager != null)
            {
                return;
            }

            // When zoomed in, the layout point at the old centre is found with the old scale, the
            // redraw rescales for the new size, and the pan moves that point back to its previous
            // pixel coordinates. At a zoom of 1 or below, the view is reset to fit.
            if (zoomFactor > 1)
            {
                // realign to screen centre
                Point screenPoint = ScreenSpaceToLayoutSpace((new Point(e.PreviousSize.Width / 2, e.PreviousSize.Height / 2)));
                UpdateAreaLayoutPreview();
                Point myNewPosition = LayoutSpaceToScreenSpace(null, null, screenPoint);

                viewOffsetX -= (myNewPosition.X - e.PreviousSize.Width / 2);
                viewOffsetY -= (myNewPosition.Y - e.PreviousSize.Height / 2);
                UpdateAreaLayoutPreview();
            }
            else
            {
                viewOffsetX = 0;
                viewOffsetY = 0;
                zoomFactor = 1;
                UpdateAreaLayoutPreview();
            }
        }

        public bool ZoomIn(double factor, Point mousePos)
        {
            return DoZoom(factor, mousePos);
        }

        public bool ZoomOut(double factor, Point mousePos)
        {
            // A factor of 2 here gives a zoom multiplier of 0.5.
            return DoZoom(1 / factor, mousePos);
        }

        /// <summary>
        /// Keeps the layout point under the mouse fixed. Example: the point under (100,50) lands at
        /// (130,60) after scaling, so the offsets drop by 30 and 10 to pull it back. Returns false
        /// without changing anything when a RedrawManager is set.
        /// </summary>
        private bool DoZoom(double factor, Point mousePos)
        {
            if (RedrawManager != null)
            {
                return false;
            }

            // position of the mouse
            Point screenPoint = ScreenSpaceToLayoutSpace(mousePos);

            zoomFactor *= factor;

            // recompute where the mouse is to move the view
            Point myNewPosition = LayoutSpaceToScreenSpace(null, null, screenPoint);

            viewOffsetX -= (myNewPosition.X - mousePos.X);
            viewOffsetY -= (myNewPosition.Y - mousePos.Y);

            UpdateAreaLayoutPreview();

            return true;
        }

        /// <summary>
        /// Pixel offsets accumulate without limit. They affect only the local mapping, not a
        /// RedrawManager conversion.
        /// </summary>
        public void MoveView(double movePixelsX, double movePixelsY)
        {
            viewOffsetX += movePixelsX;
            viewOffsetY += movePixelsY;
            UpdateAreaLayoutPreview();
        }

        /// <summary>
        /// Capture is taken on the canvas, so edit tools keep receiving its mouse events while the
        /// pointer is outside it.
        /// </summary>
        public bool CaptureMouse()
        {
            return AreaPreviewCanvas.CaptureMouse();
        }

        public void ReleaseMouseCapture()
        {
            AreaPreviewCanvas.ReleaseMouseCapture();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Each input handler passes this viewer and the event to the current edit tool. Input
            // is ignored when no tool is set. Mouse moves also take the cursor from the tool.
            if (EditTool != null)
            {
                EditTool.OnMouseMove(this, e);
                Cursor = EditTool.GetCursor();
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnMouseDown(this, e);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnMouseUp(this, e);
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnMouseWheel(this, e);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnKeyDown(this, e);
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (EditTool != null)
            {
                EditTool.OnKeyUp(this, e);
            }
        }

        #endregion events
    }
}
