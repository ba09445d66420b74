namespace NORVOLOR.Mustang.Controls.RichText
{
    #region usings

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Threading;
    using NORVOLOR.Mustang.Utilities;

    #endregion
    /// <summary>
    /// Provides a attached property to bind RichText content to a source.
    /// </summary>
    public static class RichTextBoxAssistant
    {
        #region variables

        public static readonly DependencyProperty RichTextProperty;
        #endregion variables

        #region methods

        static RichTextBoxAssistant()
        {
            RichTextProperty = DependencyProperty.RegisterAttached("RichText",
                typeof(string),
                typeof(RichTextBoxAssistant),
                new FrameworkPropertyMetadata(default(string),
                    FrameworkPropertyMetadataOptions.None,
                    OnRichTextPropertyChanged));
        }

        public static string GetRichText(DependencyObject element)
        {
            return element.GetValue(RichTextProperty) as string;
        }

        public static void SetRichText(DependencyObject element, string value)
        {
            // Skips SetValue when the value is unchanged, so no change callback is raised and no
            // second document load is queued.
            if (GetRichText(element) != value)
            {
                element.SetValue(RichTextProperty, value);
            }
        }

        private static void OnRichTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Setting the property on anything other than a RichTextBox is silently ignored.
            if (!(obj is RichTextBox richTextBox))
            {
                return;
            }

            var binding = BindingOperations.GetBinding(richTextBox, RichTextProperty);
            // A missing binding passes this check, so values set directly in code are still
            // accepted; any binding mode other than OneWay or Default (which resolves to OneWay
            // here, as the metadata does not bind two-way by default) throws on every change.
            if (binding != null && binding.Mode != BindingMode.OneWay && binding.Mode != BindingMode.Default)
            {
                throw new InvalidOperationException("RichTextBoxAssistant.RichText only supports OneWay bindings.");
            }

            // The value is read here and passed to the deferred call, so the document is loaded
            // with the value current at this change, even if the property changes again before the
            // dispatcher runs it.
            var encodedString = GetRichText(richTextBox);

            // Use low priority so that preceding layout passes can finish before
            // the relatively expensive load-from-base64 operation is performed.
            richTextBox.Dispatcher.BeginInvoke(
                priority: DispatcherPriority.ApplicationIdle,
                method: (WriteDocumentOnIdleDelegate) FlowDocumentHelper.WriteBase64String,
                arg: richTextBox.Document, args: encodedString);
        }

        /// <summary>
        /// Gives BeginInvoke a concrete delegate type so the method group can be passed with the
        /// document and string as arguments.
        /// </summary>
        private delegate void WriteDocumentOnIdleDelegate(FlowDocument document, string encodedString);
        #endregion methods
    }
}
