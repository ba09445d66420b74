using System;
using System.Windows.Input;
using NORVOLOR.Mustang.Utilities;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Represents a command that can be performed on a graph.
    /// </summary>
    public abstract class GraphCommandBase : ICommand
    {
        /// <summary>
        /// Called when the command should be executed.
        /// </summary>
        /// <param name="graph">The graph that the command will be performed on.</param>
        protected abstract void OnExecute(IGraph graph);

        #region ICommand Members

        /// <summary>
        /// Indicates whether or not the command is enabled.
        /// </summary>
        /// <param name="parameter">An instance of the graph element that represents an <see cref="IGraph"/> or an <see cref="IGraphHost"/>.</param>
        /// <returns>The result of <see cref="OnCanExecute"/>.</returns>
        public bool CanExecute(object parameter)
        {
            return OnCanExecute(parameter);
        }

        /// <summary>
        /// Executes the command on the specified graph.
        /// </summary>
        /// <param name="parameter">An instance of the graph element that represents an <see cref="IGraph"/> or an <see cref="IGraphHost"/>.</param>
        /// <exception cref="InvalidOperationException"><paramref name="parameter"/> is not an <see cref="IGraphHost"/> or an <see cref="IGraph"/>.</exception>
        public void Execute(object parameter)
        {
            // Throws InvalidOperationException before OnExecute is called if no IGraph can be
            // found, so overrides always receive a non-null graph.
            var graph = UnwrapDataGraph(parameter);
            OnExecute(graph);
        }

        #endregion

        #region ICommand Events

        /// <summary>
        /// Raised when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion

        /// <summary>
        /// Updates the <see cref="CanExecute"/> value.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Copying to a local keeps the null check and the invoke on the same delegate even if
            // a handler unsubscribes in between.
            EventHandler handler = CanExecuteChanged;
            if (handler == null)
                return;

            handler.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Indicates whether or not the command is enabled.
        /// </summary>
        /// <param name="parameter">An instance of the graph element that represents an <see cref="IGraph"/> or an <see cref="IGraphHost"/>.</param>
        /// <returns>Always returns <c>true</c>.</returns>
        protected virtual bool OnCanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Gets the <see cref="IGraph"/> from the specified parameter.
        /// </summary>
        /// <param name="parameter">Either an <see cref="IGraph"/> or an <see cref="IGraphHost"/>.</param>
        /// <returns>The extracted <see cref="IGraph"/>.</returns>
        /// <exception cref="InvalidOperationException">The <see cref="IGraph"/> could not be found.</exception>
        private static IGraph UnwrapDataGraph(object parameter)
        {
            // A parameter that is itself an IGraph takes precedence over treating it as a host.
            var graph = parameter as IGraph;
            if (graph == null)
            {
                var graphHost = parameter as IGraphHost;
                if (graphHost != null)
                    graph = graphHost.Graph;
            }

            // Also reached when a host is given but its Graph is null.
            if (graph == null)
                throw new InvalidOperationException("The command could not be executed as an IGraph instance could not be found");

            return graph;
        }
    }
}
