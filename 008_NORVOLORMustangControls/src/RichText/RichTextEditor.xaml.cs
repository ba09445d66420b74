using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls.RichText
{
	/// <summary>
	/// Interaction logic for RichTextEditor.
	/// </summary>
	public partial class RichTextEditor : INotifyPropertyChanged
	{
		/// <summary>
		/// Two-way by default, with a LostFocus default update trigger and null as the initial
		/// value.
		/// </summary>
		public static readonly DependencyProperty XamlPackageProperty =
			DependencyProperty.Register(
				"XamlPackage",
				typeof(string),
				typeof(RichTextEditor),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					OnXamlPackagePropertyChanged,
					null,
					false,
					UpdateSourceTrigger.LostFocus));

		public static readonly RoutedCommand ToggleBullet = new RoutedCommand("Toggle Bullet", typeof(RichTextEditor));
		/// <summary>
		/// This shares its name with EditingCommands.ToggleNumbering. Inside this class the short
		/// name means this field, so the built-in command must be written out in full.
		/// </summary>
		public static readonly RoutedCommand ToggleNumbering = new RoutedCommand("Toggle Numbering", typeof(RichTextEditor));
		/// <summary>
		/// Cached for comparison against the mixed-value result of GetPropertyValue.
		/// </summary>
		private readonly object unset = DependencyProperty.UnsetValue;
		private bool isDirty;
		private bool updateOnTextChanged;
		private bool autoHideToolBar;
		private bool ignoreXamlPackageChanges;
		private Visibility toolBarVisibility;
		private string watermarkText = string.Empty;
		private Visibility watermarkVisibility;
		private bool isRichTextEditorFocused;
		private bool queuedChange;
		private bool bulletsCanExecute;
		private bool numberingCanExecute;

		/// <summary>
		/// Exposes the content of the RichTextBox.
		/// </summary>
		public FlowDocument Document
		{
			get => this.RichTextBox.Document;
			private set => this.RichTextBox.Document = value;
		}

		/// <summary>
		/// Gets or sets the contents of the rich text editor as a Xaml Flow Document stream.
		/// </summary>
		public string XamlPackage
		{
			get => (string)this.GetValue(XamlPackageProperty);
			set => this.SetValue(XamlPackageProperty, value);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the toolbar should be hidden when the 
		/// richtext editor is not focused.
		/// </summary>
		public bool AutoHideToolBar
		{
			get => this.autoHideToolBar;
			set
			{
				this.autoHideToolBar = value;
				this.OnPropertyChanged("AutoHideToolBar");
			}
		}

		/// <summary>
		/// Gets or sets the toolbar visibility property manually.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "This is required to support data binding")]
		public Visibility ToolBarVisibility
		{
			get => this.toolBarVisibility;
			set
			{
				this.toolBarVisibility = value;
				this.OnPropertyChanged("ToolBarVisibility");
			}
		}

		/// <summary>
		/// Gets or sets watermark text.
		/// </summary>
		public string WatermarkText
		{
			get => this.watermarkText;
			set
			{
				this.watermarkText = value;
				this.OnPropertyChanged("WatermarkText");
			}
		}

		/// <summary>
		/// Gets or sets watermark visibility.
		/// </summary>
		public Visibility WatermarkVisibility
		{
			get => this.watermarkVisibility;
			set
			{
				this.watermarkVisibility = value;
				this.OnPropertyChanged("WatermarkVisibility");
			}
		}

		/// <summary>
		/// Initializes a new instance of the RichTextEditor class.
		/// </summary>
		public RichTextEditor()
		{
			this.InitializeComponent();
			this.Document.Foreground = null;
			this.bulletsCanExecute = false;
			this.numberingCanExecute = false;
		}

		/// <summary>
		/// Return focus to the richtext box.
		/// </summary>
		/// <returns>Indicates whether the operation succeeded.</returns>
		public new bool Focus()
		{
			// This hides UIElement.Focus. A call made through a UIElement or Control reference
			// focuses the UserControl itself, not the text box.
			return this.RichTextBox.Focus();
		}

		/// <summary>
		/// Load an existing xaml document stream into the rich text editor when the XamlPackage property is changed.
		/// </summary>
		/// <param name="d">The dependency object.</param>
		/// <param name="e">The event arguments.</param>
		private static void OnXamlPackagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not RichTextEditor richTextEditor || richTextEditor.ignoreXamlPackageChanges)
			{
				return;
			}

			// TextChanged is detached while the document is rebuilt. Otherwise loading would mark
			// the editor dirty and, with per-keystroke updates, encode the document back into
			// XamlPackage during the load.
			richTextEditor.RichTextBox.TextChanged -= richTextEditor.RichTextBox_TextChanged;
			// The freshly loaded content matches XamlPackage, so nothing is pending.
			richTextEditor.isDirty = false;

			FlowDocumentHelper.WriteBase64String(richTextEditor.RichTextBox.Document, richTextEditor.XamlPackage);

			richTextEditor.RichTextBox.TextChanged += richTextEditor.RichTextBox_TextChanged;

			// FindResource throws if no resource named "Generic" is found, and the cast requires
			// it to be a Color.
			Color generic = (Color)Application.Current.FindResource("Generic");
			SolidColorBrush newForeground = new SolidColorBrush(generic);
			// Only top-level blocks get the brush; nested elements inherit it unless they set
			// their own.
			foreach (Block block in richTextEditor.RichTextBox.Document.Blocks)
			{
				block.SetValue(Control.ForegroundProperty, newForeground);
			}

			// TextChanged was detached during the load, so the watermark is refreshed here
			// instead.
			richTextEditor.UpdateWatermark();
		}

		/// <summary>
		/// RichTextBox_GotFocus
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void RichTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			this.UpdateWatermark();
		}

		/// <summary>
		/// RichTextBox_TextChanged
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			this.isDirty = true;

			if (this.updateOnTextChanged)
			{
				this.UpdateXamlPackage();
			}

			// Update watermark visibility
			this.UpdateWatermark();
		}

		/// <summary>
		/// RichTextBox_LostFocus
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void RichTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// With per-keystroke updates the property is already current, so this write-back only
			// covers the LostFocus mode.
			if (!this.updateOnTextChanged && this.isDirty)
			{
				this.isDirty = false;
				this.UpdateXamlPackage();
			}

			// Update watermark visibility
			this.UpdateWatermark();
		}

		/// <summary>
		/// Update the visibility of the text watermark.
		/// </summary>
		private void UpdateWatermark()
		{
			// While the text box is focused the hint stays hidden, even when the document is
			// empty.
			if (this.RichTextBox.IsFocused)
			{
				this.WatermarkVisibility = Visibility.Collapsed;
				return;
			}

			TextRange tr = new TextRange(this.RichTextBox.Document.ContentStart, this.RichTextBox.Document.ContentEnd);
			this.WatermarkVisibility = tr.IsEmpty ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Encodes the current contents of the RichTextBox into the XamlPackage property.
		/// </summary>
		private void UpdateXamlPackage()
		{
			// While this flag is set, OnXamlPackagePropertyChanged returns at once. Without it,
			// writing the encoded text back would reload the same document into the box and
			// rebuild its content under the caret.
			this.ignoreXamlPackageChanges = true;

			// Store current RichText document into the bindable XamlPackage property
			this.XamlPackage = FlowDocumentHelper.EncodeAsBase64String(this.RichTextBox.Document);

			this.ignoreXamlPackageChanges = false;
		}

		/// <summary>
		/// RichTextEditorControl_GotFocus
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void RichTextEditorControl_GotFocus(object sender, RoutedEventArgs e)
		{
			// GotFocus and LostFocus bubble, so focus moving into or out of any inner element
			// raises these.
			if (this.AutoHideToolBar)
			{
				this.ToolBarVisibility = Visibility.Visible;
			}

			this.isRichTextEditorFocused = true;
		}

		/// <summary>
		/// RichTextEditorControl_LostFocus
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void RichTextEditorControl_LostFocus(object sender, RoutedEventArgs e)
		{
			if (this.AutoHideToolBar)
			{
				this.ToolBarVisibility = Visibility.Collapsed;
			}

			this.isRichTextEditorFocused = false;
		}

		/// <summary>
		/// RichTextEditorControl_Loaded
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void RichTextEditorControl_Loaded(object sender, RoutedEventArgs e)
		{
			// When the control is loaded, if the control does not already have focus
			// then AutoHideToolBar should be set to collapsed and the richTextbox 
			// should be set to be hidden
			if (this.AutoHideToolBar && !this.isRichTextEditorFocused)
			{
				this.ToolBarVisibility = Visibility.Collapsed;
			}

			// Loaded can be raised more than once, for example when the control is re-parented.
			// Each time, the document is rebuilt from the current XamlPackage.
			if (this.XamlPackage != null)
			{
				OnXamlPackagePropertyChanged(this, new DependencyPropertyChangedEventArgs(XamlPackageProperty, this.XamlPackage, this.XamlPackage));
			}
			else
			{
				FlowDocumentHelper.WriteBase64String(this.RichTextBox.Document, this.XamlPackage);
			}

			// Only a binding whose UpdateSourceTrigger is PropertyChanged gets an encode on every
			// text change. Any other trigger, including the LostFocus default from the metadata,
			// pushes the value when the text box loses focus while dirty.
			Binding bndXamlPackage = BindingOperations.GetBinding(this, XamlPackageProperty);
			if (bndXamlPackage != null && bndXamlPackage.UpdateSourceTrigger == UpdateSourceTrigger.PropertyChanged)
			{
				this.updateOnTextChanged = true;
			}
		}

		/// <summary>
		/// PropertyChanged implementation.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// OnPropertyChanged.
		/// </summary>
		/// <param name="propertyName">The name of the property that changed.</param>
		private void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// OnAction moves the response back to the main UI thread so as to 
		/// update the state of the text properties when a new selection is made.
		/// </summary>
		private void OnAction()
		{
			// The flag is cleared before the refresh, so a selection change raised during it
			// queues a fresh update.
			this.queuedChange = false;
			this.HandleSelectionChange();
		}

		/// <summary>
		/// On SelectionChanged
		/// </summary>
		/// <param name="sender">The selection sender</param>
		/// <param name="e">Arguments</param>
		private void RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			// Many SelectionChanged events can arrive in one burst. Only one refresh is queued, at
			// ContextIdle priority, so the toolbar is recomputed once after input settles.
			if (!this.queuedChange)
			{
				this.queuedChange = true;
				this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(this.OnAction));
			}
		}

		/// <summary>
		/// Update the state of the text formatting buttons at the new cursor selection location.
		/// </summary>
		private void HandleSelectionChange()
		{
			TextSelection selection = this.RichTextBox.Selection;

			this.BoldButton.IsChecked = this.GetBold(selection);
			this.ItalicButton.IsChecked = this.GetItalic(selection);
			this.UnderlineButton.IsChecked = GetUnderline(selection);
			this.UpdateSelectionAlignmentType(selection);
			this.UpdateSelectionListType(selection);
		}

		private static bool GetUnderline(TextSelection selection)
		{
			TextPointer navigator1 = selection.Start;
			TextPointer navigator2 = selection.End;

			if (navigator1 != null && navigator2 != null)
			{
				// The == operator compares references, so both ends must share the same collection
				// instance. TextDecorations.Underline, applied by SetUnderline, is one shared
				// instance. A selection whose ends carry different collections reports no
				// underline.
				if (GetUnderlineProperty(navigator1) is TextDecorationCollection data1
					&& GetUnderlineProperty(navigator2) is TextDecorationCollection data2
					&& data1.Count > 0
					&& data1 == data2)
				{
					// Currently only underline is implemented in the toolbar
					if (data1.Where(x => x.Location == TextDecorationLocation.Underline).Any())
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Helper to walk up the visual tree and get the value of the underline property.
		/// </summary>
		/// <param name="pointer">The navigational pointer as we walk the richtext text in the document.</param>
		/// <returns>Returns the text decoration property.</returns>
		private static object GetUnderlineProperty(TextPointer pointer)
		{
			object value = null;
			bool keepSearching = true;

			DependencyObject parent = pointer.Parent as TextElement;

			// The walk stops at the first non-empty decorations value or at a parent that is not
			// an Inline or Paragraph, such as a ListItem or Section.
			while (keepSearching && (parent is Inline or Paragraph or TextBlock))
			{
				value = parent.GetValue(Paragraph.TextDecorationsProperty);
				// A TextDecorationCollection counts as IEnumerable<object>, so an empty collection
				// keeps the walk going up to the parent element.
				if (value is IEnumerable<object> values)
				{
					keepSearching = !values.Cast<object>().Any();
				}
				else
				{
					keepSearching = value == null;
				}

				if (keepSearching)
				{
					parent = (parent as TextElement)?.Parent;
				}
			}

			return value;
		}

		/// <summary>
		/// Gets the italic property.
		/// </summary>
		/// <param name="selection">The active selection.</param>
		/// <returns>Indicates the state of the property.</returns>
		private bool GetItalic(TextSelection selection)
		{
			object value = selection.GetPropertyValue(Inline.FontStyleProperty);
			// GetPropertyValue returns UnsetValue when the selection mixes values; that case reads
			// as not italic and skips the cast.
			return value != this.unset && (FontStyle)value == FontStyles.Italic;
		}

		/// <summary>
		/// Get the bold property.
		/// </summary>
		/// <param name="selection">The active selection.</param>
		/// <returns>Indicates the state of the property.</returns>
		private bool GetBold(TextSelection selection)
		{
			object value = selection.GetPropertyValue(Inline.FontWeightProperty);
			// A mixed-weight selection reads as not bold, so the toggle then applies Bold to all
			// of it.
			return value != this.unset && (FontWeight)value == FontWeights.Bold;
		}

		/// <summary>
		/// Update whether the alignment property has left, right, center or justified alignment.
		/// </summary>
		/// <param name="selection">The formatting selection data.</param>
		private void UpdateSelectionAlignmentType(TextSelection selection)
		{
			object value = selection.GetPropertyValue(Block.TextAlignmentProperty);

			// Justify, or mixed alignment, leaves all three buttons unchecked.
			this.AlignLeftButton.IsChecked = value != this.unset && (TextAlignment)value == TextAlignment.Left;
			this.AlignCenterButton.IsChecked = value != this.unset && (TextAlignment)value == TextAlignment.Center;
			this.AlignRightButton.IsChecked = value != this.unset && (TextAlignment)value == TextAlignment.Right;
		}

		/// <summary>
		/// Toggles from unordered to ordered list.
		/// </summary>
		/// <param name="selection">The formatting selection data.</param>
		private void UpdateSelectionListType(TextSelection selection)
		{
			Paragraph start = selection.Start.Paragraph;
			Paragraph end = selection.End.Paragraph;

			if (start != null && end != null)
			{
				// Both ends of the selection must sit in the same List. Only Disc and Decimal
				// marker styles check a button; any other style leaves both unchecked.
				if (start.Parent is ListItem startListItem && end.Parent is ListItem endListItem
					&& startListItem.List == endListItem.List)
				{
					TextMarkerStyle startMarkerStyle = startListItem.List.MarkerStyle;
					this.BulletButton.IsChecked = startMarkerStyle == TextMarkerStyle.Disc;
					this.ListButton.IsChecked = startMarkerStyle == TextMarkerStyle.Decimal;
					return;
				}
			}

			this.BulletButton.IsChecked = this.ListButton.IsChecked = false;
		}

		/// <summary>
		/// Constrains the list style toggles to ensure only one is checked at a time.
		/// </summary>
		/// <param name="sender">The list picker button.</param>
		/// <param name="e">Routed event arguments.</param>
		private void ListTypeButton_Click(object sender, RoutedEventArgs e)
		{
			// This matches on x:Name, so renaming either button in the XAML silently breaks the
			// exclusivity.
			switch (((ToggleButton)sender).Name)
			{
				// If list button toggled, make sure the list type switch toggle
				// does not conflict with the current setting.
				case "BulletButton":
					this.ListButton.IsChecked = false;
					break;
				case "ListButton":
					this.BulletButton.IsChecked = false;
					break;
			}
		}

		/// <summary>
		/// Set commands as executable by the richtextbox at this control.
		/// </summary>
		/// <param name="sender">Command sender</param>
		/// <param name="e">Arguments</param>
		private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// The custom list commands are always enabled, and Handled stops the query from
			// routing further up.
			e.CanExecute = true;
			e.Handled = true;
		}

		/// <summary>
		/// Allow bold to be toggled as an executed command.
		/// </summary>
		/// <param name="sender">The button sender.</param>
		/// <param name="e">Arguments</param>
		private void SetBold(object sender, ExecutedRoutedEventArgs e)
		{
			TextSelection selection = this.RichTextBox.Selection;
			if (this.GetBold(selection))
			{
				selection.ApplyPropertyValue(Inline.FontWeightProperty, FontWeights.Normal);
				this.BoldButton.IsChecked = false;
			}
			else
			{
				selection.ApplyPropertyValue(Inline.FontWeightProperty, FontWeights.Bold);
				this.BoldButton.IsChecked = true;
			}
		}

		/// <summary>
		/// Allow italic to be toggled as an executed command.
		/// </summary>
		/// <param name="sender">The button sender.</param>
		/// <param name="e">Arguments</param>
		private void SetItalic(object sender, ExecutedRoutedEventArgs e)
		{
			TextSelection selection = this.RichTextBox.Selection;
			if (this.GetItalic(selection))
			{
				selection.ApplyPropertyValue(Inline.FontStyleProperty, FontStyles.Normal);
				this.ItalicButton.IsChecked = false;
			}
			else
			{
				selection.ApplyPropertyValue(Inline.FontStyleProperty, FontStyles.Italic);
				this.ItalicButton.IsChecked = true;
			}
		}

		/// <summary>
		/// Allow underline to be toggled as an executed command.
		/// </summary>
		/// <param name="sender">The button sender.</param>
		/// <param name="e">Arguments</param>
		private void SetUnderline(object sender, ExecutedRoutedEventArgs e)
		{
			TextSelection selection = this.RichTextBox.Selection;

			// Recheck the underline check state of the several
			// supported mechanism for the wpf richtextbox
			if (this.UnderlineButton.IsChecked == true)
			{
				selection.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Underline);
			}
			else
			{
				selection.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
			}
		}

		/// <summary>
		/// Apply formatting to the selection to align the text to left
		/// </summary>
		/// <param name="sender">The button sender.</param>
		/// <param name="e">Arguments</param>
		private void SetAlignLeft(object sender, ExecutedRoutedEventArgs e)
		{
			TextSelection selection = this.RichTextBox.Selection;
			selection.ApplyPropertyValue(Block.TextAlignmentProperty, TextAlignment.Left);
			// The three alignment buttons are kept mutually exclusive, matching the single
			// TextAlignment value applied.
			this.AlignLeftButton.IsChecked = true;
			this.AlignCenterButton.IsChecked = false;
			this.AlignRightButton.IsChecked = false;
		}

		/// <summary>
		/// Apply formatting to the selection to align the text to center
		/// </summary>
		/// <param name="sender">The button sender.</param>
		/// <param name="e">Arguments</param>
		private void SetAlignCenter(object sender, ExecutedRoutedEventArgs e)
		{
			TextSelection selection = this.RichTextBox.Selection;
			selection.ApplyPropertyValue(Block.TextAlignmentProperty, TextAlignment.Center);
			this.AlignLeftButton.IsChecked = false;
			this.AlignCenterButton.IsChecked = true;
			this.AlignRightButton.IsChecked = false;
		}

		/// <summary>
		/// Apply formatting to the selection to align the text to right
		/// </summary>
		/// <param name="sender">The button sender.</param>
		/// <param name="e">Arguments</param>
		private void SetAlignRight(object sender, ExecutedRoutedEventArgs e)
		{
			TextSelection selection = this.RichTextBox.Selection;
			selection.ApplyPropertyValue(Block.TextAlignmentProperty, TextAlignment.Right);
			this.AlignLeftButton.IsChecked = false;
			this.AlignCenterButton.IsChecked = false;
			this.AlignRightButton.IsChecked = true;
		}

		/// <summary>
		/// Toggles selection as bulleted list.
		/// </summary>
		/// <param name="sender">Sender of the command.</param>
		/// <param name="e">Arguments</param>
		private void SetBullets(object sender, ExecutedRoutedEventArgs e)
		{
			// Bullets_CanExecute reports false unless this flag is set. The built-in ToggleBullets
			// command, including its keyboard gesture, can therefore only run through this method,
			// which then refreshes the toolbar state.
			this.bulletsCanExecute = true;
			EditingCommands.ToggleBullets.Execute(null, this.RichTextBox);
			this.bulletsCanExecute = false;
			// The list structure has just changed, so the list buttons are refreshed immediately
			// rather than waiting for a queued selection update.
			this.UpdateSelectionListType(this.RichTextBox.Selection);
		}

		/// <summary>
		/// Determines whether the can execute property for the toggle bullets.
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">Arguments</param>
		private void Bullets_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Handled makes this binding the only one that decides whether ToggleBullets can run.
			e.CanExecute = this.bulletsCanExecute;
			e.Handled = true;
		}

		/// <summary>
		/// Toggles selection as numeric list.
		/// </summary>
		/// <param name="sender">Sender of the command.</param>
		/// <param name="e">Arguments</param>
		private void SetNumbering(object sender, ExecutedRoutedEventArgs e)
		{
			// Same gate as SetBullets: the built-in ToggleNumbering only runs while this flag is
			// true.
			this.numberingCanExecute = true;
			EditingCommands.ToggleNumbering.Execute(null, this.RichTextBox);
			this.numberingCanExecute = false;
			this.UpdateSelectionListType(this.RichTextBox.Selection);
		}

		/// <summary>
		/// Determines whether the can execute property for the toggle numbering.
		/// </summary>
		/// <param name="sender">Sender of the command.</param>
		/// <param name="e">Arguments</param>
		private void Numbering_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.numberingCanExecute;
			e.Handled = true;
		}
	}
}
