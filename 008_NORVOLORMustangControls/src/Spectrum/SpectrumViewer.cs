/*
 * Builds its own visual tree in code: a grid with a counts axis on either side of the plot area
 * and the energy axis below it, and the plot area stacking its layers in draw order.
 * Dependency-property callbacks and collection events pass the spectrum views on to SpectrumVisual
 * objects through ApplyView. Every change that can alter the comparison spectra ends in
 * UpdateNormalization, which sets each comparison visual's ScaleFactor and redraws the layers.
 * Layers that draw in data units register with the axes as listeners, so zooming and scrolling
 * redraw them. DataChanged is followed for the shown spectrum's data only, and its handling is
 * queued on the dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;
using NORVOLOR.Mustang.Data.Image.Annotations;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// Shows a spectrum, a WDS scan and comparison spectra against an energy axis and a counts
    /// axis (and a second counts axis for the WDS scan), with energy windows, peak labels, the
    /// user's annotations and further elements laid over the plot area; the interaction tool
    /// decides what the mouse does. With normalisation on, each comparison spectrum is scaled to
    /// the spectrum's value over the normalisation window.
    /// </summary>
    public class SpectrumViewer : ContentControl, ISpectrumViewer
    {
        /// <summary>The spectrum shown.</summary>
        public static readonly DependencyProperty SpectrumProperty = DependencyProperty.Register(
            "Spectrum", typeof(SpectrumView), typeof(SpectrumViewer),
            new PropertyMetadata(null, (d, e) => ((SpectrumViewer)d).OnSpectrumChanged((SpectrumView)e.OldValue, (SpectrumView)e.NewValue)));

        /// <summary>The WDS scan shown against the second counts axis.</summary>
        public static readonly DependencyProperty WdsScanProperty = DependencyProperty.Register(
            "WdsScan", typeof(SpectrumView), typeof(SpectrumViewer), new PropertyMetadata(null, OnWdsScanChanged));

        /// <summary>The spectrum whose annotations the user edits; the shown spectrum when unset.</summary>
        public static readonly DependencyProperty UserAnnotationsSpectrumProperty = DependencyProperty.Register(
            "UserAnnotationsSpectrum", typeof(SpectrumView), typeof(SpectrumViewer), new PropertyMetadata(null, OnViewerPropertyChanged));

        /// <summary>Whether the user's annotations are shown (and can be edited).</summary>
        public static readonly DependencyProperty ShowUserAnnotationsProperty = DependencyProperty.Register(
            "ShowUserAnnotations", typeof(bool), typeof(SpectrumViewer), new PropertyMetadata(true, OnViewerPropertyChanged));

        /// <summary>What the mouse does.</summary>
        public static readonly DependencyProperty InteractionToolProperty = DependencyProperty.Register(
            "InteractionTool", typeof(InteractionTool), typeof(SpectrumViewer), new PropertyMetadata(null, OnInteractionToolChanged));

        /// <summary>Whether comparison spectra are scaled to the spectrum at the normalisation energy.</summary>
        public static readonly DependencyProperty IsNormalizationEnabledProperty = DependencyProperty.Register(
            "IsNormalizationEnabled", typeof(bool), typeof(SpectrumViewer), new PropertyMetadata(false, OnNormalizationChanged));

        /// <summary>The centre of the normalisation window, in keV.</summary>
        public static readonly DependencyProperty NormalizationEnergyProperty = DependencyProperty.Register(
            "NormalizationEnergy", typeof(double), typeof(SpectrumViewer), new PropertyMetadata(0.0, OnNormalizationChanged));

        /// <summary>The width of the normalisation window, in keV (0 for the single channel at the energy).</summary>
        public static readonly DependencyProperty NormalizationWindowWidthProperty = DependencyProperty.Register(
            "NormalizationWindowWidth", typeof(double), typeof(SpectrumViewer), new PropertyMetadata(0.2, OnNormalizationChanged));

        /// <summary>Whether peak labels are drawn with an outline; inherited by the labels.</summary>
        public static readonly DependencyProperty IsPeakLabelOutlineEnabledProperty = DependencyProperty.RegisterAttached(
            "IsPeakLabelOutlineEnabled", typeof(bool), typeof(SpectrumViewer),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The viewer's only visual child; VisualChildrenCount and GetVisualChild expose it, and
        /// Control's default measure and arrange size it.
        /// </summary>
        private readonly Grid root = new Grid();
        /// <summary>
        /// The transparent background makes empty parts of the plot area hit-testable, so mouse
        /// events reach the interaction tools; clipping keeps lines drawn beyond the axis ranges
        /// out of view.
        /// </summary>
        private readonly Grid graphRegion = new Grid { Background = Brushes.Transparent, ClipToBounds = true };
        /// <summary>
        /// Holds one visual per comparison spectrum; it is rebuilt whenever ComparisonSpectra
        /// changes.
        /// </summary>
        private readonly Grid comparisonLayer = new Grid();
        /// <summary>
        /// Holds the elements of Annotations, in the order they appear in that collection.
        /// </summary>
        private readonly Grid annotationsLayer = new Grid();
        private readonly Axis xAxis = new Axis(AxisOrientation.X, 0, 20);
        /// <summary>
        /// In Axis.OnRender, any alignment other than Left draws ticks and labels leftwards from
        /// the axis's right edge. That suits this axis in the left column, next to the plot area,
        /// while altYAxis, aligned Left, draws rightwards from its left edge in the right column.
        /// </summary>
        private readonly Axis yAxis = new Axis(AxisOrientation.Y, 0, 100) { HorizontalAlignment = HorizontalAlignment.Right };
        private readonly Axis altYAxis = new Axis(AxisOrientation.Y, 0, 100) { HorizontalAlignment = HorizontalAlignment.Left };
        /// <summary>
        /// Kept in step with ComparisonSpectra by index; OnSpectrumViewPropertyChanged finds a
        /// view's visual through that index.
        /// </summary>
        private readonly ObservableCollection<SpectrumVisual> comparisonSpectraVisuals = new ObservableCollection<SpectrumVisual>();
        /// <summary>
        /// The data whose DataChanged is subscribed at present, kept so that the handler can be
        /// removed from the same object later.
        /// </summary>
        private Data.Ed.ICommonSpectrumViewData watchedSpectrumData;

        /// <summary>Lays out the axes and the plot area and its layers.</summary>
        public SpectrumViewer()
        {
            // Without a template the control shows root instead; Content is routed to the
            // presenter at the top of the plot area (see OnContentChanged).
            Template = null;
            // Columns are 50 px for each counts axis with the plot area taking the rest; rows are
            // the plot area and 25 px for the energy axis.
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            root.ColumnDefinitions.Add(new ColumnDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            // Each axis shares its row or column with the plot area only, so its ActualWidth or
            // ActualHeight equals the plot area's, which GetPlotAreaCoordinate uses as the full
            // length.
            Place(yAxis, 0, 0);
            Place(graphRegion, 1, 0);
            Place(altYAxis, 2, 0);
            Place(xAxis, 1, 1);

            // The spectrum is filled light grey and outlined in black against yAxis; the WDS scan
            // is only stroked, in blue, against altYAxis.
            SpectrumVisual = CreateVisual(yAxis, Brushes.LightGray, Brushes.Black);
            WdsScanVisual = CreateVisual(altYAxis, null, Brushes.Blue);
            // Child order is draw order, back to front: energy windows, comparison spectra,
            // spectrum, WDS scan, normalisation band, peak labels, user annotations, the
            // Annotations elements, then the Content presenter. OnContentChanged relies on the
            // presenter staying last, and BindNormalizationVisual relies on there being exactly
            // one NormalizationVisual.
            graphRegion.Children.Add(new EnergyWindowsLayer(this));
            graphRegion.Children.Add(comparisonLayer);
            graphRegion.Children.Add(SpectrumVisual);
            graphRegion.Children.Add(WdsScanVisual);
            // Translucent green: an alpha of 40 out of 255.
            graphRegion.Children.Add(new NormalizationVisual { SpectrumViewer = this, Fill = new SolidColorBrush(Color.FromArgb(40, 0, 128, 0)) });
            graphRegion.Children.Add(new SpectrumLabelDisplay { SpectrumViewer = this });
            graphRegion.Children.Add(new UserAnnotationsLayer(this));
            graphRegion.Children.Add(annotationsLayer);
            graphRegion.Children.Add(new ContentPresenter { Content = null });
            // Must come after the NormalizationVisual is added, since it looks that visual up
            // among the children.
            BindNormalizationVisual();
            InfoPopup = new Popup { PlacementTarget = graphRegion };
            AddVisualChild(root);

            // Each of these collections is re-read in full when it changes, whatever the kind of
            // change.
            ComparisonSpectra.CollectionChanged += OnComparisonSpectraChanged;
            EnergyWindows.CollectionChanged += (s, e) => InvalidateLayers();
            Annotations.CollectionChanged += OnAnnotationsChanged;
            // Any property change on an axis, not only IsLocked, is reported as a change of the
            // lock property; altYAxis has no such hook.
            xAxis.PropertyChanged += (s, e) => OnPropertyChanged(nameof(IsXAxisLocked));
            yAxis.PropertyChanged += (s, e) => OnPropertyChanged(nameof(IsYAxisLocked));
        }

        /// <inheritdoc cref="INotifyPropertyChanged.PropertyChanged" />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public SpectrumView Spectrum
        {
            get => (SpectrumView)GetValue(SpectrumProperty);
            set => SetValue(SpectrumProperty, value);
        }

        /// <inheritdoc />
        public SpectrumView WdsScan
        {
            get => (SpectrumView)GetValue(WdsScanProperty);
            set => SetValue(WdsScanProperty, value);
        }

        /// <inheritdoc />
        public SpectrumView UserAnnotationsSpectrum
        {
            // An unset (null) value falls back to Spectrum, so edits go to the shown spectrum by
            // default.
            get => (SpectrumView)GetValue(UserAnnotationsSpectrumProperty) ?? Spectrum;
            set => SetValue(UserAnnotationsSpectrumProperty, value);
        }

        /// <inheritdoc />
        public bool ShowUserAnnotations
        {
            get => (bool)GetValue(ShowUserAnnotationsProperty);
            set => SetValue(ShowUserAnnotationsProperty, value);
        }

        /// <inheritdoc />
        public bool CanModifyUserAnnotations => UserAnnotationsSpectrum?.CanModifyUserAnnotations ?? false;

        /// <summary>Gets or sets what the mouse does.</summary>
        public InteractionTool InteractionTool
        {
            get => (InteractionTool)GetValue(InteractionToolProperty);
            set => SetValue(InteractionToolProperty, value);
        }

        /// <inheritdoc />
        public bool IsNormalizationEnabled
        {
            get => (bool)GetValue(IsNormalizationEnabledProperty);
            set => SetValue(IsNormalizationEnabledProperty, value);
        }

        /// <inheritdoc />
        public double NormalizationEnergy
        {
            get => (double)GetValue(NormalizationEnergyProperty);
            set => SetValue(NormalizationEnergyProperty, value);
        }

        /// <inheritdoc />
        public double NormalizationWindowWidth
        {
            get => (double)GetValue(NormalizationWindowWidthProperty);
            set => SetValue(NormalizationWindowWidthProperty, value);
        }

        /// <summary>Gets or sets whether the energy axis is locked against zoom and pan.</summary>
        public bool IsXAxisLocked
        {
            // The axis keeps the lock state itself; the change notice arrives through the
            // constructor's PropertyChanged hook on the axis.
            get => xAxis.IsLocked;
            set => xAxis.IsLocked = value;
        }

        /// <summary>Gets or sets whether the counts axis is locked against zoom and pan.</summary>
        public bool IsYAxisLocked
        {
            get => yAxis.IsLocked;
            set => yAxis.IsLocked = value;
        }

        /// <summary>Gets the spectra compared with the spectrum.</summary>
        public ObservableCollection<SpectrumView> ComparisonSpectra { get; } = new ObservableCollection<SpectrumView>();

        /// <summary>Gets the energy windows shaded on the plot.</summary>
        public ObservableCollection<EnergyWindow> EnergyWindows { get; } = new ObservableCollection<EnergyWindow>();

        /// <summary>Gets further elements laid over the plot area; those that need the viewer are given it.</summary>
        public ObservableCollection<FrameworkElement> Annotations { get; } = new ObservableCollection<FrameworkElement>();

        /// <inheritdoc />
        public SpectrumVisual SpectrumVisual { get; }

        /// <inheritdoc />
        public SpectrumVisual WdsScanVisual { get; }

        /// <inheritdoc />
        public IEnumerable<SpectrumVisual> ComparisonSpectraVisuals => comparisonSpectraVisuals;

        /// <inheritdoc />
        public IInputElement GraphRegion => graphRegion;

        /// <inheritdoc />
        public IAxis XAxis => xAxis;

        /// <inheritdoc />
        public IAxis YAxis => yAxis;

        /// <inheritdoc />
        public IAxis AltYAxis => altYAxis;

        /// <inheritdoc />
        public Popup InfoPopup { get; }

        /// <inheritdoc />
        protected override int VisualChildrenCount => 1;

        /// <summary>Whether an element's peak labels have an outline.</summary>
        public static bool GetIsPeakLabelOutlineEnabled(DependencyObject element) => (bool)element.GetValue(IsPeakLabelOutlineEnabledProperty);

        /// <summary>Sets whether an element's peak labels have an outline.</summary>
        public static void SetIsPeakLabelOutlineEnabled(DependencyObject element, bool value) => element.SetValue(IsPeakLabelOutlineEnabledProperty, value);

        /// <inheritdoc />
        public void ResetScales()
        {
            // Each axis returns to its reset range and turns autoscaling back on, so a counts axis
            // with registered spectra rescales to them at once.
            xAxis.Reset();
            yAxis.Reset();
            altYAxis.Reset();
        }

        /// <inheritdoc />
        public bool CanSelectAnnotation(Point position) => FindAnnotation(position) != null;

        /// <inheritdoc />
        public bool SelectAnnotation(Point position)
        {
            // FindAnnotation returns the topmost hit. Every other annotation is deselected, so a
            // click on empty space clears the selection and at most one annotation stays selected.
            var found = FindAnnotation(position);
            foreach (var annotation in UserAnnotations())
            {
                annotation.Selected = annotation == found;
            }
            return found != null;
        }

        /// <summary>Draws the WDS scan split at an energy range, the range in the scan's colour; a new region replaces the last.</summary>
        public void AddWdsScanRegion(double minimumEnergy, double maximumEnergy, bool isNewRegion)
        {
            // The region takes the scan's stroke colour when that is a solid brush, and blue
            // otherwise.
            var color = (WdsScanVisual.Stroke?.Brush as SolidColorBrush)?.Color ?? Colors.Blue;
            if (isNewRegion)
            {
                WdsScanVisual.SplitRegion = null;
            }
            WdsScanVisual.SplitGeometryDrawType = SplitGeometryDrawType.WdsScanRegion;
            WdsScanVisual.DrawWithSplitGeometry = true;
            WdsScanVisual.SplitRegion = new EnergyWindow(minimumEnergy, maximumEnergy, color);
        }

        /// <summary>Ends a swipe over the WDS scan: the region stays (WdsScanVisual.SplitRegion), or without one the scan is drawn whole.</summary>
        public void FinalizeWdsScanRegion()
        {
            // Without a region, the scan goes back to being drawn whole.
            if (WdsScanVisual.SplitRegion == null)
            {
                WdsScanVisual.DrawWithSplitGeometry = false;
            }
        }

        /// <summary>Shows a new spectrum: its data, style and labels.</summary>
        public virtual void OnSpectrumChanged(SpectrumView oldValue, SpectrumView newValue)
        {
            // Attach moves the PropertyChanged subscription from the old view to the new one and
            // loads the new view into SpectrumVisual. The data watch follows because the data
            // object may have changed, and normalisation follows because the factors depend on the
            // main spectrum.
            Attach(SpectrumVisual, oldValue, newValue);
            WatchSpectrumData();
            UpdateNormalization();
            OnPropertyChanged(nameof(SpectrumVisual));
            OnPropertyChanged(nameof(Spectrum));
            OnPropertyChanged(nameof(UserAnnotationsSpectrum));
        }

        /// <summary>Called when comparison spectra are added or removed, with their visuals.</summary>
        protected virtual void OnComparisonSpectraVisualsCollectionChanged(IList oldItems, IList newItems)
        {
            // The base call keeps the new visuals' scale factors current.
            UpdateNormalization();
        }

        /// <inheritdoc />
        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 exists, matching VisualChildrenCount.
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return root;
        }

        /// <inheritdoc />
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // Content is handed to the ContentPresenter added last in the constructor, so it draws
            // above every layer; this relies on that presenter remaining graphRegion's last child.
            base.OnContentChanged(oldContent, newContent);
            ((ContentPresenter)graphRegion.Children[graphRegion.Children.Count - 1]).Content = newContent;
        }

        /// <summary>
        /// Scales each comparison spectrum so that its average over the normalisation window
        /// equals the spectrum's; with normalisation off, or no value to scale by, the scale is 1.
        /// </summary>
        internal void UpdateNormalization()
        {
            // Runs for every comparison visual even with normalisation off, which puts each factor
            // back to 1.
            foreach (var visual in comparisonSpectraVisuals)
            {
                visual.ScaleFactor = GetNormalizationFactor(visual);
            }
            // Every plot layer is redrawn, not just the comparison layer.
            InvalidateLayers();
        }

        private double GetNormalizationFactor(SpectrumVisual visual)
        {
            // Each spectrum is measured in the units its own visual plots. A main value of 200
            // against a comparison value of 50 gives a factor of 4. If either value is zero or
            // below, the factor is 1, so an empty window leaves the comparison unscaled.
            var main = Spectrum?.SpectrumData;
            if (!IsNormalizationEnabled || main == null || visual.SpectrumView == null)
            {
                return 1;
            }
            double mainValue = SpectrumUtilities.GetFilteredValueAtEnergy(NormalizationEnergy, NormalizationWindowWidth, main, SpectrumVisual.YAxisUnits);
            double value = SpectrumUtilities.GetFilteredValueAtEnergy(NormalizationEnergy, NormalizationWindowWidth, visual.SpectrumView, visual.YAxisUnits);
            return value > 0 && mainValue > 0 ? mainValue / value : 1;
        }

        private IEnumerable<AnnotationBase> UserAnnotations()
        {
            // Hidden annotations yield an empty sequence, so they can be neither hit nor selected.
            var annotations = ShowUserAnnotations ? UserAnnotationsSpectrum?.UserAnnotations : null;
            if (annotations == null)
            {
                return Enumerable.Empty<AnnotationBase>();
            }
            // Copied under the collection's read lock, so callers iterate a snapshot without
            // holding the lock.
            using (annotations.ReadLock)
            {
                return annotations.ToList();
            }
        }

        private AnnotationBase FindAnnotation(Point position)
        {
            // The position is in viewer coordinates; the axes map plot-area coordinates, hence the
            // translation.
            var graphPosition = TranslatePoint(position, graphRegion);
            var value = new Point(xAxis.GetValueAtPosition(graphPosition.X), yAxis.GetValueAtPosition(graphPosition.Y));
            // Four pixels, in energy units.
            double tolerance = Math.Abs(xAxis.GetValueAtPosition(graphPosition.X + 4) - value.X);
            // The same tolerance is passed for both directions. LastOrDefault picks the last
            // match, which UserAnnotationsLayer draws last and so on top.
            return UserAnnotations().LastOrDefault(a => a.HitTest(value, tolerance));
        }

        private SpectrumVisual CreateVisual(Axis valueAxis, Brush fill, Brush stroke)
        {
            // Every visual shares the energy axis; only the value axis differs.
            var visual = new SpectrumVisual { XAxis = xAxis, YAxis = valueAxis, Fill = fill };
            // Not a local value, so the stroke that a view's style sets wins over it.
            visual.SetCurrentValue(SpectrumVisual.StrokeProperty, new Pen(stroke, 1));
            return visual;
        }

        private void WatchSpectrumData()
        {
            // Called on spectrum changes and on any view property change, since a view can swap
            // its data object. It subscribes only when the data object actually differs, so the
            // handler is never added twice.
            var data = Spectrum?.SpectrumData;
            if (watchedSpectrumData == data)
            {
                return;
            }
            if (watchedSpectrumData != null)
            {
                watchedSpectrumData.DataChanged -= OnSpectrumDataChanged;
            }
            watchedSpectrumData = data;
            if (data != null)
            {
                data.DataChanged += OnSpectrumDataChanged;
            }
        }

        private void OnSpectrumDataChanged(object sender, EventArgs e)
        {
            // Queued on the viewer's dispatcher, so the update runs on the UI thread whatever
            // thread raises DataChanged. The enabled flag is checked when the queued action runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsNormalizationEnabled)
                {
                    UpdateNormalization();
                }
            }));
        }

        private void Attach(SpectrumVisual visual, SpectrumView oldValue, SpectrumView newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= OnSpectrumViewPropertyChanged;
            }
            if (newValue != null)
            {
                newValue.PropertyChanged += OnSpectrumViewPropertyChanged;
            }
            // Applied even when newValue is null, which clears the visual's data.
            ApplyView(visual, newValue);
        }

        private static void ApplyView(SpectrumVisual visual, SpectrumView view)
        {
            // A null view clears the data, the style override, the split drawing and the WDS
            // point.
            visual.SpectrumView = view?.SpectrumData;
            visual.DrawStyleOverride = view?.DrawStyleOverride;
            visual.DrawWithSplitGeometry = view?.DrawWithSplitGeometry ?? false;
            visual.WdsPoint = view?.WdsPoint;
            // The style is replaced only when the view has one, so a visual otherwise keeps its
            // previous style.
            if (view?.Style != null)
            {
                visual.Style = view.Style;
            }
        }

        private void OnSpectrumViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var view = (SpectrumView)sender;
            // The main spectrum wins if the same view is also the WDS scan or a comparison. A view
            // found nowhere gives IndexOf -1 and so a null visual, which is skipped, while the
            // data watch and the normalisation still run.
            var visual = view == Spectrum ? SpectrumVisual
                       : view == WdsScan ? WdsScanVisual
                       : comparisonSpectraVisuals.ElementAtOrDefault(ComparisonSpectra.IndexOf(view));
            if (visual != null)
            {
                ApplyView(visual, view);
            }
            WatchSpectrumData();
            UpdateNormalization();
        }

        private void OnComparisonSpectraChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change rebuilds everything: the old views are unsubscribed through the visuals'
            // Tag, and a fresh visual is made for every current entry, null entries included,
            // which get a visual with no data.
            var oldVisuals = comparisonSpectraVisuals.ToList();
            foreach (var view in oldVisuals.Select(v => v.Tag).OfType<SpectrumView>())
            {
                view.PropertyChanged -= OnSpectrumViewPropertyChanged;
            }
            comparisonSpectraVisuals.Clear();
            comparisonLayer.Children.Clear();
            foreach (var view in ComparisonSpectra)
            {
                var visual = CreateVisual(yAxis, null, Brushes.Red);
                visual.Tag = view;
                if (view != null)
                {
                    view.PropertyChanged += OnSpectrumViewPropertyChanged;
                }
                ApplyView(visual, view);
                comparisonSpectraVisuals.Add(visual);
                comparisonLayer.Children.Add(visual);
            }
            // Old visuals are detached from the axes and disposed only after their replacements
            // exist.
            foreach (var visual in oldVisuals)
            {
                visual.XAxis = null;
                visual.YAxis = null;
                visual.Dispose();
            }
            // Recomputes the counts maximum from the spectra still registered with the axis, so
            // removed comparisons stop counting.
            yAxis.AutoScale();
            OnComparisonSpectraVisualsCollectionChanged(oldVisuals, comparisonSpectraVisuals.ToList());
            OnPropertyChanged(nameof(ComparisonSpectraVisuals));
        }

        private void OnAnnotationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilt in collection order; an element needing the viewer is given it on every
            // rebuild.
            annotationsLayer.Children.Clear();
            foreach (var element in Annotations)
            {
                if (element is IRequireSpectrumViewer needsViewer)
                {
                    needsViewer.SpectrumViewer = this;
                }
                annotationsLayer.Children.Add(element);
            }
        }

        private void BindNormalizationVisual()
        {
            // Single throws unless exactly one NormalizationVisual is present.
            var visual = graphRegion.Children.OfType<NormalizationVisual>().Single();
            visual.SetBinding(NormalizationVisual.EnergyProperty, new System.Windows.Data.Binding(nameof(NormalizationEnergy)) { Source = this });
            visual.SetBinding(NormalizationVisual.WindowWidthProperty, new System.Windows.Data.Binding(nameof(NormalizationWindowWidth)) { Source = this });
            // The band is collapsed while normalisation is off; energy and width follow the
            // viewer's properties.
            visual.SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(IsNormalizationEnabled)) { Source = this, Converter = new BooleanToVisibilityConverter() });
        }

        private void Place(UIElement element, int column, int row)
        {
            Grid.SetColumn(element, column);
            Grid.SetRow(element, row);
            root.Children.Add(element);
        }

        private void InvalidateLayers()
        {
            // Invalidates each direct child of the plot area.
            foreach (UIElement layer in graphRegion.Children)
            {
                layer.InvalidateVisual();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private static void OnWdsScanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (SpectrumViewer)d;
            viewer.Attach(viewer.WdsScanVisual, (SpectrumView)e.OldValue, (SpectrumView)e.NewValue);
            viewer.OnPropertyChanged(nameof(WdsScan));
        }

        private static void OnViewerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (SpectrumViewer)d;
            // The dependency property names match the CLR property names, so listeners see the
            // usual names.
            viewer.OnPropertyChanged(e.Property.Name);
            viewer.InvalidateLayers();
        }

        private static void OnNormalizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (SpectrumViewer)d;
            // The factors are updated before listeners hear of the change.
            viewer.UpdateNormalization();
            viewer.OnPropertyChanged(e.Property.Name);
        }

        private static void OnInteractionToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The old tool is reset while it still holds the viewer, because its mouse release
            // checks that the viewer is set. Clearing the viewer then unsubscribes the tool's
            // events.
            if (e.OldValue is InteractionTool oldTool)
            {
                oldTool.Reset();
                oldTool.SpectrumViewer = null;
            }
            if (e.NewValue is InteractionTool newTool)
            {
                // Setting the viewer subscribes the new tool to its events and applies the tool's
                // cursor.
                newTool.SpectrumViewer = (SpectrumViewer)d;
            }
        }

        /// <summary>Shades the viewer's energy windows over the full plot height.</summary>
        private sealed class EnergyWindowsLayer : FrameworkElement, IAxisListener
        {
            private readonly SpectrumViewer viewer;

            public EnergyWindowsLayer(SpectrumViewer viewer)
            {
                this.viewer = viewer;
                // Registers with the energy axis only, since the shading always spans the full
                // plot height.
                viewer.xAxis.RegisteredListeners.Add(this);
            }

            public void AxisInvalidated(IAxis axis) => InvalidateVisual();

            protected override void OnRender(DrawingContext drawingContext)
            {
                foreach (var window in viewer.EnergyWindows)
                {
                    var color = window.Color;
                    // Each window's colour is drawn at alpha 64 of 255, so layers beneath stay
                    // visible.
                    var brush = new SolidColorBrush(Color.FromArgb(64, color.R, color.G, color.B));
                    double left = viewer.xAxis.GetPlotAreaCoordinate(window.LowerEnergy);
                    double right = viewer.xAxis.GetPlotAreaCoordinate(window.UpperEnergy);
                    // The rectangle spans from the lower to the upper energy; Rect built from two
                    // points covers both, whichever is greater.
                    drawingContext.DrawRectangle(brush, null, new Rect(new Point(left, 0), new Point(right, ActualHeight)));
                }
            }
        }

        /// <summary>Draws the user's text and rectangle annotations, held in energy and counts.</summary>
        private sealed class UserAnnotationsLayer : FrameworkElement, IAxisListener
        {
            private readonly SpectrumViewer viewer;

            private readonly HashSet<AnnotationBase> watchedAnnotations = new HashSet<AnnotationBase>();
            private INotifyCollectionChanged watchedList;

            public UserAnnotationsLayer(SpectrumViewer viewer)
            {
                this.viewer = viewer;
                // Registers with both axes, since annotations are placed in energy and counts.
                viewer.xAxis.RegisteredListeners.Add(this);
                viewer.yAxis.RegisteredListeners.Add(this);
            }

            public void AxisInvalidated(IAxis axis) => InvalidateVisual();

            protected override void OnRender(DrawingContext drawingContext)
            {
                // A snapshot is taken and the subscriptions are refreshed on every render, so the
                // watch follows whichever list and items were last drawn.
                var annotations = viewer.UserAnnotations().ToList();
                Watch(annotations);
                foreach (var annotation in annotations)
                {
                    // The width is at least 1 and doubled when selected: a width of 0.5 gives 1,
                    // or 2 when selected.
                    var pen = new Pen(new SolidColorBrush(annotation.LineColor), Math.Max(annotation.LineWidth, 1) * (annotation.Selected ? 2 : 1));
                    if (annotation is TextAnnotation text)
                    {
                        var at = ToScreen(text.Position);
                        // The arrow's end is the position plus the arrow offset, both in data
                        // units, mapped after the addition.
                        var arrow = ToScreen(new Point(text.Position.X + text.Arrow.X, text.Position.Y + text.Arrow.Y));
                        drawingContext.DrawLine(pen, at, arrow);
                        var formatted = new FormattedText(text.Text ?? string.Empty, System.Globalization.CultureInfo.CurrentCulture, FlowDirection,
                                                          new Typeface("Segoe UI"), text.FontSize > 0 ? text.FontSize : 12, new SolidColorBrush(text.FontColor), 1.0);
                        drawingContext.DrawText(formatted, at);
                    }
                    else if (annotation is RectangleAnnotationBase rectangle)
                    {
                        // Top plus Height is taken in counts, which grow upwards; Rect covers both
                        // mapped corners whatever their order.
                        var corner = ToScreen(new Point(rectangle.Left, rectangle.Top));
                        var opposite = ToScreen(new Point(rectangle.Left + rectangle.Width, rectangle.Top + rectangle.Height));
                        drawingContext.DrawRectangle(new SolidColorBrush(rectangle.BackgroundColor), pen, new Rect(corner, opposite));
                    }
                }
            }

            /// <summary>Redraws when annotations are added, removed or changed (as while the user drags one).</summary>
            private void Watch(List<AnnotationBase> annotations)
            {
                var list = viewer.ShowUserAnnotations ? viewer.UserAnnotationsSpectrum?.UserAnnotations : null;
                // Moves the collection subscription whenever the list changes, as when the
                // spectrum changes or annotations are hidden.
                if (watchedList != list)
                {
                    if (watchedList != null)
                    {
                        watchedList.CollectionChanged -= OnChanged;
                    }
                    watchedList = list;
                    if (list != null)
                    {
                        list.CollectionChanged += OnChanged;
                    }
                }
                // Annotations no longer shown are unsubscribed and forgotten.
                foreach (var annotation in watchedAnnotations.Except(annotations).ToList())
                {
                    annotation.PropertyChanged -= OnChanged;
                    watchedAnnotations.Remove(annotation);
                }
                // HashSet.Add is true only for newly added items, so each annotation is subscribed
                // exactly once.
                foreach (var annotation in annotations.Where(watchedAnnotations.Add))
                {
                    annotation.PropertyChanged += OnChanged;
                }
            }

            private void OnChanged(object sender, EventArgs e)
            {
                // Queued on the dispatcher, so the redraw runs on the UI thread; a burst of
                // changes queues one redraw each.
                Dispatcher.BeginInvoke(new Action(InvalidateVisual));
            }

            /// <summary>
            /// Maps a point held in energy and counts to plot-area pixels.
            /// </summary>
            private Point ToScreen(Point value) =>
                new Point(viewer.xAxis.GetPlotAreaCoordinate(value.X), viewer.yAxis.GetPlotAreaCoordinate(value.Y));
        }
    }
}
