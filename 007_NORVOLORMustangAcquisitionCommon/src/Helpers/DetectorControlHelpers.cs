/*
 * Translates slide-level enum values into the detector-control vocabulary. IsMoving reduces a
 * slide activity to a motion flag, and the two To methods map slide positions and activities onto
 * insertion and movement values. Each is a stateless extension method built on a switch, so they
 * can be called in any order. Values that are not listed fall back to false or to the target's
 * Unknown value instead of throwing.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DetectorControl.Insertion;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Slide;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers
{
    public static class DetectorControlHelpers
    {
        /// <summary>
        /// Returns true for the five activities listed below and false for NotMoving, Unknown and
        /// any other value.
        /// </summary>
        public static bool IsMoving(this SlideActivity slideActivity)
        {
            switch (slideActivity)
            {
                // These activities count as motion, including the generic Moving value. Unknown
                // returns false here, although ToMovementActivity maps both Moving and Unknown to Unknown.
                case SlideActivity.AutoRetracting:
                case SlideActivity.Moving:
                case SlideActivity.Homing:
                case SlideActivity.MovingIn:
                case SlideActivity.MovingOut:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Each named slide position maps to the insertion state of the same name. Unknown, and any
        /// value not listed (for example an integer cast outside the enum), maps to
        /// InsertionPositionState.Unknown.
        /// </summary>
        public static InsertionPositionState ToInsertionPositionState(this SlidePositionState slidePositionState)
        {
            switch (slidePositionState)
            {
                case SlidePositionState.Autoretracted:
                    return InsertionPositionState.Autoretracted;
                case SlidePositionState.Fault:
                    return InsertionPositionState.Fault;
                case SlidePositionState.In:
                    return InsertionPositionState.In;
                case SlidePositionState.Indeterminate:
                    return InsertionPositionState.Indeterminate;
                case SlidePositionState.Intermediate:
                    return InsertionPositionState.Intermediate;
                case SlidePositionState.Out:
                    return InsertionPositionState.Out;
                case SlidePositionState.SoftStopPosition:
                    return InsertionPositionState.SoftStopPosition;
                case SlidePositionState.Unknown:
                default:
                    return InsertionPositionState.Unknown;
            }
        }

        /// <summary>
        /// MovingIn becomes Inserting, MovingOut becomes Retracting and NotMoving becomes Idle.
        /// Moving has no counterpart here, so it falls to Unknown along with Unknown and any
        /// unlisted value.
        /// </summary>
        public static MovementActivity ToMovementActivity(this SlideActivity slideActivity)
        {
            switch (slideActivity)
            {
                case SlideActivity.AutoRetracting:
                    return MovementActivity.AutoRetracting;
                case SlideActivity.Homing:
                    return MovementActivity.Homing;
                case SlideActivity.MovingIn:
                    return MovementActivity.Inserting;
                case SlideActivity.MovingOut:
                    return MovementActivity.Retracting;
                case SlideActivity.NotMoving:
                    return MovementActivity.Idle;
                case SlideActivity.Unknown:
                case SlideActivity.Moving:
                default:
                    return MovementActivity.Unknown;
            }
        }
    }
}
