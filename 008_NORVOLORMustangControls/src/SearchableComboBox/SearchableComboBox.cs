/*
 * Turns an editable ComboBox into a search box: text typed into the template's editable TextBox
 * filters Items through the SearchMethod predicate and opens the drop-down, while closing the
 * drop-down or leaving the control puts back the last real selection and its display text. A mode
 * field records whether the text came from typing, from a pick made while filtered, or from a
 * normal selection. The key, focus, text and selection handlers read and change that mode to
 * decide whether to filter, clear the filter or restore text. The ignoreTextChange flag suppresses
 * the TextChanged logic while the control rewrites the text itself.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;

namespace NORVOLOR.Mustang.Controls.SearchableComboBox
{
    public class SearchableComboBox : ComboBox
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SearchableComboBox));
        private TextBox textBox;
        /// <summary>
        /// Last non-null SelectedItem; it is restored when the text goes blank, when the drop-down
        /// closes after filtering, and when focus leaves.
        /// </summary>
        private object lastValidSelection;
        /// <summary>
        /// True while Items.Filter holds a search predicate; every place that clears the filter
        /// checks it, so Items.Refresh runs only when a filter was actually set.
        /// </summary>
        private bool isFiltered;
        /// <summary>
        /// Set by ComboBox_DropDownClosed when the text already matched the selection; the next
        /// SelectionChanged then clears it, refreshing Items first if the list is closed and an
        /// item is selected.
        /// </summary>
        private bool delayRefresh;
        /// <summary>
        /// Guards TargetTextBox_TextChanged against the TextChanged events the control raises while
        /// it sets SelectedItem or the text itself.
        /// </summary>
        private bool ignoreTextChange;
        private Mode mode;
        /// <summary>
        /// Keeps Loaded and OnApplyTemplate from adding the same ComboBox handlers twice.
        /// </summary>
        private bool eventsSubscribed;

        static SearchableComboBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchableComboBox), new FrameworkPropertyMetadata(typeof(SearchableComboBox)));
        }

        public SearchableComboBox()
        {
            Loaded += ComboBox_Loaded;
            Unloaded += ComboBox_Unloaded;
        }

        public static readonly DependencyProperty SearchMethodProperty = DependencyProperty.Register(nameof(SearchMethod),
                                                                                                     typeof (Func<object, string, bool>),
                                                                                                     typeof (SearchableComboBox), new PropertyMetadata(null));

        public Func<object, string, bool> SearchMethod
        {
            get { return (Func<object, string, bool>)GetValue(SearchMethodProperty); }
            set { SetValue(SearchMethodProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unsubscribing and detaching first means a re-applied template leaves no handlers on
            // the old text box and none doubled on the control.
            UnsubscribeFromEvents();
            DetachFromTextBox();
            AttachToTextBox();

            // Without a PART_EditableTextBox in the template, the search behaviour is never wired
            // up.
            if (textBox == null)
            {
                return;
            }
            SubscribeToEvents();

            lastValidSelection = SelectedItem;
            IsEditable = true;
            // Built-in text search is off, so only the SearchMethod filter reacts to typing.
            IsTextSearchEnabled = false;
            mode = Mode.Selection;
            log.Debug($"Tag Changed: {Mode.Selection}");
            textBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Items counts only the filtered view, so when typing leaves exactly one match, Enter
            // or Tab selects it before the base ComboBox handles the key.
            if (IsDropDownOpen && mode == Mode.Typed && Items.Count == 1)
            {
                if (e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.Tab)
                {
                    SelectedItem = Items.GetItemAt(0);
                }
            }

            base.OnPreviewKeyDown(e);
        }

        private void SubscribeToEvents()
        {
            if (!eventsSubscribed)
            {
                SelectionChanged += ComboBox_SelectionChanged;
                DropDownOpened += ComboBox_DropDownOpened;
                DropDownClosed += ComboBox_DropDownClosed;
                LostFocus += ComboBox_LostFocus;
                PreviewKeyUp += ComboBox_PreviewKeyUp;
                eventsSubscribed = true;
            }
        }

        private void UnsubscribeFromEvents()
        {
            if (eventsSubscribed)
            {
                SelectionChanged -= ComboBox_SelectionChanged;
                DropDownOpened -= ComboBox_DropDownOpened;
                DropDownClosed -= ComboBox_DropDownClosed;
                LostFocus -= ComboBox_LostFocus;
                PreviewKeyUp -= ComboBox_PreviewKeyUp;
                eventsSubscribed = false;
            }
        }

        private void AttachToTextBox()
        {
            var editableTextBox = Template.FindName("PART_EditableTextBox", this) as TextBox;

            if (editableTextBox == null)
            {
                return;
            }
            // Attaching again to the same TextBox would add its handlers a second time.
            if (editableTextBox == textBox)
            {
                return;
            }

            textBox = editableTextBox;
            // Registered with handledEventsToo so a paste is seen even after the TextBox marks the
            // command handled; a paste from a menu raises no key event that would set the mode.
            textBox.AddHandler(CommandManager.ExecutedEvent, new RoutedEventHandler(TextBox_OnRoutedEvent), true);
            textBox.GotFocus += TextBox_GotFocus;
            textBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            textBox.TextChanged += TargetTextBox_TextChanged;
        }

        private void DetachFromTextBox()
        {
            if (textBox != null)
            {
                textBox.RemoveHandler(CommandManager.ExecutedEvent, new RoutedEventHandler(TextBox_OnRoutedEvent));
                textBox.GotFocus -= TextBox_GotFocus;
                textBox.PreviewKeyDown -= TextBox_PreviewKeyDown;
                textBox.TextChanged -= TargetTextBox_TextChanged;
                textBox = null;
            }
        }

        /// <summary>
        /// Runs again each time the control re-enters the tree, restoring what ComboBox_Unloaded
        /// removed.
        /// </summary>
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            AttachToTextBox();
            SubscribeToEvents();
        }

        private void ComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeFromEvents();
            DetachFromTextBox();
        }

        private void TextBox_OnRoutedEvent(object sender, RoutedEventArgs e)
        {
            if ((e as ExecutedRoutedEventArgs).Command == ApplicationCommands.Paste)
            {
                mode = Mode.Typed;
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            log.Debug("Got Focus");
            // Focusing the text while the list is closed starts a fresh search; the resulting
            // blank-text TextChanged takes the restore branch and keeps lastValidSelection
            // selected.
            if (!IsDropDownOpen)
            {
                mode = Mode.Typed;
                textBox.Text = string.Empty;
                log.Debug($"Tag Changed: {Mode.Typed}");
            }
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            log.Debug($"Preview Key Down: {e.Key}");
            // Enter and Tab leave the mode unchanged, so committing a choice is not read as
            // typing.
            if (e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.Tab)
            {
                return;
            }
            // Arrows, modifiers and other navigation keys fall outside ShouldProcessKeypress, so
            // moving through the list keeps the current mode.
            if (!ShouldProcessKeypress(e.Key))
            {
                return;
            }
            mode = Mode.Typed;
            log.Debug($"Tag Changed: {Mode.Typed}");
        }

        private void TargetTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!ignoreTextChange)
            {
                log.Debug($"Text Changed: {Text}");
                ignoreTextChange = true;

                // Typed, non-blank text filters the list; blank text, or text set in Selection or
                // None mode, takes the restore branch below; non-blank text in FilteredSelection
                // mode changes nothing.
                if (!string.IsNullOrWhiteSpace(textBox.Text) && (mode == Mode.Typed))
                {
                    // Clearing the selection makes the ComboBox rewrite the text, so the typed
                    // text is saved and put back.
                    if (SelectedItem != null)
                    {
                        var currentText = textBox.Text;
                        SelectedItem = null;
                        textBox.Text = currentText;
                    }

                    if (!IsDropDownOpen)
                    {
                        IsDropDownOpen = true;
                    }

                    var searchTerm = textBox.Text;

                    // searchTerm is captured so the predicate keeps this text; with a null
                    // SearchMethod every item is hidden.
                    Items.Filter = filterItem =>
                                   {
                                       return SearchMethod != null && SearchMethod(filterItem, searchTerm);
                                   };
                    isFiltered = true;
                    log.Debug($"                 Filter applied: {searchTerm}");

                    // Puts the caret after inserted text, or at the deletion point: typing "b"
                    // after "a" gives Offset 1 and AddedLength 1, so the caret goes to 2.
                    var change = e.Changes.First();

                    if (change.AddedLength > 0)
                    {
                        textBox.Select(change.Offset + change.AddedLength, 0);
                    }
                    else
                    {
                        textBox.Select(change.Offset, 0);
                    }
                }
                else if (string.IsNullOrWhiteSpace(textBox.Text) ||
                         (mode != Mode.FilteredSelection && mode != Mode.Typed))
                {
                    // Brings back the full list and the last valid selection while keeping
                    // whatever text is now in the box.
                    var currentText = textBox.Text;

                    if (isFiltered)
                    {
                        isFiltered = false;
                        Items.Filter = filterItem => true;
                        Items.Refresh();
                        log.Debug("                 Filter cleared");
                    }

                    if (SelectedItem != lastValidSelection)
                    {
                        SelectedItem = lastValidSelection;
                    }

                    textBox.Text = currentText;
                }

                ignoreTextChange = false;
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            log.Debug($"Selection Changed: {SelectedItem?.ToString()}, Index: {SelectedIndex}");

            // The deferred refresh runs only once a real item is selected with the list closed,
            // and under ignoreTextChange so the refresh does not start filtering.
            if (!IsDropDownOpen && SelectedItem != null)
            {
                if (delayRefresh)
                {
                    ignoreTextChange = true;
                    Items.Refresh();
                    ignoreTextChange = false;
                }
            }

            delayRefresh = false;

            if (SelectedItem != null)
            {
                lastValidSelection = SelectedItem;

                // A pick made while typing becomes FilteredSelection, which keeps the filter and
                // stops TextChanged from treating the selection's text as a search.
                if (mode == Mode.Typed)
                {
                    mode = Mode.FilteredSelection;
                    log.Debug($"Tag Changed: {Mode.FilteredSelection}");
                }
                else if ((mode != Mode.FilteredSelection) && isFiltered)
                {
                    mode = Mode.Selection;
                    log.Debug($"Tag Changed: {Mode.Selection}");
                    isFiltered = false;
                    Items.Filter = filterItem => true;
                    Items.Refresh();
                    log.Debug("                 Filter cleared");
                }
            }
        }

        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            log.Debug("Drop Down Opened");
            // Moves focus to the control when the list opens while neither it nor its text box has
            // focus, so later keys reach these handlers.
            if ((!IsFocused) && (!textBox.IsFocused))
            {
                Focus();
            }

            // None makes ComboBox_PreviewKeyUp leave arrow keys to the base ComboBox when the list
            // is opened from a settled selection.
            if (mode == Mode.Selection)
            {
                mode = Mode.None;
                log.Debug($"Tag Changed: {Mode.None}");
            }
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            log.Debug("Drop Down Closed");
            // Closing ends any search: the mode returns to Selection and any filter is removed.
            mode = Mode.Selection;
            log.Debug($"Tag Changed: {Mode.Selection}");

            if (isFiltered)
            {
                isFiltered = false;
                Items.Filter = filterItem => true;
                Items.Refresh();
                log.Debug("                 Filter cleared");
                // This reads the value at DisplayMemberPath as text; if the value is missing or
                // empty, ToString is used.
                var result = GetDisplayText(lastValidSelection, DisplayMemberPath);

                if (string.IsNullOrEmpty(result))
                {
                    result = lastValidSelection?.ToString();
                }

                // When the text already shows the selection it is left alone, and delayRefresh
                // asks the next SelectionChanged to refresh Items instead.
                if (textBox.Text != result)
                {
                    textBox.Text = result;
                }
                else
                {
                    delayRefresh = true;
                }
            }
            // With all text selected, the next keystroke replaces it.
            textBox.SelectAll();
        }

        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            log.Debug("Lost Focus");
            // Leaving the control ends a search in the same way closing the drop-down does.
            if (isFiltered)
            {
                mode = Mode.Selection;
                log.Debug($"Tag Changed: {Mode.Selection}");
                isFiltered = false;
                Items.Filter = filterItem => true;
                Items.Refresh();
                log.Debug("                 Filter cleared");
            }

            var result = GetDisplayText(lastValidSelection, DisplayMemberPath);

            if (string.IsNullOrEmpty(result))
            {
                result = lastValidSelection?.ToString();
            }

            if (textBox.Text != result)
            {
                // The guard keeps this rewrite away from the filter and restore logic in
                // TargetTextBox_TextChanged.
                ignoreTextChange = true;
                textBox.Text = result;
                ignoreTextChange = false;
            }
            textBox.SelectAll();
        }

        private void ComboBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            log.Debug($"                       CB Preview Key Up: {e.Key}");
            // In FilteredSelection or None mode, or with the list closed, arrow keys are left to
            // the base ComboBox.
            if (mode == Mode.FilteredSelection || mode == Mode.None || !IsDropDownOpen)
            {
                return;
            }

            if (e.Key == Key.Down)
            {
                // Down steps forward through the filtered items; Up steps back but stops at index
                // 0.
                SelectedIndex++;
            }

            if (e.Key == Key.Up)
            {
                if (SelectedIndex > 0)
                {
                    SelectedIndex--;
                }
                else
                {
                    SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Walks a dotted property path by reflection: for "Address.City" it reads item.Address,
        /// then that value's City. A missing property or a null along the way yields null, and the
        /// result is then an empty string.
        /// </summary>
        private static string GetDisplayText(object item, string path)
        {
            object value = item;
            foreach (var name in (path ?? string.Empty).Split('.'))
            {
                value = value?.GetType().GetProperty(name)?.GetValue(value);
            }
            return value?.ToString() ?? string.Empty;
        }

        private static bool ShouldProcessKeypress(Key key)
        {
            // Back, Delete, Space, digit and letter keys (D0 through Z), number-pad keys through
            // Divide and every key from Oem1 upward count as text edits; arrows and other
            // navigation keys sit outside these ranges.
            if ((key == Key.Back)
                || (key == Key.Delete)
                || (key == Key.Space)
                || ((key >= Key.D0) && (key <= Key.Z))
                || ((key >= Key.NumPad0) && (key <= Key.Divide))
                || (key >= Key.Oem1))
            {
                return true;
            }

            return false;
        }
    }
}
