/*
 * Backs a WPF control for one label shown on a spectrum. It exposes the label's text, confidence,
 * selection, user-defined and main-spectrum flags, weight and an offset as dependency properties
 * for its default style to bind to. Changing Weight rebuilds a read-only list of booleans that a
 * template can use to light up to MaxWeightIndicator marks. A class-wide command binding lets
 * ResetPositionCommand, routed to any instance, move the label's Offset back to zero.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.Properties;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public class SpectrumLabelView : Control
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(SpectrumLabelView), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsUserDefinedProperty = DependencyProperty.Register("IsUserDefined", typeof(bool), typeof(SpectrumLabelView));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SpectrumLabelView));

        public static readonly DependencyProperty ConfidenceProperty = DependencyProperty.Register("Confidence", typeof(SpectrumLabelConfidence), typeof(SpectrumLabelView));

        /// <summary>
        /// The change callback is what keeps WeightIndicator in step with Weight. It does not run
        /// for the default weight of zero, so until Weight first changes the indicator shows the
        /// metadata default.
        /// </summary>
        public static readonly DependencyProperty WeightProperty = DependencyProperty.Register("Weight", typeof(int), typeof(SpectrumLabelView), new PropertyMetadata(OnWeightChanged));

        /// <summary>
        /// The key is kept separately so that only this class can write the value. The metadata
        /// default is an all-false array of three entries, one per possible mark.
        /// </summary>
        public static readonly DependencyPropertyKey WeightIndicatorKey = DependencyProperty.RegisterReadOnly("WeightIndicator", typeof(IList<bool>), typeof(SpectrumLabelView), new PropertyMetadata(new bool[3]));

        public static readonly DependencyProperty WeightIndicatorProperty = WeightIndicatorKey.DependencyProperty;

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(Vector), typeof(SpectrumLabelView));

        public static readonly DependencyProperty IsFromMainSpectrumProperty =
            DependencyProperty.Register("IsFromMainSpectrum", typeof(bool), typeof(SpectrumLabelView), new FrameworkPropertyMetadata(true));
        
        /// <summary>
        /// The display text is read from the resources, so it can be localized.
        /// </summary>
        public static readonly RoutedUICommand ResetPositionCommand = new RoutedUICommand(NORVOLOR.Mustang.Controls.Properties.Resources.SpectrumLabelViewResetPosition, "ResetPosition", typeof(SpectrumLabelView));

        public const int MaxWeightIndicator = 3;

        static SpectrumLabelView()
        {
            // Points the default style lookup at this type, so the control picks up its theme
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpectrumLabelView), new FrameworkPropertyMetadata(typeof(SpectrumLabelView)));

            // Registered once for the class, so every instance handles the command without a
            // binding of its own.
            CommandManager.RegisterClassCommandBinding(typeof(SpectrumLabelView), new CommandBinding(ResetPositionCommand, ExecuteResetPositionCommand, CanExecuteResetPositionCommand));
        }

        private static void OnWeightChanged(object sender, DependencyPropertyChangedEventArgs ea)
        {
            var view = sender as SpectrumLabelView;
            view?.OnWeightChanged();
        }

        /// <summary>
        /// Builds a fresh array on each change and fills it from the front, one true per unit of
        /// weight. For example, Weight 2 gives [true, true, false]. Zero or a negative weight gives
        /// all false, and any weight of 3 or more gives all true. Assigning a new array, rather
        /// than editing the old one, makes bound templates see a changed value.
        /// </summary>
        private void OnWeightChanged()
        {
            var indications = new bool[MaxWeightIndicator];
            for (int i = 0; i < MaxWeightIndicator; i++)
            {
                indications[i] = Weight > i;
            }
            WeightIndicator = indications;
        }
        
        /// <summary>
        /// The reset is always allowed, and marking the event handled stops the query from routing
        /// further.
        /// </summary>
        private static void CanExecuteResetPositionCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private static void ExecuteResetPositionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The sender is the element the class binding fired on, which is normally a
            // SpectrumLabelView.
            var view = sender as SpectrumLabelView;
            if (view == null)
            {
                return;
            }
            view.ResetPosition();
            e.Handled = true;
        }

        public void ResetPosition()
        {
            // default(Vector) is (0, 0), which places the label with no offset.
            Offset = default(Vector);
        }

        public bool IsFromMainSpectrum
        {
            get
            {
                return (bool)GetValue(IsFromMainSpectrumProperty);
            }
            set
            {
                SetValue(IsFromMainSpectrumProperty, value);
            }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsUserDefined
        {
            get { return (bool)GetValue(IsUserDefinedProperty); }
            set { SetValue(IsUserDefinedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public SpectrumLabelConfidence Confidence
        {
            get { return (SpectrumLabelConfidence)GetValue(ConfidenceProperty); }
            set { SetValue(ConfidenceProperty, value); }
        }

        public int Weight
        {
            get { return (int)GetValue(WeightProperty); }
            set { SetValue(WeightProperty, value); }
        }

        public IList<bool> WeightIndicator
        {
            get { return (IList<bool>)GetValue(WeightIndicatorProperty); }
            // Writing through the key keeps this property read-only to outside callers.
            private set { SetValue(WeightIndicatorKey, value); }
        }

        public Vector Offset
        {
            get { return (Vector)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
    }

}
