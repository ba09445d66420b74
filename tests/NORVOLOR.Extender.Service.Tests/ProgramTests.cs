/*
 * Tests Program.Main with the /DEBUG switch. Main hosts the endpoint and shows a DebugDialog. The
 * dialog mirrors trace output into a TextBox. Closing the dialog ends Main and closes the
 * endpoint.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;

using Xunit;

namespace NORVOLOR.Extender.Service.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void DebugSwitch_ShowsDialogWhileHosting_AndClosingItStopsTheHost()
        {
            // Main blocks while the dialog is open, so it runs on its own thread and the test
            // drives it from outside.
            var main = new Thread(() => Program.Main(new[] { "/DEBUG" }));
            // Windows Forms needs a single-threaded apartment for the dialog.
            main.SetApartmentState(ApartmentState.STA);
            main.Start();

            DebugDialog dialog = null;
            var waited = Stopwatch.StartNew();
            // Polls Application.OpenForms every 50 ms, for up to 30 seconds, until the dialog
            // exists and is visible.
            while ((dialog == null || !dialog.Visible) && waited.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(50);
                dialog = Application.OpenForms.OfType<DebugDialog>().FirstOrDefault();
            }

            Assert.NotNull(dialog);
            Assert.Throws<FaultException<ExceptionDetail>>(() => EndpointClient.CallGetPrimaryDevice());

            // The dialog shows trace output while it is open, and stops listening when it closes.
            Trace.Write("shown", "Test");
            var box = dialog.Controls.OfType<TextBox>().Single();
            // Reads the text on the dialog's own thread. The trace category and message appear as
            // "category - message".
            Assert.Contains("Test - shown", (string)dialog.Invoke(new Func<string>(() => box.Text)));

            // Closing the dialog on its own thread lets Main return and stop hosting.
            dialog.Invoke(new Action(dialog.Close));

            Assert.True(main.Join(TimeSpan.FromSeconds(30)));
            EndpointClient.AssertClosed();
            // This write after the dialog has closed would fail the test if it still reached the
            // closed text box.
            Trace.Write("closed", "Test");
        }
    }
}
