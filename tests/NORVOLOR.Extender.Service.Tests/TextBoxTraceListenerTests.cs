/*
 * Tests how TextBoxTraceListener formats writes that carry a category, with and without a time
 * prefix.
 */
using System.Diagnostics;
using System.Windows.Forms;

using Xunit;

namespace NORVOLOR.Extender.Service.Tests
{
    public class TextBoxTraceListenerTests
    {
        [Fact]
        public void WriteWithCategory_AppendsCategoryAndMessage()
        {
            using (var box = new TextBox { Multiline = true })
            {
                // Gives the box a window handle before the listener writes to it.
                box.CreateControl();
                var listener = new TextBoxTraceListener(box);

                listener.Write("up", "Net");

                // Without output options, the text is just the category, " - " and the message.
                Assert.Equal("Net - up", box.Text);
            }
        }

        [Fact]
        public void WriteWithCategory_PrefixesTimeWhenDateTimeIsSet()
        {
            using (var box = new TextBox { Multiline = true })
            {
                box.CreateControl();
                var listener = new TextBoxTraceListener(box) { TraceOutputOptions = TraceOptions.DateTime };

                listener.Write("up", "Net");

                // TraceOptions.DateTime adds only the time of day, to milliseconds, then " : "
                // before the category and message.
                Assert.Matches(@"^\d\d:\d\d:\d\d\.\d{3} : Net - up$", box.Text);
            }
        }
    }
}
