/*
 * Runs a caller-supplied Func<bool> on a worker thread while a wait cursor shows, then closes the
 * dialog window and passes the function's result on as its DialogResult. The window must hand
 * itself over through SetWindow before OnLoaded runs, since both OnLoaded and the Closing handler
 * use the stored Window. DisableClosing blocks closes while it is true and is cleared before the
 * model closes the window itself.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using log4net;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls.ProgressBarDialog
{
    /// <summary>
    /// This class is the presentation model for the <see cref="ProgressBarWindow" />.
    /// </summary>
    public class ProgressBarPresentationModel : IProgressBarPresentationModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ProgressBarPresentationModel));

        public ProgressBarPresentationModel()
        {
            WindowTitle = string.Empty;
            IsIndeterminate = false;
            DisableClosing = false;
            // If the delegate throws, MethodResult keeps this false, so the dialog closes with
            // DialogResult false.
            MethodResult = false;

            OnLoadedCommand = new ActionCommand(OnLoaded);
            MethodToRun = null;
        }

        public Func<bool>  MethodToRun { get; set; }

        public ICommand OnLoadedCommand { get; set; }

        public string WindowTitle { get; set; }

        public bool IsIndeterminate { get; set; }

        public bool DisableClosing { get; set; }

        public Window Window { get; private set; }

        public bool? MethodResult { get; private set; }

        /// <summary>
        /// This method allows the presentation model access to the window so that it can set the windows dialog results.
        /// </summary>
        /// <param name="window">The window.</param>
        public void SetWindow(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }

            Window = window;
            // Subscribing here lets OnClose veto closes while DisableClosing is true, and
            // otherwise copy MethodResult into DialogResult.
            Window.Closing += OnClose;
        }

        public void OnLoaded()
        {
            if (MethodToRun == null)
            {
                Log.Error("ProgressBarPresentationModel:No method set in the func MethodToRun");
                return;
            }

            // When no window has been set, nothing runs; the async lambda hands control back to
            // Invoke at its first await, so OnLoaded does not wait for the delegate to finish.
            Window?.Dispatcher.Invoke(async () =>
                                {
                                    Mouse.OverrideCursor = Cursors.Wait;

                                    try
                                    {
                                        // The delegate runs on a thread-pool thread so the UI
                                        // stays responsive; ConfigureAwait(true) resumes on the
                                        // dispatcher thread, where the cursor, MethodResult and
                                        // the window may be touched.
                                        var result = await Task.Run(() =>
                                                                    {
                                                                        return MethodToRun?.Invoke();
                                                                    }).ConfigureAwait(true);

                                        MethodResult = result;
                                    }
                                    catch (Exception e)
                                    {
                                        Log.Error("ProgressBarPresentationModel:Delegate encountered an exception: " + e.Message);
                                    }
                                    finally
                                    {
                                        Mouse.OverrideCursor = null;
                                        // Clearing DisableClosing first lets OnClose accept the
                                        // Close below.
                                        DisableClosing = false;
                                        Window.Close();
                                    }
                                });
        }

        public void OnClose(object sender, CancelEventArgs e)
        {
            if (DisableClosing)  
            { 
                e.Cancel = true; 
            } 
            else 
            { 
                Window.DialogResult = MethodResult;
                e.Cancel = false;
            }
        }
    }
}
