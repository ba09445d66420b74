/*
 * Shows peak labels over a spectrum plot and keeps them placed at the height of the curve at each
 * label's energy. Labels come from the viewer's main spectrum, its WDS scan and its comparison
 * spectra. They are merged so that a label with the same atomic number, line code and order
 * appears once: WDS labels beat main labels, and both beat comparison labels. Each label gets a
 * chrome-and-view pair in the PART_LabelPanel template part. Changes to which labels exist go
 * through RequestLabelRefresh, which rebuilds every visual. Changes to points, scale factors or
 * axes only set arrangeRequired, so the next ArrangeOverride moves the existing visuals.
 * RefreshEventSubscriptions compares the current sources with the three subscribed lists, so each
 * source object is subscribed once and stale ones are dropped.
 */
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Controls.Spectrum;
using NORVOLOR.Mustang.Data.Ed.Spectrum;
using NORVOLOR.Mustang.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    /// <summary>
    /// The panel is looked up by this name in OnApplyTemplate; if it is missing or of another type,
    /// LoadPeakLabels returns early and no labels are ever shown.
    /// </summary>
    [TemplatePart(Name = "PART_LabelPanel", Type = typeof(SpectrumLabelLayoutPanel))]
    public sealed class SpectrumLabelDisplay : Control, IRequireSpectrumViewer, IAxisListener, IWeakEventListener
    {
        /// <summary>
        /// Backing field for SpectrumViewer; the setter lets it change only while it is still null.
        /// </summary>
        private ISpectrumViewer spectrumViewer;

        /// <summary>
        /// Current label sources, each null while detached; RefreshEventSubscriptions and
        /// RefreshLabels read these three fields rather than the viewer, so they must be updated
        /// before either is called.
        /// </summary>
        private SpectrumVisual mainSpectrum;

        private SpectrumVisual wdsScan;

        private IEnumerable<SpectrumVisual> comparisonSpectra;

        #region Field Initializers

        /// <summary>
        /// These three lists mirror exactly which objects carry a subscription from this control;
        /// unsubscribe methods use them to skip objects that were never subscribed, and
        /// ReceiveWeakEvent uses them to accept only events from current sources.
        /// </summary>
        private readonly List<INotifyPropertyChanged> subscribedSpectra = new ();

        private readonly List<PointCollection> subscribedPoints = new ();

        private readonly List<INotifyCollectionChanged> subscribedPeakLabels = new ();

        /// <summary>
        /// Starts true so the first measure pass builds the labels; nothing else sets it back to
        /// true.
        /// </summary>
        private bool refreshRequired = true;

        /// <summary>
        /// Set by InvalidateLabelArrangement and cleared once ArrangeLabels has run, so arrange
        /// passes with nothing changed skip repositioning.
        /// </summary>
        private bool arrangeRequired = true;

        /// <summary>
        /// Maps each label instance to the visual made for it; keys are the label objects
        /// themselves, so two equal-looking labels from different spectra get separate entries.
        /// </summary>
        private readonly Dictionary<IPeakLabel, FrameworkElement> visualsBySource = new ();
        #endregion Field Initializers

        /// <summary>
        /// Overriding the default style key makes WPF look up this type's theme style, which must
        /// supply the template containing PART_LabelPanel.
        /// </summary>
        static SpectrumLabelDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(

                typeof(SpectrumLabelDisplay),

                new FrameworkPropertyMetadata(

                    typeof(SpectrumLabelDisplay)
                )
            );
        }

        /// <summary>
        /// The first assignment from null is accepted, and so is assigning the same viewer again;
        /// any other change after that throws.
        /// </summary>
        public ISpectrumViewer SpectrumViewer
        {
            get => spectrumViewer;
            set
            {
                if (spectrumViewer != value && spectrumViewer != null)
                {
                    throw new InvalidOperationException("SpectrumLabelDisplay can only be added to a single SpectrumViewer");
                }
                spectrumViewer = value;
                OnSpectrumViewerChanged(value);
            }
        }

        /// <summary>
        /// Subscribes strongly to the viewer's PropertyChanged and registers on all three axes,
        /// then picks up the current main spectrum, WDS scan and comparison spectra so labels
        /// appear without waiting for a viewer property change.
        /// </summary>
        private void OnSpectrumViewerChanged(ISpectrumViewer newValue)
        {
            if (newValue is INotifyPropertyChanged notifySpectrumViewer)
            {
                notifySpectrumViewer.PropertyChanged += OnSpectrumViewerPropertyChanged;
            }

            // Trigger a refresh when the xAxis or yAxis changes  
            SpectrumViewer.XAxis.RegisteredListeners.Add(this);
            SpectrumViewer.AltYAxis.RegisteredListeners.Add(this);
            SpectrumViewer.YAxis.RegisteredListeners.Add(this);

            AttachToMainSpectrum();
            AttachToWdsScan();
            AttachToComparisonSpectra();
        }

        /// <summary>
        /// Main spectrum and WDS scan attach methods detach internally, but
        /// AttachToComparisonSpectra does not, so the comparison case detaches first to unhook
        /// CollectionChanged from the old list.
        /// </summary>
        private void OnSpectrumViewerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ISpectrumViewer.SpectrumVisual):
                    AttachToMainSpectrum();
                    break;
                case nameof(ISpectrumViewer.WdsScan):
                    AttachToWdsScan();
                    break;
                case nameof(ISpectrumViewer.ComparisonSpectraVisuals):
                    DetachFromComparisonSpectra();
                    AttachToComparisonSpectra();
                    break;
            }
        }

        /// <summary>
        /// An axis change moves where energies and intensities map on screen but not which labels
        /// exist, so only the arrangement is invalidated.
        /// </summary>
        public void AxisInvalidated(IAxis axis)
        {
            InvalidateLabelArrangement();
        }

        /// <summary>
        /// Labels requested before the template was applied were dropped by LoadPeakLabels for lack
        /// of a panel, so a refresh is requested once the panel is known.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Grab the canvas template part
            LabelCanvas = GetTemplateChild("PART_LabelPanel") as SpectrumLabelLayoutPanel;

            // Make sure any pretty labels will come through
            RequestLabelRefresh();
        }

        /// <summary>
        /// Null until OnApplyTemplate finds a SpectrumLabelLayoutPanel under the part name; every
        /// method that touches it checks for null first.
        /// </summary>
        private SpectrumLabelLayoutPanel LabelCanvas { get; set; }

        /// <summary>
        /// Detaching first clears the field and the old spectrum's subscriptions before the new
        /// visual is read, so a replaced spectrum never keeps feeding events.
        /// </summary>
        private void AttachToMainSpectrum()
        {
            DetachFromMainSpectrum();

            if (SpectrumViewer == null)
            {
                return;
            }

            mainSpectrum = SpectrumViewer.SpectrumVisual;
            RefreshEventSubscriptions();
            RequestLabelRefresh();
        }

        /// <summary>
        /// Clearing the field before RefreshEventSubscriptions makes the old spectrum's objects
        /// fall out of the wanted sets, so they get unsubscribed.
        /// </summary>
        private void DetachFromMainSpectrum()
        {
            mainSpectrum = null;
            RefreshEventSubscriptions();
            RequestLabelRefresh();
        }

        /// <summary>
        /// Same pattern as AttachToMainSpectrum, reading the viewer's WdsScanVisual.
        /// </summary>
        private void AttachToWdsScan()
        {
            DetachFromWdsScan();

            if (SpectrumViewer == null)
            {
                return;
            }

            wdsScan = SpectrumViewer.WdsScanVisual;
            RefreshEventSubscriptions();
            RequestLabelRefresh();
        }

        private void DetachFromWdsScan()
        {
            wdsScan = null;
            RefreshEventSubscriptions();
            RequestLabelRefresh();
        }

        /// <summary>
        /// Reached through ReceiveWeakEvent for spectra in subscribedSpectra; the change kind
        /// decides whether labels are rebuilt or only moved.
        /// </summary>
        private void OnSpectrumPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SpectrumVisual.PeakLabels):
                    // A new PeakLabels collection has to be subscribed and the old one released
                    // before the label set is rebuilt from it.
                    RefreshEventSubscriptions();
                    RequestLabelRefresh();
                    break;
                case nameof(SpectrumVisual.Points):
                    // The main spectrum, the WDS scan or one of the comparison spectra' data has changed,
                    // which may affect intensities and therefore cause labels to move vertically or the PeakLabels to be changed.
                    RefreshEventSubscriptions();
                    // A replaced Points collection must be resubscribed, but since labels come
                    // only from PeakLabels, only their positions need recomputing.
                    InvalidateLabelArrangement();
                    break;
                case nameof(SpectrumVisual.ScaleFactor):
                    // ScaleFactor enters the height calculation in GetSpectrumHeight, so labels
                    // have to move vertically.
                    InvalidateLabelArrangement();
                    break;
            }
        }

        private void SubscribeToSpectrumPropertyChanged(INotifyPropertyChanged spectrum)
        {
            if (spectrum is null)
            {
                return;
            }

            // An empty property name registers for every property change; filtering by name
            // happens in OnSpectrumPropertyChanged.
            PropertyChangedEventManager.AddListener(spectrum, this, string.Empty);
            subscribedSpectra.Add(spectrum);
        }

        private void UnsubscribeFromSpectrumPropertyChanged(INotifyPropertyChanged spectrum)
        {
            if (spectrum is null)
            {
                return;
            }

            // Guards against removing a listener that was never added, which keeps the list and
            // the manager's registrations in step.
            if (!subscribedSpectra.Contains(spectrum)) return;

            PropertyChangedEventManager.RemoveListener(spectrum, this, string.Empty);
            subscribedSpectra.Remove(spectrum);
        }

        private void SubscribeToSpectrumPointsNotifications(PointCollection points)
        {
            if (points is null)
            {
                return;
            }

            // A frozen collection cannot change, so no subscription is needed and it is never
            // recorded in subscribedPoints.
            if (points.IsFrozen) return;

            // A plain event, not a weak one, so the collection refers to this control until the
            // matching unsubscribe runs through RefreshEventSubscriptions.
            points.Changed += OnSpectrumPointsChanged;
            subscribedPoints.Add(points);
        }

        private void UnsubscribeFromSpectrumPointsNotifications(PointCollection points)
        {
            if (points is null)
            {
                return;
            }

            // Frozen collections were never recorded at subscribe time, so there is nothing to
            // remove.
            if (points.IsFrozen) return;

            if (!subscribedPoints.Contains(points)) return;

            points.Changed -= OnSpectrumPointsChanged;
            subscribedPoints.Remove(points);
        }

        /// <summary>
        /// Editing points in place changes curve heights but not labels, so only the arrangement is
        /// redone.
        /// </summary>
        private void OnSpectrumPointsChanged(object sender, EventArgs e)
        {
            InvalidateLabelArrangement();
        }

        /// <summary>
        /// Builds the wanted sets of spectra, point collections and label collections from the
        /// current fields, releases subscriptions no longer wanted, then adds missing ones.
        /// Example: when the main spectrum changes from A to B, A is in subscribedSpectra but not
        /// in the new set and is released, while B is subscribed. Hash sets also merge a spectrum
        /// used both as main and comparison into one subscription.
        /// </summary>
        private void RefreshEventSubscriptions()
        {
            // Collect new spectra
            HashSet<INotifyPropertyChanged> spectra = new HashSet<INotifyPropertyChanged>();
            HashSet<PointCollection> pointCollections = new HashSet<PointCollection>();
            HashSet<INotifyCollectionChanged> collections = new HashSet<INotifyCollectionChanged>();

            // Add main spectrum
            if (mainSpectrum is not null)
            {
                spectra.Add(mainSpectrum);
                // A null Points value can land in the set; the subscribe and unsubscribe methods
                // return on null.
                pointCollections.Add(mainSpectrum.Points);
                if (mainSpectrum.PeakLabels is not null)
                {
                    collections.Add(mainSpectrum.PeakLabels);
                }
            }

            // Add WDS scan
            if (wdsScan is not null)
            {
                spectra.Add(wdsScan);
                pointCollections.Add(wdsScan.Points);
                if (wdsScan.PeakLabels is not null)
                {
                    collections.Add(wdsScan.PeakLabels);
                }
            }

            // Add comparison spectra
            if (comparisonSpectra is not null)
            {
                // Null entries in the comparison list are skipped before reading Points or
                // PeakLabels.
                var validSpectra = comparisonSpectra.Where(v => v is not null);
                spectra.UnionWith(validSpectra.OfType<INotifyPropertyChanged>());
                pointCollections.UnionWith(validSpectra.Select(v => v.Points));
                collections.UnionWith(validSpectra.Where(v => v?.PeakLabels is not null).Select(v => v.PeakLabels));
            }

            // Unsubscribe from spectra that are no longer valid
            foreach (var spectrum in subscribedSpectra.Except(spectra).ToList())
            {
                UnsubscribeFromSpectrumPropertyChanged(spectrum);
            }
            foreach (var points in subscribedPoints.Except(pointCollections).ToList())
            {
                UnsubscribeFromSpectrumPointsNotifications(points);
            }
            foreach (var peakLabels in subscribedPeakLabels.Except(collections).ToList())
            {
                UnsubscribeFromPeakLabelNotifications(peakLabels);
            }

            // Subscribe to new notifiable spectra
            foreach (var spectrum in spectra.Except(subscribedSpectra))
            {
                SubscribeToSpectrumPropertyChanged(spectrum);
            }
            foreach (var points in pointCollections.Except(subscribedPoints))
            {
                SubscribeToSpectrumPointsNotifications(points);
            }
            foreach (var peakLabels in collections.Except(subscribedPeakLabels))
            {
                SubscribeToPeakLabelNotifications(peakLabels);
            }
        }

        /// <summary>
        /// Does nothing when the viewer has no comparison list, leaving comparisonSpectra as it
        /// was. The CollectionChanged subscription is a plain event and is undone only by
        /// DetachFromComparisonSpectra.
        /// </summary>
        private void AttachToComparisonSpectra()
        {
            if (SpectrumViewer.ComparisonSpectraVisuals == null)
            {
                return;
            }

            comparisonSpectra = SpectrumViewer.ComparisonSpectraVisuals;

            if (comparisonSpectra is INotifyCollectionChanged changedList)
            {
                changedList.CollectionChanged += OnComparisonSpectraChanged;
            }

            RefreshEventSubscriptions();
            RequestLabelRefresh();
        }

        /// <summary>
        /// Unhooks the list's CollectionChanged before clearing the field, because afterwards the
        /// old list can no longer be reached.
        /// </summary>
        private void DetachFromComparisonSpectra()
        {
            if (comparisonSpectra is INotifyCollectionChanged changedList)
            {
                changedList.CollectionChanged -= OnComparisonSpectraChanged;
            }

            comparisonSpectra = null;
            RefreshEventSubscriptions();
            RequestLabelRefresh();
        }

        private void SubscribeToPeakLabelNotifications(INotifyCollectionChanged collectionNotify)
        {
            if (collectionNotify is null)
            {
                return;
            }

            // Weak registration; events arrive through ReceiveWeakEvent rather than by calling
            // OnPeakLabelCollectionChanged directly.
            CollectionChangedEventManager.AddListener(collectionNotify, this);
            subscribedPeakLabels.Add(collectionNotify);
        }

        private void UnsubscribeFromPeakLabelNotifications(INotifyCollectionChanged collectionNotify)
        {
            if (collectionNotify is null)
            {
                return;
            }

            if (!subscribedPeakLabels.Contains(collectionNotify)) return;

            CollectionChangedEventManager.RemoveListener(collectionNotify, this);
            subscribedPeakLabels.Remove(collectionNotify);
        }

        private void OnPeakLabelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RequestLabelRefresh();
        }

        /// <summary>
        /// Adding or removing a comparison spectrum changes both the objects to watch and the label
        /// set.
        /// </summary>
        private void OnComparisonSpectraChanged(object sender, NotifyCollectionChangedEventArgs ea)
        {
            RefreshEventSubscriptions();
            RequestLabelRefresh();
        }

        /// <summary>
        /// Runs at once on the control's thread and otherwise queues the work on its dispatcher,
        /// because RefreshLabels edits the panel's children, which belong to that thread.
        /// </summary>
        public void RequestLabelRefresh()
        {
            if (CheckAccess())
            {
                RefreshLabels();
            }
            else
            {
                _ = Dispatcher.BeginInvoke(new Action(() => RefreshLabels()));
            }
        }

        /// <summary>
        /// Removes every existing visual and builds a new one for each label in the merged set.
        /// Merge order: main labels, then WDS labels replacing main labels with the same atomic
        /// number, line code and order, then comparison labels that match none of those. The result
        /// is sorted by ascending PeakArea, so larger peaks are added to the panel later.
        /// </summary>
        private void RefreshLabels()
        {
            try
            {
                // Create a copy of the current items to look for items that should no longer be visible - at the end of the method,
                // any remaining items in this list will be removed.
                var oldItems = ActiveVisuals.Select(v => v.DataContext).OfType<IPeakLabel>().ToList();

                IEnumerable<IPeakLabel> newItems = null;

                if (mainSpectrum?.PeakLabels is not null)
                {
                    // The read lock is held only while copying into a list; later passes over
                    // newItems use the copy and need no lock.
                    using (mainSpectrum.PeakLabels.ReadLock)
                    {
                        newItems = mainSpectrum.PeakLabels.ToList();
                    }
                }

                if (wdsScan?.PeakLabels is not null)
                {
                    using (wdsScan.PeakLabels.ReadLock)
                    {
                        if (newItems is null)
                        {
                            newItems = wdsScan.PeakLabels.ToList();
                        }
                        else
                        {
                            // Remove duplicate labels
                            List<IPeakLabel> peakLabels = new List<IPeakLabel>(newItems);
                            foreach (var label in newItems)
                            {
                                foreach (var wdsLabel in wdsScan.PeakLabels)
                                {
                                    if (label.AtomicNumber == wdsLabel.AtomicNumber && label.LineCode == wdsLabel.LineCode && label.Order == wdsLabel.Order)
                                    {
                                        peakLabels.Remove(label);
                                    }
                                }
                            }
                            // The WDS list is copied while the lock is still held; Concat itself
                            // is lazy and is read later.
                            newItems = peakLabels.Concat(wdsScan.PeakLabels.ToList());
                        }
                    }
                }

                if (comparisonSpectra is not null)
                {
                    List<IPeakLabel> cItems = new();

                    foreach (SpectrumVisual cSpectrum in comparisonSpectra)
                    {
                        if (cSpectrum?.PeakLabels is not null)
                        {
                            using (cSpectrum.PeakLabels.ReadLock)
                            {
                                // Labels from different comparison spectra are not checked against
                                // each other, so equal labels from two comparison spectra are both
                                // kept.
                                foreach (IPeakLabel peakLabel in cSpectrum.PeakLabels)
                                {
                                    // Filter labels to match the main spectrum and WDS scan
                                    // so that those labels (i.e. Zn (1, K)) have priority over the compared labels if they are the same
                                    if (newItems == null || !newItems.Any(x => x.AtomicNumber == peakLabel.AtomicNumber &&
                                        x.LineCode == peakLabel.LineCode && x.Order == peakLabel.Order))
                                    {
                                        cItems.Add(peakLabel);
                                    }
                                }
                            }
                        }
                    }

                    if (newItems == null)
                    {
                        newItems = cItems;
                    }
                    else
                    {
                        newItems = newItems.Concat(cItems);
                    }
                }

                if (newItems != null)
                {
                    // OrderBy is stable, so labels with equal PeakArea keep their merge order.
                    newItems = newItems.OrderBy(label => label.PeakArea);
                }

                LoadPeakLabels(newItems, oldItems);

            }
            catch
            {
                // Errors are swallowed only in the designer, so the control still renders at
                // design time; at run time they propagate.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Without a panel or viewer nothing is touched, including visualsBySource, and the labels
        /// appear on the next refresh, such as the one OnApplyTemplate requests.
        /// </summary>
        private void LoadPeakLabels(IEnumerable<IPeakLabel> newItems, IEnumerable<IPeakLabel> oldItems)
        {
            if (LabelCanvas == null || SpectrumViewer == null)
            {
                return;
            }

            if (oldItems != null)
            {
                foreach (var label in oldItems)
                {
                    RemoveObject(label);
                    // Dropping the map entry together with the visual keeps visualsBySource
                    // limited to labels that have a visual in the panel.
                    visualsBySource.Remove(label);
                }
            }

            if (newItems != null)
            {
                foreach (var newLabel in newItems)
                {
                    // Add any remaining peak labels to the panel
                    AddPeakLabel(newLabel);
                }
            }

            // New visuals sit at float.MinValue anchors until the next arrange pass places them,
            // so arrangement must be forced here.
            InvalidateLabelArrangement();
        }

        /// <summary>
        /// Empty before the template is applied, so ArrangeLabels and RefreshLabels do nothing in
        /// that state.
        /// </summary>
        private IEnumerable<FrameworkElement> ActiveVisuals => LabelCanvas == null ? Enumerable.Empty<FrameworkElement>() : LabelCanvas.Children.OfType<FrameworkElement>();

        /// <summary>
        /// Returns null for a label with no visual, which RemoveObject treats as nothing to remove.
        /// </summary>
        private FrameworkElement GetVisual(IPeakLabel dataContext) => visualsBySource.ContainsKey(dataContext) ? visualsBySource[dataContext] : null;

        private FrameworkElement RemoveObject(IPeakLabel dataContext)
        {
            var visual = GetVisual(dataContext);
            if (visual is not null)
            {
                RemoveDataPoint(visual);
            }

            return visual;
        }

        private void RemoveDataPoint(FrameworkElement dataPoint)
        {
            LabelCanvas?.Children.Remove(dataPoint);
        }

        /// <summary>
        /// Dictionary.Add throws on a key already present, so each label instance may appear only
        /// once in the set passed to LoadPeakLabels.
        /// </summary>
        private FrameworkElement AddPeakLabel(IPeakLabel dataContext)
        {
            var visual = CreateAndPrepareVisual(dataContext);
            visualsBySource.Add(dataContext, visual);
            AddPeakLabelVisual(visual);
            return visual;
        }

        private void AddPeakLabelVisual(FrameworkElement visual)
        {
            if (LabelCanvas == null)
            {
                return;
            }

            // This will ensure that the point does not appear until the first arrange cycle
            SpectrumLabelLayoutPanel.SetAnchorX(visual, float.MinValue);
            SpectrumLabelLayoutPanel.SetAnchorY(visual, float.MinValue);

            // Add the data point to the panel to measure it
            LabelCanvas.Children.Add(visual);
        }

        private FrameworkElement CreateAndPrepareVisual(IPeakLabel dataContext)
        {
            var visual = CreateDataPoint();
            PrepareDataPoint(visual, dataContext);
            return visual;
        }

        private static FrameworkElement CreateDataPoint()
        {
            // Each label is a SpectrumLabelView wrapped in a SpectrumLabelChrome; PrepareDataPoint
            // relies on this pairing when it casts the visual and its Child.
            return new SpectrumLabelChrome { Child = new SpectrumLabelView() };
        }

        private void PrepareDataPoint(FrameworkElement visual, IPeakLabel dataContext)
        {
            // Set first because the bindings below have no explicit source and take their path
            // from the label through DataContext.
            visual.DataContext = dataContext;

            // Set binding between label offset on the point and the visual control
            if (visual is SpectrumLabelChrome pointChrome)
            {
                // The chrome gets the panel's Offset property from the label's Offset, so the
                // layout panel can place the chrome from the label's stored offset.
                pointChrome.SetBinding(SpectrumLabelLayoutPanel.OffsetProperty,
                    new Binding("Offset"));

                if (pointChrome.Child is SpectrumLabelView view)
                {
                    // Two-way with PropertyChanged so an offset changed in the view is written to
                    // the label at once, and from there reaches the chrome's Offset binding.
                    var OffsetBinding = new Binding("Offset");
                    OffsetBinding.Mode = BindingMode.TwoWay;
                    OffsetBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                    view.SetBinding(SpectrumLabelView.OffsetProperty, OffsetBinding);
                    view.SetBinding(SpectrumLabelView.TextProperty,
                        new Binding("LabelText"));

                    // If null, then the peak label is from the comparison spectrum
                    // and does not exist on the main spectrum
                    if (mainSpectrum is null || mainSpectrum.PeakLabels is null)
                    {
                        view.IsFromMainSpectrum = false;
                    }
                    else
                    {
                        // If the peak label corresponds to a WDS scan, then it is from
                        // the main spectrum and will have been filtered beforehand, as
                        // it is not stored the main spectrum.
                        if (dataContext.IsWdsScanLabel)
                        {
                            view.IsFromMainSpectrum = true;
                        }
                        else
                        {
                            // Otherwise, check if the peak is from the main spectrum
                            using (mainSpectrum.PeakLabels.ReadLock)
                            {
                                // Matched by atomic number, line code and order rather than by
                                // instance, so a comparison label equal to a main label would
                                // count as main.
                                bool fromMainSpectrum = mainSpectrum.PeakLabels.Any(label =>
                                    label.AtomicNumber == dataContext.AtomicNumber &&
                                    label.LineCode == dataContext.LineCode &&
                                    label.Order == dataContext.Order);

                                view.IsFromMainSpectrum = fromMainSpectrum;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Arrange alone is invalidated, not measure, so label positions are recomputed without
        /// rebuilding the label set.
        /// </summary>
        private void InvalidateLabelArrangement()
        {
            arrangeRequired = true;
            InvalidateArrange();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Because refreshRequired is never set again, this rebuilds labels only in the first
            // measure pass; later rebuilds go through RequestLabelRefresh.
            if (refreshRequired)
            {
                RefreshLabels();
                refreshRequired = false;
            }
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Anchors are set before the base arrange, so the panel lays out with current
            // positions in the same pass.
            if (arrangeRequired)
            {
                ArrangeLabels();
                arrangeRequired = false;
            }
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Visuals exist only after LoadPeakLabels, which returns early while SpectrumViewer is
        /// null, so the viewer is set whenever this loop has items.
        /// </summary>
        private void ArrangeLabels()
        {
            // Set the location of all the labels
            foreach (var visual in ActiveVisuals)
            {
                if (visual.DataContext is IPeakLabel dataPoint)
                {
                    double x_coord = SpectrumViewer.XAxis.GetPlotAreaCoordinate(dataPoint.Energy);
                    // WDS labels take their height and Y axis from the alternate axis so they sit
                    // on the WDS scan; other labels use the main Y axis.
                    double spectrumHeight = GetSpectrumHeight(dataPoint.Energy, dataPoint.IsWdsScanLabel);

                    double y_coord = dataPoint.IsWdsScanLabel ?
                        SpectrumViewer.AltYAxis.GetPlotAreaCoordinate(spectrumHeight) :
                        SpectrumViewer.YAxis.GetPlotAreaCoordinate(spectrumHeight);

                    SpectrumLabelLayoutPanel.SetAnchorX(visual, x_coord);
                    SpectrumLabelLayoutPanel.SetAnchorY(visual, y_coord);
                }
            }
        }

        /// <summary>
        /// Returns the height, i.e. Y value, of the spectrum at the corresponding energy.
        /// </summary>
        /// <param name="energy">Energy in keV</param>
        /// <param name="includeWdsScanHeight">Whether to include the WDS scan in the height calculations or not.</param>
        /// <returns>Spectrum height at the corresponding energy.</returns>
        private double GetSpectrumHeight(double energy, bool includeWdsScanHeight)
        {
            // The main spectrum height is read without its scale factor, while comparison and WDS
            // heights below include theirs.
            double mainSpectrumHeight = GetSpectrumHeight(mainSpectrum, energy);

            double comparisonSpectrumHeight = 0;
            // Ratio used to move heights between the two Y axes; a missing axis counts as 1.
            // Example: AltYAxis maximum 200 and YAxis maximum 1000 give 0.2, so an ED comparison
            // height of 500 becomes 100 for a WDS label, and a WDS height of 100 becomes 500 for
            // an ED label.
            double yAxisWds = (spectrumViewer.AltYAxis?.Maximum ?? 1) / (spectrumViewer.YAxis?.Maximum ?? 1);

            if (comparisonSpectra != null)
            {
                List<double> cHeights = new();

                foreach (SpectrumVisual cSpectrum in comparisonSpectra)
                {
                    if (cSpectrum != null)
                    {
                        // Use proper axis depending where the comparison spectrum data comes from
                        if (includeWdsScanHeight)
                        {
                            // For WDS labels, WDS comparison scans keep their own units, while
                            // other spectra are multiplied by the axis ratio.
                            cHeights.Add(cSpectrum.SpectrumView is NORVOLOR.Mustang.Wds.Data.IWdsScan
                                ? GetSpectrumHeight(cSpectrum, energy) * cSpectrum.ScaleFactor
                                : GetSpectrumHeight(cSpectrum, energy) * yAxisWds * cSpectrum.ScaleFactor);
                        }
                        else
                        {
                            // For ED labels, ED comparison spectra keep their own units, while
                            // other spectra are divided by the axis ratio.
                            cHeights.Add(cSpectrum.SpectrumView is NORVOLOR.Mustang.Data.Ed.ISpectrumViewData
                                ? GetSpectrumHeight(cSpectrum, energy) * cSpectrum.ScaleFactor
                                : GetSpectrumHeight(cSpectrum, energy) / yAxisWds * cSpectrum.ScaleFactor);
                        }
                    }
                }

                // Max throws on an empty sequence, so it runs only when at least one comparison
                // spectrum was non-null.
                if (cHeights.Any())
                {
                    comparisonSpectrumHeight = cHeights.Max();
                }
            }

            // When a WDS scan exists, a WDS label follows only the scan's scaled height; the
            // comparison heights computed above are then not used.
            if (includeWdsScanHeight && wdsScan != null)
            {
                var wdsScanHeight = GetSpectrumHeight(wdsScan, energy, true);

                return wdsScanHeight;
            }
            else
            {
                return Math.Max(mainSpectrumHeight, comparisonSpectrumHeight);
            }
        }

        /// <summary>
        /// Returns the height of the corresponding spectrum at specified energy.
        /// </summary>
        /// <param name="spectrumVisual">The spectrum to calculate at the height.</param>
        /// <param name="energy">Energy in keV</param>
        /// <param name="includeScaleFactor">Whether to apply the scale factor of the spectrum or not.</param>
        /// <returns>Height of the spectrum at the corresponding energy.</returns>
        private static double GetSpectrumHeight(SpectrumVisual spectrumVisual, double energy, bool includeScaleFactor = false)
        {
            if (spectrumVisual is null)
            {
                return 0;
            }

            var points = spectrumVisual.Points;
            if (points is null)
            {
                return 0;
            }

            for (int i = 0; i < points.Count; ++i)
            {
                var point = points[i];

                // An exact energy match returns that point's Y as stored.
                if (point.X == energy)
                {
                    return point.Y;
                }

                if (point.X > energy)
                {
                    // The first point's energy is greater then the label,
                    // so it is not visible
                    if (i == 0)
                    {
                        return 0;
                    }

                    // Reaching here means prevPoint.X is below the energy and point.X above it, so
                    // xDiff below is positive.
                    var prevPoint = points[i - 1];

                    double scaleFactor = 1;
                    if (includeScaleFactor)
                    {
                        scaleFactor = spectrumVisual.ScaleFactor;
                    }

                    var drawStyle = spectrumVisual.DrawStyle;
                    switch (drawStyle)
                    {
                        case SpectrumDrawStyle.Line:
                        case SpectrumDrawStyle.Smooth:
                            // Do a linear interpolation between the prev and next points
                            // to get the approximate height
                            double xDiff = point.X - prevPoint.X;
                            double yDiff = point.Y - prevPoint.Y;
                            double normalizedX = (energy - prevPoint.X) / xDiff;
                            return (prevPoint.Y + normalizedX * yDiff) * scaleFactor;
                        default:
                            // Other draw styles use the previous point's Y, so the label sits on
                            // the step level to the left of its energy.
                            return prevPoint.Y * scaleFactor;
                    }
                }
            }
            return 0;
        }

        #region IWeakEventListener
        /// <summary>
        /// Explicit interface member forwarding to the private method, keeping ReceiveWeakEvent off
        /// the public surface.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e) => ReceiveWeakEvent(managerType, sender, e);

        /// <summary>
        /// Dispatches by manager type and passes on only events whose sender is still in the
        /// matching subscribed list, compared by reference. Events of a known manager type from
        /// other senders are still reported as handled; only unknown manager types return false.
        /// </summary>
        private bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                for (int i = 0; i < subscribedSpectra.Count; i++)
                {
                    if (sender == subscribedSpectra[i])
                    {
                        OnSpectrumPropertyChanged(sender, (PropertyChangedEventArgs)e);
                        return true;
                    }
                }
            }
            else
            {
                if (managerType == typeof(CollectionChangedEventManager))
                {
                    for (int i = 0; i < subscribedPeakLabels.Count; i++)
                    {
                        if (sender == subscribedPeakLabels[i])
                        {
                            OnPeakLabelCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
                            return true;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        #endregion IWeakEventListener
    }
}
