/*
 * A WPF control that shows one acquisition phase in up to five tabs and exposes its settings as
 * dependency properties for binding. Changing any of the Show* tab flags, or HideTabs, calls
 * ShowChanged. ShowChanged collapses hidden tabs, keeps a visible tab selected, and, when exactly
 * one tab is left and HideTabs is true, moves that tab's content into tabBorder in place of the
 * tab control. Changing NumberOfReflectors or PhaseForAcquisition calls
 * CorrectNumberOfReflectorsValue, which moves the reflector count onto a value computed from the
 * phase's reflector families. Between the list view's Loaded and Unloaded events, column-width
 * handlers keep each GridView column at least minColWidth wide.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using log4net;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Ebsd.Crystallography;
using NORVOLOR.Mustang.EbsdProcessing.SystemCalibration;
using NORVOLOR.Mustang.Controls.Properties;

namespace NORVOLOR.Mustang.Controls
{
	public partial class PhaseViewer : UserControl
	{
		/// <summary>
		/// Four localized display-type labels, built once in the constructor and exposed read-only
		/// through ReflectorDisplayTypes.
		/// </summary>
		ReadOnlyObservableCollection<string> reflectorDisplayTypes;
		/// <summary>
		/// Seven fixed voltages, built once in the constructor and exposed read-only through
		/// StandardAccVoltages.
		/// </summary>
		ReadOnlyObservableCollection<double> standardAccVoltages;
		/// <summary>
		/// Read from the application resource MinGridViewColumnWidth, with 5 as the fallback; the
		/// "as double?" test also gives 5 when the resource exists but is not boxed as a double,
		/// for example an integer.
		/// </summary>
		readonly double minColWidth = Application.Current.TryFindResource("MinGridViewColumnWidth") as double? ?? 5;
		/// <summary>
		/// True while column-width handlers are attached; it stops a repeated Loaded from attaching
		/// them twice and makes Unloaded detach only once.
		/// </summary>
		bool loaded;

		/// <summary>
		/// Shares the reflector-count callback, so assigning a new phase moves the current count to
		/// that phase's family boundaries.
		/// </summary>
		public static readonly DependencyProperty PhaseForAcquisitionProperty = DependencyProperty.Register("PhaseForAcquisition", typeof(IPhaseForAcquisition), typeof(PhaseViewer), new FrameworkPropertyMetadata(default(IPhaseForAcquisition), OnNumberOfReflectorsChanged));
		public static readonly DependencyProperty ViewOrientationProperty = DependencyProperty.Register("ViewOrientation", typeof(Euler), typeof(PhaseViewer), new FrameworkPropertyMetadata(new Euler(0.78, 0.78, 0.78)));
		public static readonly DependencyProperty EbsdEnvironmentProperty = DependencyProperty.Register("EbsdEnvironment", typeof(EbsdEnvironment), typeof(PhaseViewer), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ProjectionParametersProperty = DependencyProperty.Register("ProjectionParameters", typeof(EbsdProjectionParameters), typeof(PhaseViewer), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty SelectedReflectorProperty = DependencyProperty.Register("SelectedReflector", typeof(Reflector), typeof(PhaseViewer), new FrameworkPropertyMetadata(null));
		/// <summary>
		/// The key is internal, so only code in this assembly can set HoveredReflector; outside
		/// code can only read and bind to it.
		/// </summary>
		internal static readonly DependencyPropertyKey HoveredReflectorKey = DependencyProperty.RegisterReadOnly("HoveredReflector", typeof(Reflector), typeof(PhaseViewer), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty HoveredReflectorProperty = HoveredReflectorKey.DependencyProperty;
		public static readonly DependencyProperty ShowReflectorsProperty = DependencyProperty.Register("ShowReflectors", typeof(ReflectorShowType), typeof(PhaseViewer), new FrameworkPropertyMetadata(ReflectorShowType.Solid));
		public static readonly DependencyProperty UsePerspectiveProperty = DependencyProperty.Register("UsePerspective", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty ShowUnitCellProperty = DependencyProperty.Register("ShowUnitCell", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty PhaseColorProperty = DependencyProperty.Register("PhaseColor", typeof(Brush), typeof(PhaseViewer), new FrameworkPropertyMetadata(Brushes.Red));
		/// <summary>
		/// The default of 60 is adjusted only after a phase is assigned, because the correction
		/// does nothing while PhaseForAcquisition is null.
		/// </summary>
		public static readonly DependencyProperty NumberOfReflectorsProperty = DependencyProperty.Register("NumberOfReflectors", typeof(int), typeof(PhaseViewer), new FrameworkPropertyMetadata(60, OnNumberOfReflectorsChanged));
		public static readonly DependencyProperty CanMoveViewOrientationProperty = DependencyProperty.Register("CanMoveViewOrientation", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty CanSelectReflectorProperty = DependencyProperty.Register("CanSelectReflector", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty CanChangePhaseColorProperty = DependencyProperty.Register("CanChangePhaseColor", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty CanChangeNumberOfReflectorsProperty = DependencyProperty.Register("CanChangeNumberOfReflectors", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty CanChangeAccVoltageProperty = DependencyProperty.Register("CanChangeAccVoltage", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		/// <summary>
		/// This callback and the other OnShowChanged registrations rebuild the tab layout;
		/// ShowStatusBar has no callback and does not affect tabs.
		/// </summary>
		public static readonly DependencyProperty Show3DViewProperty = DependencyProperty.Register("Show3DView", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true, OnShowChanged));
		public static readonly DependencyProperty ShowDetailsProperty = DependencyProperty.Register("ShowDetails", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true, OnShowChanged));
		public static readonly DependencyProperty ShowReflectorListProperty = DependencyProperty.Register("ShowReflectorList", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true, OnShowChanged));
		public static readonly DependencyProperty HideTabsProperty = DependencyProperty.Register("HideTabs", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true, OnShowChanged));
		public static readonly DependencyProperty ShowStatusBarProperty = DependencyProperty.Register("ShowStatusBar", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty HoveredReflectorBrushProperty = DependencyProperty.Register("HoveredReflectorBrush", typeof(Brush), typeof(PhaseViewer), new FrameworkPropertyMetadata(Brushes.Black));
		public static readonly DependencyProperty SelectedReflectorBrushProperty = DependencyProperty.Register("SelectedReflectorBrush", typeof(Brush), typeof(PhaseViewer), new FrameworkPropertyMetadata(Brushes.Cyan));
		public static readonly DependencyProperty Show4DigitIndicesProperty = DependencyProperty.Register("Show4DigitIndices", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(true));
		public static readonly DependencyProperty AssociatedSpectrumTitleProperty = DependencyProperty.Register("AssociatedSpectrumTitle", typeof(string), typeof(PhaseViewer), new FrameworkPropertyMetadata("Spectrum"));
		public static readonly DependencyProperty AssociatedSpectrumProperty = DependencyProperty.Register("AssociatedSpectrum", typeof(SpectrumView), typeof(PhaseViewer), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ShowAssociatedSpectrumProperty = DependencyProperty.Register("ShowAssociatedSpectrum", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(false, OnShowChanged));
		public static readonly DependencyProperty AdditionalInfoTitleProperty = DependencyProperty.Register("AdditionalInfoTitle", typeof(string), typeof(PhaseViewer), new FrameworkPropertyMetadata("Additional Information"));
		public static readonly DependencyProperty AdditionalInfoViewProperty = DependencyProperty.Register("AdditionalInfoView", typeof(FrameworkElement), typeof(PhaseViewer), new FrameworkPropertyMetadata(null));
		public static readonly DependencyProperty ShowAdditionalInfoProperty = DependencyProperty.Register("ShowAdditionalInfo", typeof(bool), typeof(PhaseViewer), new FrameworkPropertyMetadata(false, OnShowChanged));
		static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public IPhaseForAcquisition PhaseForAcquisition
		{
			get { return (IPhaseForAcquisition)GetValue(PhaseForAcquisitionProperty); }
			set { SetValue(PhaseForAcquisitionProperty, value); }
		}

		public Euler ViewOrientation
		{
			get { return (Euler)GetValue(ViewOrientationProperty); }
			set { SetValue(ViewOrientationProperty, value); }
		}

		public EbsdEnvironment EbsdEnvironment
		{
			get { return (EbsdEnvironment)GetValue(EbsdEnvironmentProperty); }
			set { SetValue(EbsdEnvironmentProperty, value); }
		}

		public EbsdProjectionParameters ProjectionParameters
		{
			get { return (EbsdProjectionParameters)GetValue(ProjectionParametersProperty); }
			set { SetValue(ProjectionParametersProperty, value); }
		}

		public Reflector SelectedReflector
		{
			get { return (Reflector)GetValue(SelectedReflectorProperty); }
			set { SetValue(SelectedReflectorProperty, value); }
		}

		public Reflector HoveredReflector
		{
			get { return (Reflector)GetValue(HoveredReflectorProperty); }
		}

		public ReflectorShowType ShowReflectors
		{
			get { return (ReflectorShowType)GetValue(ShowReflectorsProperty); }
			set { SetValue(ShowReflectorsProperty, value); }
		}

		public Brush PhaseColor
		{
			get { return (Brush)GetValue(PhaseColorProperty); }
			set { SetValue(PhaseColorProperty, value); }
		}

		public int NumberOfReflectors
		{
			get { return (int)GetValue(NumberOfReflectorsProperty); }
			set { SetValue(NumberOfReflectorsProperty, value); }
		}

		public bool CanMoveViewOrientation
		{
			get { return (bool)GetValue(CanMoveViewOrientationProperty); }
			set { SetValue(CanMoveViewOrientationProperty, value); }
		}

		public bool UsePerspective
		{
			get { return (bool)GetValue(UsePerspectiveProperty); }
			set { SetValue(UsePerspectiveProperty, value); }
		}

		public bool ShowUnitCell
		{
			get { return (bool)GetValue(ShowUnitCellProperty); }
			set { SetValue(ShowUnitCellProperty, value); }
		}

		public bool CanSelectReflector
		{
			get { return (bool)GetValue(CanSelectReflectorProperty); }
			set { SetValue(CanSelectReflectorProperty, value); }
		}

		public bool CanChangePhaseColor
		{
			get { return (bool)GetValue(CanChangePhaseColorProperty); }
			set { SetValue(CanChangePhaseColorProperty, value); }
		}

		public bool CanChangeNumberOfReflectors
		{
			get { return (bool)GetValue(CanChangeNumberOfReflectorsProperty); }
			set { SetValue(CanChangeNumberOfReflectorsProperty, value); }
		}

		public bool CanChangeAccVoltage
		{
			get { return (bool)GetValue(CanChangeAccVoltageProperty); }
			set { SetValue(CanChangeAccVoltageProperty, value); }
		}

		public bool Show3DView
		{
			get { return (bool)GetValue(Show3DViewProperty); }
			set { SetValue(Show3DViewProperty, value); }
		}

		public bool ShowDetails
		{
			get { return (bool)GetValue(ShowDetailsProperty); }
			set { SetValue(ShowDetailsProperty, value); }
		}

		public bool ShowReflectorList
		{
			get { return (bool)GetValue(ShowReflectorListProperty); }
			set { SetValue(ShowReflectorListProperty, value); }
		}

		public bool HideTabs
		{
			get { return (bool)GetValue(HideTabsProperty); }
			set { SetValue(HideTabsProperty, value); }
		}

		public bool ShowStatusBar
		{
			get { return (bool)GetValue(ShowStatusBarProperty); }
			set { SetValue(ShowStatusBarProperty, value); }
		}

		public Brush HoveredReflectorBrush
		{
			get { return (Brush)GetValue(HoveredReflectorBrushProperty); }
			set { SetValue(HoveredReflectorBrushProperty, value); }
		}

		public Brush SelectedReflectorBrush
		{
			get { return (Brush)GetValue(SelectedReflectorBrushProperty); }
			set { SetValue(SelectedReflectorBrushProperty, value); }
		}

		public bool Show4DigitIndices
		{
			get { return (bool)GetValue(Show4DigitIndicesProperty); }
			set { SetValue(Show4DigitIndicesProperty, value); }
		}

		public string AssociatedSpectrumTitle
		{
			get { return (string)GetValue(AssociatedSpectrumTitleProperty); }
			set { SetValue(AssociatedSpectrumTitleProperty, value); }
		}

		public SpectrumView AssociatedSpectrum
		{
			get { return (SpectrumView)GetValue(AssociatedSpectrumProperty); }
			set { SetValue(AssociatedSpectrumProperty, value); }
		}

		public bool ShowAssociatedSpectrum
		{
			get { return (bool)GetValue(ShowAssociatedSpectrumProperty); }
			set { SetValue(ShowAssociatedSpectrumProperty, value); }
		}

		public string AdditionalInfoTitle
		{
			get { return (string)GetValue(AdditionalInfoTitleProperty); }
			set { SetValue(AdditionalInfoTitleProperty, value); }
		}

		public FrameworkElement AdditionalInfoView
		{
			get { return (FrameworkElement)GetValue(AdditionalInfoViewProperty); }
			set { SetValue(AdditionalInfoViewProperty, value); }
		}

		public bool ShowAdditionalInfo
		{
			get { return (bool)GetValue(ShowAdditionalInfoProperty); }
			set { SetValue(ShowAdditionalInfoProperty, value); }
		}

		/// <summary>
		/// Static change callback for every tab-visibility flag, forwarding to the instance's
		/// ShowChanged.
		/// </summary>
		private static void OnShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
		{
			var pv = d as PhaseViewer;
			if (pv != null)
				pv.ShowChanged();
		}

		/// <summary>
		/// Static change callback for both NumberOfReflectors and PhaseForAcquisition.
		/// </summary>
		private static void OnNumberOfReflectorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
		{
			var pv = d as PhaseViewer;
			if (pv != null)
				pv.CorrectNumberOfReflectorsValue();
		}

		/// <summary>
		/// Builds the bound collections, loads the XAML, then runs both corrections once, because
		/// default property values never raise change callbacks and the tabs would otherwise keep
		/// their XAML state.
		/// </summary>
		public PhaseViewer()
		{
			reflectorDisplayTypes = new ReadOnlyObservableCollection<string>(new ObservableCollection<string> 
			{
				Properties.Resources.ReflectorDisplayTypeNone,
				Properties.Resources.ReflectorDisplayTypeSolid,
				Properties.Resources.ReflectorDisplayTypeEdgeLines,
				Properties.Resources.ReflectorDisplayTypeCenterLine
			});

			standardAccVoltages = new ReadOnlyObservableCollection<double>(new ObservableCollection<double>
			{
				5,
				10,
				15,
				20,
				25,
				30,
				50
			});

			InitializeComponent();
			CorrectNumberOfReflectorsValue();

			// Must run after InitializeComponent, since ShowChanged uses the named tab elements
			// that it creates.
			ShowChanged();
		}

		/// <summary>
		/// Two states exist: tabControl sits in tabBorder, or one tab's content is in tabBorder and
		/// the TabItem is empty. The selected index and the border child are captured first so an
		/// element moved out earlier can be returned to its own tab before the layout is rebuilt.
		/// </summary>
		void ShowChanged()
		{
			int prevIndex = tabControl.SelectedIndex;
			UIElement prevElement = tabBorder.Child;
			// Filled in tab order: 3D view, details, reflectors, additional info, spectrum.
			var visibleTabItems = new List<TabItem>();

			if (Show3DView)
			{
				phaseView3DTabItem.Visibility = Visibility.Visible;
				visibleTabItems.Add(phaseView3DTabItem);
			}
			else
			{
				phaseView3DTabItem.Visibility = Visibility.Collapsed;
			}

			if (ShowDetails)
			{
				phaseDetailsTabItem.Visibility = Visibility.Visible;
				visibleTabItems.Add(phaseDetailsTabItem);
			}
			else
			{
				phaseDetailsTabItem.Visibility = Visibility.Collapsed;
			}

			if (ShowReflectorList)
			{
				reflectorsTabItem.Visibility = Visibility.Visible;
				visibleTabItems.Add(reflectorsTabItem);
			}
			else
			{
				reflectorsTabItem.Visibility = Visibility.Collapsed;
			}

			if (ShowAdditionalInfo)
			{
				additionalInfoTabItem.Visibility = Visibility.Visible;
				visibleTabItems.Add(additionalInfoTabItem);
			}
			else
			{
				additionalInfoTabItem.Visibility = Visibility.Collapsed;
			}

			if (ShowAssociatedSpectrum)
			{
				associatedSpectrumTabItem.Visibility = Visibility.Visible;
				visibleTabItems.Add(associatedSpectrumTabItem);
			}
			else
			{
				associatedSpectrumTabItem.Visibility = Visibility.Collapsed;
			}

			// When no tab is visible, the selection and the border child are left as they are.
			if (visibleTabItems.Count > 0)
			{
				// Selects the first visible tab if nothing is selected or the selected tab has
				// just been collapsed, so that prevIndex on the next call refers to a visible tab.
				if (tabControl.SelectedIndex == -1 || ((TabItem)tabControl.SelectedItem).Visibility != Visibility.Visible)
					tabControl.SelectedItem = visibleTabItems[0];

				if (visibleTabItems.Count == 1 && HideTabs)
				{
					//Only one tab is visible, so no sense in showing the tab panel
					if (tabBorder.Child != tabControl && prevIndex > -1)
					{
						tabBorder.Child = tabControl;
						((TabItem)tabControl.Items[prevIndex]).Content = prevElement;
					}
					// The content must be removed from the TabItem before it becomes tabBorder's
					// child, because a WPF element can have only one parent; content that is not a
					// UIElement, or null, is left in the tab.
					var newChild = visibleTabItems[0].Content as UIElement;
					if (newChild != null)
					{
						visibleTabItems[0].Content = null;
						tabBorder.Child = newChild;
					}
				}
				else if (tabBorder.Child != tabControl && prevIndex > -1)
				{
					// Example: only the 3D tab was shown unwrapped, so prevIndex is 0 and
					// prevElement is the 3D content. ShowDetails then becomes true and two tabs
					// are visible, so tabControl is put back in the border and tab 0 gets its
					// content again.
					tabBorder.Child = tabControl;
					((TabItem)tabControl.Items[prevIndex]).Content = prevElement;
				}
			}
		}

		/// <summary>
		/// Applies only when a phase is present and the user may change the count.
		/// </summary>
		void CorrectNumberOfReflectorsValue()
		{
			if (PhaseForAcquisition != null && CanChangeNumberOfReflectors)
			{
				// The replacement count comes from the current count together with the phase's
				// reflectors and reflector families.
				var newValue = PhaseBase.GetReflectorCutoffOnFamilyBoundary(NumberOfReflectors, PhaseForAcquisition.Phase.Reflectors, PhaseForAcquisition.Phase.ReflectorFamilies);
				// Writing NumberOfReflectors re-enters this method through its change callback, so
				// the value is written only when it differs; the recursion ends on the call where
				// the computed value matches the current one.
				if (newValue != NumberOfReflectors)
				{
					NumberOfReflectors = newValue;
				}
			}
		}

		/// <summary>
		/// Keeps the selected reflector visible whenever the list selection changes.
		/// </summary>
		void ReflectorListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ReflectorListView.ScrollIntoView(ReflectorListView.SelectedItem);
		}

		/// <summary>
		/// Resets the details view to the top each time it loads.
		/// </summary>
		void PhaseDetailsScrollViewer_Loaded(object sender, RoutedEventArgs e)
		{
			PhaseDetailsScrollViewer.ScrollToVerticalOffset(0);
		}

		public ReadOnlyObservableCollection<string> ReflectorDisplayTypes
		{
			get { return reflectorDisplayTypes; }
		}

		public ReadOnlyObservableCollection<double> StandardAccVoltages
		{
			get { return standardAccVoltages; }
		}

		/// <summary>
		/// WPF can raise Loaded more than once for the same element, for example when it is moved
		/// in the visual tree. Without the flag, each column would receive duplicate width
		/// handlers.
		/// </summary>
		void ListView_Loaded(object sender, RoutedEventArgs e)
		{
			if (loaded)
			{
				Log.Info("ListView loaded multiple times");
				return;
			}

			loaded = true;
			RegisterEvents();
		}

		/// <summary>
		/// Detaching is required because DependencyPropertyDescriptor.AddValueChanged holds a
		/// strong reference to the handler, which would keep this control alive through its
		/// columns.
		/// </summary>
		void ListView_Unloaded(object sender, RoutedEventArgs e)
		{
			if (!loaded)
				return;

			UnregisterEvents();
			loaded = false;
		}

		/// <summary>
		/// Only columns already in the GridView at load time are watched; a view that is not a
		/// GridView gets no handlers.
		/// </summary>
		void RegisterEvents()
		{
			var gridView = ReflectorListView.View as GridView;
			if (gridView != null)
			{
				foreach (var col in gridView.Columns)
				{
					DependencyPropertyDescriptor.FromProperty(GridViewColumn.WidthProperty, typeof(GridViewColumn))
						.AddValueChanged(col, GridColumnWidthChanged);
				}
			}
		}

		/// <summary>
		/// Mirrors RegisterEvents over the same columns and must use the same handler instance so
		/// the removal matches.
		/// </summary>
		void UnregisterEvents()
		{
			var gridView = ReflectorListView.View as GridView;
			if (gridView != null)
			{
				foreach (var col in gridView.Columns)
				{
					DependencyPropertyDescriptor.FromProperty(GridViewColumn.WidthProperty, typeof(GridViewColumn))
						.RemoveValueChanged(col, GridColumnWidthChanged);
				}
			}
		}

		/// <summary>
		/// Clamps a column that was resized narrower. For example, with minColWidth 5, a drag to 2
		/// sets the width back to 5; that write raises this handler again, and 5 passes the check.
		/// An auto width is NaN, which never compares below the minimum, so auto-sized columns are
		/// left alone.
		/// </summary>
		void GridColumnWidthChanged(object sender, EventArgs e)
		{
			if (!loaded)
				return;

			var col = sender as GridViewColumn;
			if (col != null && col.Width < minColWidth)
			{
				col.Width = minColWidth;
			}
		}
	}
}
