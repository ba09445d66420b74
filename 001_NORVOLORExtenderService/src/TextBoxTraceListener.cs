/*
 * Sends trace output to a WinForms TextBox, appending each message on the control's own thread
 * through Invoke. The category overload adds a prefix and, if enabled, a timestamp.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace NORVOLOR.Extender.Service
{
    public class TextBoxTraceListener : TraceListener
    {
        private Action<string> sendStringAction;

        public TextBoxTraceListener(TextBox target)
        {
            this.Target = target;
            this.sendStringAction = message => this.Target.AppendText(message);
        }

        public TextBox Target
        {
            get;
            private set;
        }

        public override void Write(string message)
        {
            // Invoke blocks the tracing thread until the TextBox's thread has appended the text.
            Target.Invoke(sendStringAction, message);
        }

        public override void WriteLine(string message)
        {
            this.Write(message + Environment.NewLine);
        }

        public override void Write(string message, string category)
        {
            // For category "Net" and message "up" this gives "Net - up", and with the DateTime
            // option it becomes "12:00:00.000 : Net - up".
            message = String.Format(CultureInfo.InvariantCulture, "{0} - {1}", category, message);
            if ((this.TraceOutputOptions & TraceOptions.DateTime) == TraceOptions.DateTime)
            {
                message = String.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} : {1}", DateTime.Now, message);
            }
            this.Write(message);
        }
    }
}
