namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The PLTM state info.
    /// </summary>
    [DataContract(Namespace = ComponentDataUris.PltmComponentDataNamespaeUri, Name = "PltmStateInfo")]
    public class PltmStateInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PltmStateInfo"/> class.
        /// </summary>
        /// <param name="currentState">
        /// The current state.
        /// </param>
        /// <param name="lastState">
        /// The last state.
        /// </param>
        /// <param name="plState">
        /// The PL state.
        /// </param>
        public PltmStateInfo(PltmState currentState, PltmState lastState, PltmState plState)
        {
            this.CurrentState = currentState;
            this.LastState = lastState;
            this.PlState = plState;
        }

        /// <summary>
        /// Gets CurrentState.
        /// </summary>
        [DataMember]
        public PltmState CurrentState { get; private set; }

        /// <summary>
        /// Gets LastState.
        /// </summary>
        [DataMember]
        public PltmState LastState { get; private set; }

        /// <summary>
        /// Gets PlState.
        /// </summary>
        [DataMember]
        public PltmState PlState { get; private set; }

        /// <summary>
        /// The set current state.
        /// </summary>
        /// <param name="newState">
        /// The new state.
        /// </param>
        public void SetCurrentState(PltmState newState)
        {
            // The old state is saved before it is overwritten. Setting the same state twice leaves
            // LastState equal to CurrentState.
            this.LastState = this.CurrentState;

            this.CurrentState = newState;
        }

        /// <summary>
        /// The set PL state.
        /// </summary>
        /// <param name="plState">
        /// The PL state.
        /// </param>
        public void SetPlState(PltmState plState)
        {
            // The PL state is tracked on its own, and changing it never updates LastState.
            this.PlState = plState;
        }
    }
}
