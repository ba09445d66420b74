using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.CCDM
{
    /// <summary>
    /// Functional module activity statusClone for Updated status report types
    /// </summary>
    [DataContract(Name = "FunctionalModuleActivityStatus", Namespace = "http://vendor.example/saturn/common/components/ccdm")]
    public class FunctionalModuleActivityStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalModuleActivityStatus" /> class.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="poweredDown">if set to <c>true</c> [powered down].</param>
        /// <param name="fieldBusy">if set to <c>true</c> [field busy].</param>
        /// <param name="pixelBusy">if set to <c>true</c> [pixel busy].</param>
        public FunctionalModuleActivityStatus(int location, bool poweredDown, bool fieldBusy, bool pixelBusy)
        {
            // All values are set only here and sent as data members; the type does not override
            // equality, so two instances compare by reference.
            Location = location;
            FieldBusy = fieldBusy;
            PixelBusy = pixelBusy;
            PoweredDown = poweredDown;
        }

        /// <summary>
        /// Gets a value indicating whether [field busy].
        /// </summary>
        /// <value><c>true</c> if [field busy]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool FieldBusy { get; private set; }

        /// <summary>
        /// Gets the location.
        /// </summary>
        /// <value>The location.</value>
        [DataMember]
        public int Location { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [pixel busy].
        /// </summary>
        /// <value><c>true</c> if [pixel busy]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool PixelBusy { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [powered down].
        /// </summary>
        /// <value><c>true</c> if [powered down]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool PoweredDown { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            // The invariant culture keeps the text the same whatever the machine's locale is.
            return string.Format(CultureInfo.InvariantCulture, "Location: {0}, Powered down: {1}, Field busy: {2}, Pixel busy: {3}", Location, PoweredDown, FieldBusy, PixelBusy);
        }
    }
}
