/*
 * Shows a palette of brushes in a combo box and keeps the selected item and the ColorSelection
 * dependency property in step in both directions. The palette is built into colorList from either
 * ColorConstants.DefaultColors or DefaultBrushes, followed by one editable user-defined entry and
 * optional gradients, white and black, and is handed to ItemsSource as a fresh copy. Writing
 * ColorSelection selects the first palette entry with the same colour or gradient, or otherwise
 * writes the value into the user-defined entry. Picking the user-defined entry with the mouse
 * opens a ColorDialog after the drop-down closes, and the dialog's result flows back through
 * ColorSelection.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.ColorSelection;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// ComboBox for the selection of colours
    /// </summary>
    public partial class ColorComboBox : ComboBox
    {
        /// <summary>
        /// The single editable palette entry. GenerateColorList always sets it to
        /// initialUserDefinedItem, so values written into it by ColorSelectionChanged survive a
        /// rebuild of the list.
        /// </summary>
        private ColorListItem userDefinedItem;
        /// <summary>
        /// Cleared on each left-button press and set on each release, so OnDropDownClosed opens the
        /// dialog only when the last left-button event the control saw was a release.
        /// </summary>
        private bool mouseClickedWithinControl;
        /// <summary>
        /// Shares the DefaultBrushes change callback, so turning gradient support on or off
        /// rebuilds the whole palette.
        /// </summary>
        public static readonly DependencyProperty SupportGradientColoursProperty = DependencyProperty.Register("SupportGradientColours",
            typeof(System.Boolean), typeof(ColorComboBox), new FrameworkPropertyMetadata(false, OnDefaultBrushesChanged));
        public static readonly DependencyProperty ColorSelectionProperty = DependencyProperty.Register("ColorSelection",
            typeof(ColorListItem), typeof(ColorComboBox), new FrameworkPropertyMetadata(OnColorSelectionChanged));
        public static readonly DependencyProperty DefaultBrushesProperty = DependencyProperty.Register("DefaultBrushes",
            typeof(ReadOnlyCollection<Brush>), typeof(ColorComboBox), new FrameworkPropertyMetadata(OnDefaultBrushesChanged));
        public static readonly DependencyProperty AddWhiteColorProperty = DependencyProperty.Register("AddWhiteColor",
            typeof(bool), typeof(ColorComboBox), new FrameworkPropertyMetadata(false, OnAddWhiteColorPropertyChanged));
        public static readonly DependencyProperty AddBlackColorProperty = DependencyProperty.Register("AddBlackColor",
            typeof(bool), typeof(ColorComboBox), new FrameworkPropertyMetadata(false, OnAddBlackColorPropertyChanged));
        /// <summary>
        /// The registered name is spelled ColourSelected, matching the CLR event wrapper below
        /// rather than the field name.
        /// </summary>
        public static readonly RoutedEvent ColorSelectedEvent = EventManager.RegisterRoutedEvent("ColourSelected",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorComboBox));

        /// <summary>
        /// Per-instance starting value of the user-defined entry; every rebuild puts this same
        /// object back into the list.
        /// </summary>
        private readonly ColorListItem initialUserDefinedItem = new ColorListItem(new SolidColorBrush(Color.FromRgb(0, 182, 255)), true, "");

        /// <summary>
        /// Working palette. GenerateColorList only appends to it, so any rebuild after construction
        /// must clear it first, as DefaultBrushesChanged does.
        /// </summary>
        private List<ColorListItem> colorList = new List<ColorListItem>();

        public ColorComboBox()
        {
            // Generate the colour list, using all basic colours
            GenerateColorList();

            // The palette is generated before InitializeComponent, while the dependency properties
            // still hold their registered defaults (null and false), so this first build uses
            // ColorConstants.DefaultColors. Values set afterwards reach the list through the
            // change callbacks, which rebuild it.
            InitializeComponent();

            // Call this routine to ensure anything being shown was selected by the user
            ColorSelectionChanged();
        }

        /// <summary>
        /// Generate the colour list, using all basic colours and adding white / black colours if required
        /// </summary>
        private void GenerateColorList()
        {
            // Entries are added as base colours, then the user-defined entry, then gradients,
            // white and black. The first-match search in ColorSelectionChanged follows this order,
            // so a base colour is chosen over a later white or black entry of the same colour.
            if (DefaultBrushes == null)
            {
                foreach (ColorListItem item in ColorConstants.DefaultColors)
                {
                    colorList.Add(item);
                }

                userDefinedItem = initialUserDefinedItem;
                colorList.Add(userDefinedItem);
            }
            else
            {
                foreach (var brush in DefaultBrushes)
                {
                    colorList.Add(new ColorListItem(brush, false, ""));
                }

                userDefinedItem = initialUserDefinedItem;
                colorList.Add(userDefinedItem);

                // Re-selects the current ColorSelection against the rebuilt list; it returns at
                // once when nothing has been selected yet.
                ColorSelectionChanged();
            }

            if (SupportGradientColours)
            {
                AddGradientsToColorList();
            }

            if (AddWhiteColor)
            {
                colorList.Add(new ColorListItem(Brushes.White, false, ""));
            }

            if (AddBlackColor)
            {
                colorList.Add(new ColorListItem(Brushes.Black, false, ""));
            }

            // A new collection is built every time, so later direct changes to colorList do not
            // show until ItemsSource is assigned again. The white and black handlers rebuild the
            // list for this reason.
            this.ItemsSource = new ObservableCollection<ColorListItem>(colorList);
        }

        /// <summary>
        /// Appends three named linear gradients, each using the brush's default start and end
        /// points. Repeated offsets in the first one give hard edges: AliceBlue from 0.0 to 0.4,
        /// Orange from 0.4 to 0.8, PeachPuff from 0.8 to 1.0.
        /// </summary>
        private void AddGradientsToColorList()
        {
            LinearGradientBrush gradient1 = new LinearGradientBrush();
            gradient1.GradientStops.Add(new GradientStop(Colors.AliceBlue, 0.0));
            gradient1.GradientStops.Add(new GradientStop(Colors.AliceBlue, 0.4));
            gradient1.GradientStops.Add(new GradientStop(Colors.Orange, 0.4));
            gradient1.GradientStops.Add(new GradientStop(Colors.Orange, 0.8));
            gradient1.GradientStops.Add(new GradientStop(Colors.PeachPuff, 0.8));
            gradient1.GradientStops.Add(new GradientStop(Colors.PeachPuff, 1.0));
            colorList.Add(new ColorListItem(gradient1, true, "Gradient 1"));

            LinearGradientBrush gradient2 = new LinearGradientBrush();
            gradient2.GradientStops.Add(new GradientStop(Colors.PaleGreen, 0.0));
            gradient2.GradientStops.Add(new GradientStop(Colors.PaleTurquoise, 0.8));
            gradient2.GradientStops.Add(new GradientStop(Colors.PaleVioletRed, 1.0));
            colorList.Add(new ColorListItem(gradient2, true, "Gradient 2"));

            LinearGradientBrush gradient3 = new LinearGradientBrush();
            gradient3.GradientStops.Add(new GradientStop(Colors.AliceBlue, 0.0));
            gradient3.GradientStops.Add(new GradientStop(Colors.Orchid, 0.3));
            gradient3.GradientStops.Add(new GradientStop(Colors.Olive, 0.5));
            gradient3.GradientStops.Add(new GradientStop(Colors.Orange, 0.7));
            gradient3.GradientStops.Add(new GradientStop(Colors.Navy, 0.9));
            gradient3.GradientStops.Add(new GradientStop(Colors.PeachPuff, 1.0));
            colorList.Add(new ColorListItem(gradient3, true, "Gradient 3"));
        }

        /// <summary>
        /// Shared rebuild path for DefaultBrushes, SupportGradientColours, AddWhiteColor and
        /// AddBlackColor changes; clearing first keeps GenerateColorList from appending a second
        /// copy of every entry.
        /// </summary>
        private void DefaultBrushesChanged()
        {
            // Regenerate the colour list
            colorList.Clear();
            GenerateColorList();
        }

        /// <summary>
        /// The selected color changed
        /// </summary>
        private void ColorSelectionChanged()
        {
            if (ColorSelection == null)
            {
                return;
            }

            ColorListItem matchingItem = null;

            // Which combo box item should now be selected?
            // Find a colour that matches and doesn't have a special brush
            var selectedSolidColorBrush = this.ColorSelection.Brush as SolidColorBrush;
            // Solid brushes match by Color value, not by instance, so a newly created
            // SolidColorBrush with the same colour still selects the existing palette entry. The
            // first equal entry in list order wins.
            if (selectedSolidColorBrush != null)
            {
                Color selectedColor = (this.ColorSelection.Brush as SolidColorBrush).Color;
                foreach (var item in colorList)
                {
                    SolidColorBrush itemBrush = item.Brush as SolidColorBrush;
                    if (itemBrush != null)
                    {
                        if (selectedColor == itemBrush.Color)
                        {
                            matchingItem = item;
                            break;
                        }
                    }
                }
            }
            else
            {
                //check for the gradient types as well
                var selectedGradientBrush = this.ColorSelection.Brush as LinearGradientBrush;
                foreach (var item in colorList)
                {
                    var itemGradientBrush = item.Brush as LinearGradientBrush;
                    // Gradients match by structure: the stop counts must be equal, and then stops
                    // are compared pairwise in order by colour and offset, so a separately built
                    // copy of a palette gradient still finds its entry.
                    if (itemGradientBrush != null && selectedGradientBrush != null)
                    {
                        //compare gradient stops
                        bool isAMatch = false;
                        if (selectedGradientBrush.GradientStops.Count == itemGradientBrush.GradientStops.Count)
                        {
                            isAMatch = true;
                            for (int counter = 0; counter < selectedGradientBrush.GradientStops.Count - 1; counter++)
                            {
                                if ((selectedGradientBrush.GradientStops[counter].Color != itemGradientBrush.GradientStops[counter].Color) ||
                                    (selectedGradientBrush.GradientStops[counter].Offset != itemGradientBrush.GradientStops[counter].Offset))
                                {
                                    isAMatch = false;
                                    break;
                                }
                            }
                        }

                        if (isAMatch)
                        {
                            matchingItem = item;
                            break;
                        }
                    }
                    else
                    {
                        //compare the actual brush itself
                        if (item.Brush == this.ColorSelection.Brush)
                        {
                            // Reached for any pairing in which either brush is not a
                            // LinearGradientBrush, such as a solid palette entry against a
                            // gradient selection; such brushes match only the very same instance.
                            matchingItem = item;
                            break;
                        }
                    }
                }
            }

            // Now, if we didn't find a match, that means the selected color must be the user-defined.
            // Override the user-defined entry with the currently selected value.
            if (matchingItem == null)
            {
                // No palette entry matched, so the selection becomes the user-defined entry, which
                // takes over the brush and the hue, saturation and brightness values.
                userDefinedItem.Brush = this.ColorSelection.Brush;
                userDefinedItem.HueValue = this.ColorSelection.HueValue;
                userDefinedItem.Saturation = this.ColorSelection.Saturation;
                userDefinedItem.Brightness = this.ColorSelection.Brightness;

                // colorList always holds at least userDefinedItem, so index 0 exists. When the
                // selection actually changes, OnSelectionChanged writes ColorSelection back and
                // raises ColourSelected, so this method can run again before it returns.
                this.SelectedItem = colorList[0]; // Force a data-bind refresh
                this.SelectedItem = userDefinedItem;
                // A fresh collection makes the items render again, because the user-defined entry
                // was changed in place rather than replaced.
                this.ItemsSource = new ObservableCollection<ColorListItem>(colorList);
            }
            else
            {
                this.SelectedItem = matchingItem;
            }
        }

        /// <summary>
        /// User selected a new color
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);

            // Did we get here because someone clicked on the user-defined selection?
            if (this.SelectedItem == userDefinedItem && mouseClickedWithinControl)
            {
                // Note: We have to delay before opening the ColorDialog, because the first DropDownClosed
                // event doesn't seem to fully close before we show our dialog.  We dispatch the opening
                // of the dialog to happen later.
                ColorDialog dlg = new ColorDialog();
                // Only a solid user-defined brush opens the dialog; a gradient or other brush
                // stored there by ColorSelectionChanged leaves the drop-down closed with no
                // dialog.
                var userDefinedSolidColourBrush = userDefinedItem.Brush as SolidColorBrush;
                if (userDefinedSolidColourBrush != null)
                {
                    dlg.HueValue = userDefinedItem.HueValue;
                    dlg.Color = userDefinedSolidColourBrush.Color;
                    // Hue and colour are always seeded from the user-defined entry; saturation and
                    // brightness are passed only in HSB mode.
                    dlg.UseHSBColorEditing = UseHSBColorEditing;
                    if (dlg.UseHSBColorEditing)
                    {
                        dlg.SaturationValue = userDefinedItem.Saturation;
                        dlg.BrightnessValue = userDefinedItem.Brightness;
                    }

                    // Assign owner to dialog
                    for (int i = 0; i < Application.Current.Windows.Count; i++)
                    {
                        // The first active application window becomes the owner; if no window is
                        // active, the dialog is shown without an owner.
                        if (Application.Current.Windows[i].IsActive)
                        {
                            dlg.Owner = Application.Current.Windows[i];
                            break;
                        }
                    }

                    Dispatcher.BeginInvoke((Action)(() => ShowColorDialog(dlg)));
                }
            }
        }

        private void ShowColorDialog(ColorDialog dlg)
        {
            // ShowDialog returns a nullable bool, and only an explicit true applies the result, so
            // Cancel or closing the dialog leaves the selection unchanged.
            var retVal = dlg.ShowDialog();
            if (retVal == true)
            {
                // Setting ColorSelection runs ColorSelectionChanged, which either selects a
                // matching palette entry or stores the colour in the user-defined entry. Only the
                // colour and hue are passed on here, not the dialog's saturation or brightness.
                this.ColorSelection = new ColorListItem(new SolidColorBrush(dlg.Color), dlg.HueValue);
                RoutedEventArgs eventArg = new RoutedEventArgs(ColorSelectedEvent);
                this.RaiseEvent(eventArg);
            }
        }
        /// <summary>
        /// A color selection has been made, notify all interested parties
        /// </summary>
        public event RoutedEventHandler ColourSelected
        {
            add { AddHandler(ColorSelectedEvent, value); }
            remove { RemoveHandler(ColorSelectedEvent, value); }
        }
        /// <summary>
        ///     Whether to support Gradient colours or not
        /// </summary>
        public bool SupportGradientColours
        {
            get { return (bool)GetValue(SupportGradientColoursProperty); }
            set { SetValue(SupportGradientColoursProperty, value); }
        }

        /// <summary>
        ///     What color is currently selected?
        /// </summary>
        public ColorListItem ColorSelection
        {
            get { return (ColorListItem)GetValue(ColorSelectionProperty); }
            set { SetValue(ColorSelectionProperty, value); }
        }

        /// <summary>
        /// Dependency property callbacks run only when the stored value changes, so assigning the
        /// same ColorListItem instance again does nothing.
        /// </summary>
        private static void OnColorSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
        {
            var self = d as ColorComboBox;
            if (self != null)
            {
                self.ColorSelectionChanged();
            }
        }

        /// <summary>
        /// If set, colors will be limited to just these in the combo box.
        /// </summary>
        public ReadOnlyCollection<Brush> DefaultBrushes
        {
            get { return (ReadOnlyCollection<Brush>)GetValue(DefaultBrushesProperty); }
            set { SetValue(DefaultBrushesProperty, value); }
        }

        public bool AddWhiteColor
        {
            get { return (bool)GetValue(AddWhiteColorProperty); }
            set { SetValue(AddWhiteColorProperty, value); }
        }

        public bool AddBlackColor
        {
            get { return (bool)GetValue(AddBlackColorProperty); }
            set { SetValue(AddBlackColorProperty, value); }
        }

        public bool UseHSBColorEditing
        {
            get { return (bool)GetValue(UseHSBColorEditingProperty); }
            set { SetValue(UseHSBColorEditingProperty, value); }
        }

        private static void OnDefaultBrushesChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
        {
            var self = d as ColorComboBox;
            if (self != null)
            {
                self.DefaultBrushesChanged();
            }
        }

        private static void OnAddWhiteColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
        {
            var self = d as ColorComboBox;
            if (self != null)
            {
                // Only a change to true rebuilds the list; setting false removes nothing until the
                // next rebuild.
                if ((bool)ea.NewValue == true)
                {
                    self.DefaultBrushesChanged();
                }
            }
        }

        /// <summary>
        /// Handled as for white: a change to false leaves an existing black entry in place until
        /// something else rebuilds the list.
        /// </summary>
        private static void OnAddBlackColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs ea)
        {
            var self = d as ColorComboBox;
            if (self != null)
            {
                if ((bool)ea.NewValue == true)
                {
                    self.DefaultBrushesChanged();
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            mouseClickedWithinControl = false;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            mouseClickedWithinControl = true;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // SelectedItem is written back as-is, so a cleared selection sets ColorSelection to
            // null, which ColorSelectionChanged ignores. ColourSelected is raised on every
            // selection change, including ones made from code.
            ColorSelection = this.SelectedItem as ColorListItem;

            RoutedEventArgs eventArg = new RoutedEventArgs(ColorSelectedEvent);
            this.RaiseEvent(eventArg);
        }

        public static readonly DependencyProperty UseHSBColorEditingProperty = DependencyProperty.Register("UseHSBColorEditing",
            typeof(bool), typeof(ColorComboBox), new FrameworkPropertyMetadata((bool)false,
            (d, args) => ((ColorComboBox)d).UseHSBColorEditing = (bool)args.NewValue));

    }
}
