using System.ComponentModel;

namespace NORVOLOR.Mustang.Interlocking
{
    /// <summary>
    /// The interlock state of a detector, which tells its watchers when it changes.
    /// </summary>
    public sealed class InterlockCondition : INotifyPropertyChanged
    {
        private EConditionState currentState;

        /// <summary>
        /// Raised when <see cref="CurrentState"/> changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the current interlock state.
        /// </summary>
        public EConditionState CurrentState
        {
            get
            {
                return currentState;
            }

            internal set
            {
                if (currentState == value)
                {
                    return;
                }

                currentState = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentState)));
            }
        }
    }
}
