using System;
using System.ServiceProcess;
using System.Reflection;
using System.Windows.Forms;

using log4net;

using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Extender.Service
{
    /// <summary>
    /// Any "/debug" argument, in any letter case, runs the service in this process behind a dialog.
    /// Otherwise the process is handed to the service control manager.
    /// </summary>
    public static class Program
    {
        private static readonly ILog Log;

        /// <summary>
        /// The product id is set before the logger is obtained; keep this order.
        /// </summary>
        static Program()
        {
            ProductInformation.SetCurrentProductId("Extender");
            Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        [STAThread]

        public static void Main(string[] args)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }

            foreach (string s in args)
            {
                if (s.Equals("/debug", StringComparison.OrdinalIgnoreCase))
                {
                    RunAsDebug();

                    return;
                }
            }

            RunAsService();
        }

        /// <summary>
        /// Runs the service in this process until the debug dialog is closed. It refuses to start
        /// while an installed service with the same name is in any state other than Stopped,
        /// because that copy would already be hosting the endpoint.
        /// </summary>
        private static void RunAsDebug()
        {
            try
            {
                Log.Debug("Extender Service starting with /debug command line switch.");

                // Create an instance of the service to run in the debugger
                ExtenderNTService EdsRemoteNTService = new ExtenderNTService();
                
                // Is an instance of this service already running and thus taking over the debug port?
                if (CheckForRunningService(EdsRemoteNTService.ServiceName) == true)
                {
                    // Display a warning that the service is already running as an actual service
                    MessageBox.Show("The service was not started as an installed service was found to be running.",
                        "Extender Service Debug Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                        default(MessageBoxOptions));
                }
                else
                {
                    // Start the OnStart-method of the created service object
                    EdsRemoteNTService.StartService();

                    // Create an object for the dialog box since it must use the OnStart/OnStop methods for proper functioning
                    DebugDialog ServiceDialog = new DebugDialog();

                    // Show the dialog box
                    ServiceDialog.ShowDialog();

                    // Halt the service
                    EdsRemoteNTService.StopService();

                    // Free the dialog box memory
                    ServiceDialog.Dispose();
                }

                // Free the service memory
                EdsRemoteNTService.Dispose();
                EdsRemoteNTService = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private static bool CheckForRunningService(string serviceName)
        {
            Boolean isRunning = false;
            ServiceController serviceController = new ServiceController(serviceName);

            // Status throws InvalidOperationException when no service of that name is installed,
            // so that case reports false.
            try
            {
                // Pending and paused states also count as running and block a debug start.
                if (serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    isRunning = true;
                }
            }
            catch (InvalidOperationException)
            {
                // Service isn't running, catch this exception and return false (IsRunning is initially set to false)
            }
            catch (NotImplementedException)
            {
                // Mono has no service control manager to ask, so this reports false as above.
            }

            serviceController.Dispose();

            return isRunning;
        }

        private static void RunAsService()
        {
            // ServiceBase.Run blocks until the service control manager stops the services in the
            // array.
            Log.Debug("NORVOLORRemoteService starting as service.");

            // Load the class into memory for running as an actual service
            // Notes:
            // 1) this is a ServicesBase function
            // 2) if more than one service is defined in this program, all services will be initialized by this function
            ServiceBase.Run(new ServiceBase[]
            {
                new ExtenderNTService()
            });
        }
    }
}
