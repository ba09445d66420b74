/*
 * Runs the program as a Windows service that hosts ExtenderControlServer through a WCF ServiceHost
 * created with no base addresses. StartService replaces any existing host and opens a new one, and
 * it only logs timeout and communication failures. OnStart then checks the host state and throws
 * if the open failed. StopService and Dispose close the shared host field.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;

using log4net;

using NORVOLOR.Extender.Server;

namespace NORVOLOR.Extender.Service
{
    public class ExtenderNTService : ServiceBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null before the first start and after StopService; it can still hold an unopened host,
        /// because StartService swallows open errors.
        /// </summary>
        private ServiceHost host;
        private IContainer components = null;

        public ExtenderNTService()
        {
            this.InitializeComponent();
        }

        internal void StartService()
        {
            Log.Info("Start to run NT Service.");
            try
            {
                // Closing the old host before replacing it keeps a repeated start from leaving an
                // earlier host open.
                if (host != null)
                {
                    host.Close();
                }

                host = new ServiceHost(typeof(ExtenderControlServer), new Uri[] { });

                host.Open();

                Log.Info("NT Service is running.");
            }
            catch (System.TimeoutException te)
            {
                // Failures are only logged, so callers must check host.State to learn that the
                // open did not succeed, as OnStart does.
                Log.ErrorFormat("An TimeoutException was received. {0}", te.Message);
            }
            catch (CommunicationException ce)
            {
                Log.ErrorFormat("An CommunicationException was received. {0}", ce.Message);
            }
        }

        internal void StopService()
        {
            Log.Info("Start to stop NT Service.");
            try
            {
                if (host != null)
                {
                    host.Close();
                    // Clearing the field lets Dispose and a later start skip a host that is
                    // already closed.
                    host = null;
                }

                Log.Info("NT Service has been stopped.");
            }
            catch (System.TimeoutException te)
            {
                Log.ErrorFormat("An TimeoutException was received. {0}", te.Message);
            }
            catch (CommunicationException ce)
            {
                Log.ErrorFormat("An CommunicationException was received. {0}", ce.Message);
            }
        }

        protected override void OnStart(string[] args)
        {
            this.StartService();
            // StartService never rethrows, so this check is what turns a failed open into an
            // exception that reports a failed start; the broken host is aborted and cleared first.
            if (host == null || host.State != CommunicationState.Opened)
            {
                if (host != null)
                {
                    host.Abort();
                    host = null;
                }

                throw new InvalidOperationException("The service host could not be opened.");
            }
        }

        protected override void OnStop()
        {
            this.StopService();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (host != null)
                {
                    host.Close();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "NORVOLOR Extender Service";
        }
    }
}
