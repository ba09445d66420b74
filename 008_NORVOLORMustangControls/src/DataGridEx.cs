/*
 * Copies DataGrid selections to the clipboard so that HTML with non-ASCII text keeps its header
 * offsets valid. The grid first runs the normal WPF copy, retrying when it throws. It then reads
 * the clipboard back and copies every format into a new DataObject. Only the HTML format is
 * changed: characters above 127 become numeric entities and the header offsets are recomputed. The
 * new object then replaces the clipboard contents.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using Util = NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
	public class DataGridEx : DataGrid
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// If the base copy or the clipboard read fails, the error is logged and the clipboard is
		/// left as it was.
		/// </summary>
		protected override void OnExecutedCopy(ExecutedRoutedEventArgs args)
		{
			if (!TryOnExecutedCopy(args))
			{
				Log.Error("WPF failed to copy data to clipboard.");
				return;
			}

			IDataObject clipboardDataObject;

			if (!Util.ClipboardHelper.TryGetDataObject(out clipboardDataObject))
			{
				Log.Error("Failed to get data from clipboard.");
				return;
			}

			// DataGrid adds <!--StartFragment-->...<!--EndFragment--> to HTML data on copy.
			// Because of this, WPF HTML format string statements need to be adjusted.
			// This stack overflow question explains:
			// http://stackoverflow.com/questions/11889238/what-is-the-minimum-to-performance-for-copy-from-wpf-datagrid-to-excel?lq=1

			var clipboard = new DataObject();

			// A COMException while reading formats discards the rebuilt object, so the clipboard
			// keeps what the base copy wrote.
			try
			{
				var formats = clipboardDataObject.GetFormats(false);

				foreach (var format in formats)
				{
					if (format == DataFormats.Html)
					{
						var currentHtml = clipboardDataObject.GetData(DataFormats.Html).ToString().ToCharArray();

						var html = new StringBuilder(currentHtml.Length);
						var replaced = false;

						foreach (var c in currentHtml)
						{
							// For example, 'é' (233) becomes "&#233;". Afterwards every character
							// is ASCII, so character positions match byte positions.
							if (c > 127)
							{
								replaced = true;
								var item = string.Format(CultureInfo.InvariantCulture, "&#{0};", (int) c);
								html.Append(item);
							}
							else
							{
								html.Append(c);
							}
						}

						// With no replacement, the method returns before setting the clipboard,
						// leaving the base copy's data untouched.
						if (!replaced) return;

						var s = html.ToString();

						// These are the lengths of "<!--StartFragment-->" (20) and "</HTML>" (7).
						// They move the offsets past those markers.
						const int startFragmentAdjustment = 20;
						const int endFragmentAdjustment = 7;

						var startHtmlIndex = s.IndexOf("<HTML>", StringComparison.OrdinalIgnoreCase);

						if (startHtmlIndex > -1)
						{
							// The zero-padded format writes each offset as eight digits.
							var startHtml = $"StartHTML:{startHtmlIndex:00000000}";
							s = Regex.Replace(s, @"StartHTML:[0-9]+", startHtml);
						}

						var endHtmlIndex = s.IndexOf("</HTML>", StringComparison.OrdinalIgnoreCase);

						if (endHtmlIndex > -1)
						{
							var endHtml = $"EndHTML:{endHtmlIndex + endFragmentAdjustment:00000000}";
							s = Regex.Replace(s, @"EndHTML:[0-9]+", endHtml);
						}

						var startFragmentIndex = s.IndexOf("<!--StartFragment-->", StringComparison.OrdinalIgnoreCase);

						if (startFragmentIndex > -1)
						{
							// StartFragment and StartSelection point just after the start marker.
							// EndFragment and EndSelection point at the first character of the end
							// marker.
							startFragmentIndex += startFragmentAdjustment;

							var startFragment = $"StartFragment:{startFragmentIndex:00000000}";
							s = Regex.Replace(s, "StartFragment:[0-9]+", startFragment);

							var startSelection = $"StartSelection:{startFragmentIndex:00000000}";
							s = Regex.Replace(s, "StartSelection:[0-9]+", startSelection);
						}

						var endFragmentIndex = s.IndexOf("<!--EndFragment-->", StringComparison.OrdinalIgnoreCase);

						if (endFragmentIndex > -1)
						{
							var endFragment = $"EndFragment:{endFragmentIndex:00000000}";
							s = Regex.Replace(s, @"EndFragment:[0-9]+", endFragment);

							var endSelection = $"EndSelection:{endFragmentIndex:00000000}";
							s = Regex.Replace(s, @"EndSelection:[0-9]+", endSelection);
						}

						clipboard.SetData(DataFormats.Html, s, true);
					}
					else
					{
						clipboard.SetData(format, clipboardDataObject.GetData(format), true);
					}
				}
			}
			catch (COMException err)
			{
				Log.Error("COM exception most likely from clipboard.", err);
				return;
			}

			if (!Util.ClipboardHelper.TrySetDataObject(clipboard))
			{
				Log.Error("Failed to write data to clipboard.");
			}
		}

		/// <summary>
		/// Catch COM exceptions and pause (helps fix issues with data not being copied to Excel)
		/// </summary>
		private bool TryOnExecutedCopy(ExecutedRoutedEventArgs args)
		{
			// The base copy is tried up to 10 times with a 10 ms sleep between attempts. Any
			// exception counts as a failed attempt.
			const int maxRetries = 10;

			for (var i = 0; i < maxRetries; i++)
			{
				try
				{
					base.OnExecutedCopy(args);
					return true;
				}
				catch
				{
					// Most likely COM exception
					Log.InfoFormat("base.OnExecutedCopy() failed (attempt {0} of {1})", i, maxRetries);
				}

				Thread.Sleep(10);
			}

			return false;
		}
	}
}
