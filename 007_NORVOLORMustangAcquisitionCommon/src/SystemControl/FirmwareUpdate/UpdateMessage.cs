using System.Globalization;
using System.Linq;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate
{
    /// <summary>
    /// Represents a single message to the Saturn Software Updater component.
    /// </summary>
    public class UpdateMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateMessage"/> class.
        /// </summary>
        /// <param name="deviceVersion">The device protocol version.</param>
        /// <param name="command">The message command.</param>
        public UpdateMessage(UpdateProtocolVersion deviceVersion, UpdateCommand command)
        {
            // Parameters stays null with this constructor; Equals and ToString both allow for
            // that.
            this.Command = command;
            this.DeviceVersion = deviceVersion;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateMessage"/> class.
        /// </summary>
        /// <param name="deviceVersion">The device protocol version.</param>
        /// <param name="command">The message command.</param>
        /// <param name="parameters">The message parameters.</param>
        public UpdateMessage(UpdateProtocolVersion deviceVersion, UpdateCommand command, params string[] parameters)
            : this(deviceVersion, command)
        {
            // Called with no extra arguments, params yields an empty array, not null, so such a
            // message does not equal one built with the two-argument constructor.
            this.Parameters = parameters;
        }

        /// <summary>
        /// Gets the command for this message.
        /// </summary>
        public UpdateCommand Command
        {
            get;
        }
        
        /// <summary>
        /// Gets the device protocol version.
        /// </summary>
        public UpdateProtocolVersion DeviceVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the parameters for this message.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Shh")]
        public string[] Parameters
        {
            get;
        }

        /// <summary>
        /// Overridden equality operator.
        /// </summary>
        /// <param name="obj">The other object against which to compare.</param>
        /// <returns>True if equal; otherwise false.</returns>
        public override bool Equals(object obj)
        {
            var other = obj as UpdateMessage;
            if (other == null)
            {
                return false;
            }

            if (this.Parameters != null && other.Parameters == null)
            {
                return false;
            }

            if (this.Parameters == null && other.Parameters != null)
            {
                return false;
            }

            if (this.Parameters != null)
            {
                // Parameters are compared as sets, not in order. Duplicates can make unequal
                // arrays match, for example ["a","a"] and ["a","b"].
                if (this.Parameters.Count() != other.Parameters.Count())
                {
                    return false;
                }

                foreach (var p in this.Parameters)
                {
                    if (!other.Parameters.Contains(p))
                    {
                        return false;
                    }
                }
            }

            return this.Command == other.Command && this.DeviceVersion == other.DeviceVersion;
        }

        /// <summary>
        /// Overridden hash code operator.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // The hash comes from the command and version compared in Equals, so equal messages
            // hash alike.
            return ((int)this.Command * 397) ^ (int)this.DeviceVersion;
        }

        /// <summary>
        /// Gets the string representation of the message.
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString()
        {
            // Parameters are joined with spaces, so a parameter that contains a space cannot be
            // told apart in this text.
            return string.Format(
                CultureInfo.InvariantCulture,
                "\"SaturnFirmwareUpdateMessage\": {{Command:\"{0}\", DeviceVersion:\"{1}\", Parameters:\"{2}\"}}",
                this.Command,
                this.DeviceVersion,
                string.Join(" ", this.Parameters ?? new string[] { }));
        }
    }
}
