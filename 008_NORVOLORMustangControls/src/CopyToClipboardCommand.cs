using System;
using System.Windows.Input;
using Microsoft.Research.DynamicDataDisplay;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Represents a command that copies the graph to the clipboard.
    /// </summary>
    public class CopyToClipboardCommand : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// Indicates whether or not the command is enabled.  Always returns <c>true</c>.
        /// </summary>
        /// <param name="parameter">Not used, can be <c>null</c>.</param>
        /// <returns>Always returns <c>true</c>.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the command.  This tells the graph to copy a renderable version of itself to the clipboard.
        /// </summary>
        /// <param name="parameter">An IRenderable instance.  The parameter must derive from an IRenderable
        /// instance otherwise an InvalidOperationException is thrown.</param>
        /// <exception cref="InvalidOperationException"><paramref name="parameter"/> is not an instance of IRenderable.</exception>
        public void Execute(object parameter)
        {
            // A parameter that is null or not IRenderable fails the cast and ends in the exception
            // below.
            var renderableContent = parameter as IRenderable;
            if (renderableContent == null)
                throw new InvalidOperationException("Copy to clipboard requires a renderable argument");

            // The render happens on every execution, so the copied image reflects the graph at the
            // moment of the command.
            var renderTargetBitmap = renderableContent.RenderBitmapSource(true);
            ClipboardHelper.TrySetImage(renderTargetBitmap);
        }

        #endregion

        #region ICommand Events

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion

        /// <summary>
        /// Updates the results of <see cref="CanExecute"/>.
        /// </summary>
        public void UpdateCanExecuteChanged()
        {
            // Raise is a helper extension; when nobody is subscribed the event is null, so it must
            // tolerate a null handler.
            CanExecuteChanged.Raise(this);
        }
    }
}
