using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Stores a flow document's content as a base64 XAML package string and back.
    /// </summary>
    public static class FlowDocumentHelper
    {
        /// <summary>The document's whole content as a base64 XAML package.</summary>
        public static string EncodeAsBase64String(FlowDocument document)
        {
            var range = new TextRange(document.ContentStart, document.ContentEnd);
            using (var stream = new MemoryStream())
            {
                range.Save(stream, DataFormats.XamlPackage);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>Replaces the document's content with a base64 XAML package; an empty string clears it.</summary>
        public static void WriteBase64String(FlowDocument document, string encodedString)
        {
            var range = new TextRange(document.ContentStart, document.ContentEnd);
            if (string.IsNullOrEmpty(encodedString))
            {
                range.Text = string.Empty;
                return;
            }
            using (var stream = new MemoryStream(Convert.FromBase64String(encodedString)))
            {
                range.Load(stream, DataFormats.XamlPackage);
            }
        }
    }
}
