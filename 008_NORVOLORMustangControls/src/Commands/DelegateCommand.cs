/*
 * Wraps a parameterless action as an ICommand that can always run. Execute ignores its parameter
 * and calls the action, while RaiseCanExecuteChanged lets callers fire CanExecuteChanged by hand.
 */
using System;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Commands
{
    public class DelegateCommand : ICommand
    {
        #region Fields

        private Action execute;

        #endregion Fields

        #region Constructors

        public DelegateCommand(Action executeMethod)
        {
            // Rejecting null here means Execute never has to check the action.
            if (executeMethod == null)
            {
                throw new ArgumentNullException(nameof(executeMethod));
            }

            this.execute = executeMethod;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Raises the <see cref="ICommand.CanExecuteChanged"/> event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion Methods

        #region Interface ICommand

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Always true, so bound controls stay enabled whatever the parameter.
            return true;
        }

        public void Execute(object parameter)
        {
            this.execute();
        }

        #endregion Interface ICommand
    }
}
