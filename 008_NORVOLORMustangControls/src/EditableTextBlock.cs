/*
 * Shows a string in a read-only text block and swaps it for a text box on a double-click so the
 * user can edit it. Both template parts are looked up when the control loads and wired to mouse,
 * focus and key handlers. Return or losing focus ends editing without touching Text. Escape puts
 * back the value captured when editing began.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using NORVOLOR.Mustang.Controls.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    public class EditableTextBlock : Control
    {
        /// <summary>
        /// Registered to bind two-way by default, so a binding on Text writes back without an
        /// explicit Mode.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof (string), typeof (EditableTextBlock),
                                        new FrameworkPropertyMetadata(null,
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault));

        /// <summary>
        /// Text as it was when ShowTextBox ran; Escape restores it, then clears it.
        /// </summary>
        private string preEditTextValue;

        private TextBlock textBlock;
        private TextBox textBox;

        static EditableTextBlock()
        {
            // Points the control at its default style, which must supply a template with both
            // PART_ elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (EditableTextBlock),
                                                     new FrameworkPropertyMetadata(typeof (EditableTextBlock)));
        }

        public EditableTextBlock()
        {
            Loaded += OnLoaded;
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // In the designer no parts are looked up and no handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // The "as" casts give null for a missing or mistyped part, and the subscriptions below
            // then throw, so the template must provide both parts.
            textBlock = GetTemplateChild("PART_TextBlock") as TextBlock;

            textBox = GetTemplateChild("PART_TextBox") as TextBox;

            textBlock.MouseDown += OnTextBlockMouseDown;
            textBox.GotKeyboardFocus += OnTextBoxGotKeyboardFocus;
            textBox.GotFocus += OnTextBoxGotFocus;
            textBox.LostFocus += OnTextBoxLostFocus;

            // Passing true means Return and Escape still arrive after the text box has marked
            // KeyDown handled.
            AddHandler(KeyDownEvent, new RoutedEventHandler(OnKeyDown), true);
        }

        private void OnKeyDown(object sender, RoutedEventArgs e)
        {
            // The handler only has plain routed event args, so the key is read from the current
            // keyboard state.
            if (Keyboard.IsKeyDown(Key.Return))
            {
                e.Handled = true;
                HideTextBox();
            }
            else if (Keyboard.IsKeyDown(Key.Escape))
            {
                // Escape while the text block is showing does nothing, so Text is not overwritten
                // with the cleared null value.
                if (!textBox.IsVisible)
                    return;

                e.Handled = true;
                Text = preEditTextValue;
                preEditTextValue = null;

                HideTextBox();
            }
        }

        private void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            textBox.SelectAll();
        }

        private void OnTextBlockMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the second click of a double-click starts editing; a third click has ClickCount
            // 3 and is ignored.
            if (e.ClickCount != 2)
                return;

            ShowTextBox();
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            HideTextBox();
        }

        void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            textBox.SelectAll();
        }

        private void ShowTextBox()
        {
            preEditTextValue = Text;

            textBlock.Visibility = Visibility.Collapsed;
            textBox.Visibility = Visibility.Visible;
            FocusHelper.FocusElement(textBox);
        }

        private void HideTextBox()
        {
            textBlock.Visibility = Visibility.Visible;
            textBox.Visibility = Visibility.Collapsed;
        }
    }
}
