/*
 * Records the outcome of a parallel CAS loopback test: whether a loopback was connected, on which
 * port, the two drive states that were set and the two states that were read back. Passed is
 * worked out from these on every read rather than stored. It carries no DataMember, so it is not
 * part of the serialized contract.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.FunctionalTest
{
    [DataContract(Name = "ParallelCasLoopbackTestResult", Namespace = NORVOLORNamespaces.FunctionalTest)]
    public class ParallelCasLoopbackTestResult
    {
        #region Constructors

        public ParallelCasLoopbackTestResult(bool loopbackConnected, byte loopbackPortIndex, bool acquiringDriveState, bool acquiringState, bool movingDriveState, bool movingState)
        {
            LoopbackConnected = loopbackConnected;
            LoopbackPortIndex = loopbackPortIndex;
            AcquiringDriveState = acquiringDriveState;
            AcquiringState = acquiringState;
            MovingDriveState = movingDriveState;
            MovingState = movingState;
        }

        #endregion
        #region Properties

        [DataMember]
        public bool AcquiringDriveState { get; private set; }

        [DataMember]
        public bool AcquiringState { get; private set; }

        [DataMember]
        public bool LoopbackConnected { get; private set; }

        [DataMember]
        public byte LoopbackPortIndex { get; private set; }

        [DataMember]
        public bool MovingDriveState { get; private set; }

        [DataMember]
        public bool MovingState { get; private set; }

        /// <summary>
        /// With a loopback connected, setting either drive requires both read-back states to be
        /// true, and with neither drive set the test passes whatever the readings. Without a
        /// loopback, each read-back state must equal its own drive state. Example: loopback
        /// connected, AcquiringDriveState true, AcquiringState true, MovingState false gives false
        /// at the first check.
        /// </summary>
        public bool Passed
        {
            get
            {
                if (LoopbackConnected)
                {
                    if (AcquiringDriveState)
                    {
                        if (! (AcquiringState && MovingState))
                        {
                            return false;
                        }
                    }

                    if (MovingDriveState)
                    {
                        if (! (MovingState && AcquiringState))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return (AcquiringState == AcquiringDriveState && MovingState == MovingDriveState);
                }
            }
        }

        #endregion
    }
}
