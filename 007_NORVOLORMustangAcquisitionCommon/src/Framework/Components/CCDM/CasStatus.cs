using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
    /// <summary>
    /// Cas statusClone for Updated Status Report Types
    /// </summary>
    [DataContract(Name = "CasStatus", Namespace = "http://vendor.example/saturn/common/ccdm")]
    public class CasStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CasStatus" /> class.
        /// </summary>
        /// <param name="portIndex">Index of the port.</param>
        /// <param name="acquiring">if set to <c>true</c> [acquiring].</param>
        /// <param name="moving">if set to <c>true</c> [moving].</param>
        /// <param name="powered">if set to <c>true</c> [powered].</param>
        public CasStatus(byte portIndex, bool acquiring, bool moving, bool powered)
        {
            // All values are set only here and sent as data members; the type defines no equality
            // override, so two instances compare by reference.
            PortIndex = portIndex;
            Acquiring = acquiring;
            Moving = moving;
            Powered = powered;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CasStatus" /> is acquiring.
        /// </summary>
        /// <value><c>true</c> if acquiring; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool Acquiring { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CasStatus" /> is moving.
        /// </summary>
        /// <value><c>true</c> if moving; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool Moving { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CasStatus" /> is powered.
        /// </summary>
        /// <value><c>true</c> if powered; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool Powered { get; private set; }

        /// <summary>
        /// Gets or sets the index of the port.
        /// </summary>
        /// <value>The index of the port.</value>
        [DataMember]
        public byte PortIndex { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // The invariant culture keeps the text the same whatever the machine's locale is.
            return string.Format(CultureInfo.InvariantCulture, "PortIndex: {0}, Powered: {1}, Acquiring: {2}, Moving: {3}", PortIndex, Powered, Acquiring, Moving);
        }
    }
}
