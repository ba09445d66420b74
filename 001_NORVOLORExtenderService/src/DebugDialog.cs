using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace NORVOLOR.Extender.Service
{
    /// <summary>
    /// The dialog shown while the service runs with /debug. It shows the trace output, and closing
    /// it lets Program stop the service.
    /// </summary>
    public partial class DebugDialog : Form
    {
        private TextBoxTraceListener traceListener;

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugDialog"/> class.
        /// </summary>
        public DebugDialog()
        {
            this.InitializeComponent();
        }

        private void OnTraceTextBoxHandleCreated(object sender, EventArgs e)
        {
            // The listener invokes on the box, which needs its handle, so it is added only now.
            this.traceListener = new TextBoxTraceListener(this.traceTextBox);
            this.traceListener.TraceOutputOptions = TraceOptions.DateTime;
            Trace.Listeners.Add(this.traceListener);
        }

        private void OnDebugDialogFormClosing(object sender, FormClosingEventArgs e)
        {
            Trace.Listeners.Remove(this.traceListener);
        }
    }
}
