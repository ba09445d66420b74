using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
    /// <summary>
    /// CAS Diagnostic state.
    /// </summary>
    [DataContract(Name = "CasDiagnosticState", Namespace = "http://vendor.example/saturn/common/ccdm")]
    public class CasDiagnosticState : IEquatable<CasDiagnosticState>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CasDiagnosticState"/> class.
        /// </summary>
        /// <param name="portIndex">Index of the port.</param>
        /// <param name="acquiringDrive">if set to <c>true</c> [acquiring driver].</param>
        /// <param name="acquiringOutputEnable">if set to <c>true</c> [acquiring output enable].</param>
        /// <param name="bias">if set to <c>true</c> [bias].</param>
        /// <param name="movingDrive">if set to <c>true</c> [moving driver].</param>
        /// <param name="movingOutputEnable">if set to <c>true</c> [moving output enable].</param>
        /// <param name="termination">if set to <c>true</c> [termination].</param>
        public CasDiagnosticState(
            byte portIndex,
            bool acquiringDrive,
            bool acquiringOutputEnable,
            bool bias,
            bool movingDrive,
            bool movingOutputEnable,
            bool termination)
        {
            // Only PortIndex is fixed after construction, because the other flags have public
            // setters.
            PortIndex = portIndex;
            AcquiringDrive = acquiringDrive;
            AcquiringOutputEnable = acquiringOutputEnable;
            Bias = bias;
            MovingDrive = movingDrive;
            MovingOutputEnable = movingOutputEnable;
            Termination = termination;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [acquiring driver].
        /// </summary>
        /// <value><c>true</c> if [acquiring driver]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool AcquiringDrive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [acquiring output enable].
        /// </summary>
        /// <value><c>true</c> if [acquiring output enable]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool AcquiringOutputEnable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [bias].
        /// </summary>
        /// <value><c>true</c> if [bias]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool Bias { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [moving driver].
        /// </summary>
        /// <value><c>true</c> if [moving driver]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool MovingDrive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [moving output enable].
        /// </summary>
        /// <value><c>true</c> if [moving output enable]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool MovingOutputEnable { get; set; }

        /// <summary>
        /// Gets the index of the port.
        /// </summary>
        /// <value>The index of the port.</value>
        [DataMember]
        public byte PortIndex { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CasDiagnosticState"/> is termination.
        /// </summary>
        /// <value><c>true</c> if termination; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool Termination { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return
                string.Format(
                    CultureInfo.InvariantCulture,
                    "PortIndex: {0}, Bias: {1}, Termination: {2}, Acq drive: {3}, Acq output enable: {4}, Mov driver: {5}, Mov output enable: {6}",
                    PortIndex,
                    Bias,
                    Termination,
                    AcquiringDrive,
                    AcquiringOutputEnable,
                    MovingDrive,
                    MovingOutputEnable);
        }

        /// <summary>
        /// The exact runtime type must match, so a derived instance never equals a base instance
        /// with the same flags.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return Equals(obj as CasDiagnosticState);
        }

        public bool Equals(CasDiagnosticState other)
        {
            // If parameter is null, return false.
            if ((object)other == null)
            {
                return false;
            }

            // Every flag and the port index have to match; this is the same set of fields that
            // GetHashCode uses.
            return
                (AcquiringDrive == other.AcquiringDrive) &&
                (AcquiringOutputEnable == other.AcquiringOutputEnable) &&
                (Bias == other.Bias) &&
                (MovingDrive == other.MovingDrive) &&
                (MovingOutputEnable == other.MovingOutputEnable) &&
                (PortIndex == other.PortIndex) &&
                (Termination == other.Termination);
        }

        public override int GetHashCode()
        {
            // XOR of the bool hashes (1 or 0) cancels in pairs, so states that have the same
            // number of true flags and the same port often collide; that affects only speed, never
            // correctness.
            return AcquiringDrive.GetHashCode() ^
                AcquiringOutputEnable.GetHashCode() ^
                Bias.GetHashCode() ^
                MovingDrive.GetHashCode() ^
                MovingOutputEnable.GetHashCode() ^
                PortIndex.GetHashCode() ^
                Termination.GetHashCode();
        }

        /// <summary>
        /// Checks that the objects are equal.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(CasDiagnosticState a, CasDiagnosticState b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            // Return true if the fields match:
            return a.Equals(b);
        }

        /// <summary>
        /// Checks that the objects are not equal.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">The b.</param>
        /// <returns>If the operator is true.</returns>
        public static bool operator !=(CasDiagnosticState a, CasDiagnosticState b)
        {
            return !(a == b);
        }
    }
}
