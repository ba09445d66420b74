/*
 * Shows a string that the user can edit in place and reports how each edit ended. A single left
 * click on a control that is already selected starts a one-shot timer set to the system
 * double-click time. If no second click cancels it first, edit mode starts on the UI thread.
 * IsInEditMode both reports and drives the mode, and the switch methods guard against the re-entry
 * that its change callback causes. Leaving edit mode raises EditAborted when the value was
 * restored or left unchanged, and EditAccepted otherwise.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using NORVOLOR.Mustang.Controls.Utilities;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    public class EditableTextBlock2 : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof (string), typeof (EditableTextBlock2),
                                        new FrameworkPropertyMetadata(null,
                                                                      FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsInEditModeProperty =
           DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(EditableTextBlock2),
                                       new FrameworkPropertyMetadata(false,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                     IsInEditModePropertyChanged));

        public static readonly DependencyProperty IsSelectedProperty =
           DependencyProperty.Register("IsSelected", typeof(bool), typeof(EditableTextBlock2),
                                       new FrameworkPropertyMetadata(false,
                                                                     FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private TextBlock textBlock;
        private TextBox textBox;
        /// <summary>
        /// Text captured on entering edit mode, used to undo and to decide which event is raised.
        /// </summary>
        private string originalValue;
        /// <summary>
        /// Set during a switch so that the IsInEditMode callback fired from inside it returns at
        /// once.
        /// </summary>
        private bool switchInProgress;
        /// <summary>
        /// Fires on a thread-pool thread; created on Loaded and disposed on Unloaded.
        /// </summary>
        private Timer countDownToEditModeTimer;

        public event EventHandler EditAborted;

        public event EventHandler EditAccepted;

        static EditableTextBlock2()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (EditableTextBlock2),
                                                     new FrameworkPropertyMetadata(typeof (EditableTextBlock2)));
        }

        public EditableTextBlock2()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Loaded can fire again after the control is re-attached, so any earlier timer is
            // disposed before a new one is made.
            if (countDownToEditModeTimer != null)
            {
                countDownToEditModeTimer.Dispose();
                countDownToEditModeTimer = null;
            }

            // No due time is given, so the timer stays idle until Change arms it.
            countDownToEditModeTimer = new Timer(CountDownToEditModeFired);

            textBlock = GetTemplateChild("PART_TextBlock") as TextBlock;

            textBox = GetTemplateChild("PART_TextBox") as TextBox;

            textBlock.MouseDown += OnTextBlockMouseDown;
            textBox.GotKeyboardFocus += OnTextBoxGotKeyboardFocus;
            textBox.GotFocus += OnTextBoxGotFocus;
            textBox.LostFocus += OnTextBoxLostFocus;

            AddHandler(KeyDownEvent, new RoutedEventHandler(OnKeyDown), true);
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (countDownToEditModeTimer != null)
            {
                countDownToEditModeTimer.Dispose();
                countDownToEditModeTimer = null;
            }
        }

        private void OnKeyDown(object sender, RoutedEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Return))
            {
                e.Handled = true;
                // Return keeps the edit unless the text box is flagged invalid, in which case the
                // original value is restored.
                SwitchToReadOnlyMode(IsTextBoxContentInvalid);
            }
            else if (Keyboard.IsKeyDown(Key.Escape))
            {
                e.Handled = true;
                SwitchToReadOnlyMode(true);
            }
        }

        private void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            textBox.SelectAll();
        }

        private void OnTextBlockMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A second click cancels the pending countdown, so a double-click never enters edit
            // mode by this path.
            if (e.ClickCount >= 2)
                countDownToEditModeTimer.Change(Timeout.Infinite, Timeout.Infinite);

            if (  e.ChangedButton == MouseButton.Left
               && e.ClickCount == 1
               && IsSelected
               )
            {
                // With a 500 ms double-click time, edit mode starts about 500 ms after the click
                // unless a second click cancels it first.
                countDownToEditModeTimer.Change(NativeMethods.GetDoubleClickTime(), Timeout.Infinite);
            }
        }


        void CountDownToEditModeFired(object state)
        {
            // The timer callback is off the UI thread, so the switch is queued to the dispatcher
            // rather than run here.
            Dispatcher.BeginInvoke(new Action(SwitchToEditMode));
        }

        private void SwitchToEditMode()
        {
            if (switchInProgress)
                return;

            if (textBox.Visibility == Visibility.Visible)
                return;

            switchInProgress = true;

            originalValue = Text;

            textBlock.Visibility = Visibility.Collapsed;
            textBox.Visibility = Visibility.Visible;
            FocusHelper.FocusElement(textBox);
            textBox.SelectAll();

            // This fires IsInEditModePropertyChanged, which calls back into SwitchToEditMode and
            // returns at the switchInProgress check.
            IsInEditMode = true;

            switchInProgress = false;
        }

        private void SwitchToReadOnlyMode(bool restoreOriginalValue)
        {
            if (switchInProgress)
                return;

            if (textBlock.Visibility == Visibility.Visible)
                return;

            switchInProgress = true;

            textBox.Visibility = Visibility.Collapsed;
            textBlock.Visibility = Visibility.Visible;

            // Check the change before an optional restore takes place.
            bool wasChanged = Text != originalValue;

            if (restoreOriginalValue)
                Text = originalValue;

            IsInEditMode = false;

            // With an original value of "a": Return with "a" raises EditAborted, Return with a
            // valid "b" raises EditAccepted, and Escape raises EditAborted after restoring "a".
            if (restoreOriginalValue || !wasChanged)
                EditAborted?.Invoke(this, EventArgs.Empty);
            else
                EditAccepted?.Invoke(this, EventArgs.Empty);

            switchInProgress = false;
        }

        /// <summary>
        /// Any non-null ToolTip on the text box counts as invalid content.
        /// </summary>
        private bool IsTextBoxContentInvalid { get { return textBox.ToolTip != null; } }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            SwitchToReadOnlyMode(IsTextBoxContentInvalid);
        }

        void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            textBox.SelectAll();
        }

        private static void IsInEditModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditableTextBlock2 self = d as EditableTextBlock2;
            if (self == null)
                return;

            // Setting IsInEditMode to false from outside leaves edit mode with the original value
            // restored, which counts as an abort.
            if ((bool)e.NewValue)
                self.SwitchToEditMode();
            else
                self.SwitchToReadOnlyMode(true);
        }

        static class NativeMethods
        {
            /// <summary>
            /// Returns the system double-click interval in milliseconds.
            /// </summary>
            [DllImport("user32.dll")]
            public static extern UInt32 GetDoubleClickTime();
        }
    }
}
