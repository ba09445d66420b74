using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.TM3000
{
    /// <summary>
    /// Information on the setling done in the LED settings dialog.
    /// </summary>
    [DataContract(Name = "LedState", Namespace = "http://vendor.example/saturn/common/ed/detector/tm3000")]
    [Serializable]
    public class LedState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LedState"/> class.
        /// </summary>
        /// <param name="ledIdentifier">The led identifier.</param>
        /// <param name="on">Is the led on or off.</param>
        public LedState(LedIdentifier ledIdentifier, bool on)
        {
            // Both values are fixed after construction, apart from serialization; the class is
            // marked for both DataContract and binary serialization.
            LedIdentifier = ledIdentifier;
            On = on;
        }

        /// <summary>
        /// Gets the led identifier.
        /// </summary>
        /// <value>
        /// The led identifier.
        /// </value>
        [DataMember]
        public LedIdentifier LedIdentifier { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="LedState"/> is on.
        /// </summary>
        /// <value>
        ///   <c>true</c> if on; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool On { get; private set; }
    }
}
