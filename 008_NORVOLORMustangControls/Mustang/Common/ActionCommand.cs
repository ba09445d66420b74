using System;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// A command that runs an action and can always execute.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action action;

        /// <summary>Initializes the command.</summary>
        public ActionCommand(Action action)
        {
            this.action = action ?? throw new ArgumentNullException(nameof(action));
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <inheritdoc />
        public bool CanExecute(object parameter) => true;

        /// <inheritdoc />
        public void Execute(object parameter) => action();
    }
}
