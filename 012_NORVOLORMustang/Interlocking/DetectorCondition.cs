/*
 * Derives one detector's interlock state from two nullable inputs: each setter stores its value
 * and then recomputes, pushing the result into the owned InterlockCondition, which notifies
 * watchers only on a real change.
 */
namespace NORVOLOR.Mustang.Interlocking
{
    /// <summary>
    /// A detector is interlocked while it is inserted and not safe, and unknown until both states are known.
    /// </summary>
    internal sealed class DetectorCondition : IDetectorCondition
    {
        private bool? safeState;
        private bool? insertionState;

        public bool? SafeState
        {
            get
            {
                return safeState;
            }

            set
            {
                safeState = value;
                Update();
            }
        }

        public bool? InsertionState
        {
            get
            {
                return insertionState;
            }

            set
            {
                insertionState = value;
                Update();
            }
        }

        public InterlockCondition InterlockCondition { get; } = new InterlockCondition();

        private void Update()
        {
            // Either state still null gives Unknown, even when the other one alone would decide
            // the outcome.
            if (safeState == null || insertionState == null)
            {
                InterlockCondition.CurrentState = EConditionState.Unknown;
            }
            else
            {
                // Only inserted and not safe interlocks: inserted true with safe false gives
                // Interlocked, while not inserted gives NotInterlocked whatever the safe state is.
                InterlockCondition.CurrentState = insertionState.Value && !safeState.Value ? EConditionState.Interlocked : EConditionState.NotInterlocked;
            }
        }
    }
}
