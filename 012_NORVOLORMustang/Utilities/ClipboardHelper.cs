using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Utilities
{
    /// <summary>
    /// Clipboard access that retries while another program holds the clipboard, and reports
    /// failure instead of throwing.
    /// </summary>
    public static class ClipboardHelper
    {
        private const int Attempts = 10;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(50);

        /// <summary>Reads the clipboard's data object.</summary>
        public static bool TryGetDataObject(out IDataObject dataObject)
        {
            IDataObject result = null;
            var ok = Try(() => result = Clipboard.GetDataObject());
            dataObject = result;
            return ok && result != null;
        }

        /// <summary>Puts a data object on the clipboard.</summary>
        public static bool TrySetDataObject(object data) => Try(() => Clipboard.SetDataObject(data, true));

        /// <summary>Puts an image on the clipboard.</summary>
        public static bool TrySetImage(BitmapSource image) => Try(() => Clipboard.SetImage(image));

        /// <summary>Puts text on the clipboard.</summary>
        public static bool TrySetText(string text, TextDataFormat format = TextDataFormat.UnicodeText) =>
            Try(() => Clipboard.SetText(text, format));

        private static bool Try(Action action)
        {
            for (var attempt = 1; attempt <= Attempts; attempt++)
            {
                try
                {
                    action();
                    return true;
                }
                catch (COMException) when (attempt < Attempts)
                {
                    Thread.Sleep(RetryDelay);
                }
                catch (COMException)
                {
                }
                catch (ExternalException)
                {
                    return false;
                }
            }
            return false;
        }
    }
}
