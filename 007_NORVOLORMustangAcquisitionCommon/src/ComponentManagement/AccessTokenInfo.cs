using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Trace information on an access token.
    /// </summary>
    public class AccessTokenInfo
    {
        /// <summary>
        /// When the token itself was creation *UTC).
        /// </summary>
        private DateTime creationTime;

        /// <summary>
        /// When the token was last accessed (UTC).
        /// </summary>
        private DateTime lastAccessTime;

        /// <summary>
        /// Initializes a new instance of the AccessTokenInfo class.
        /// </summary>
        /// <param name="accessToken">The access token.</param>
        public AccessTokenInfo(AccessToken accessToken)
        {
            // All times are UTC, so ages are unaffected by local clock or time zone changes.
            this.AccessToken = accessToken;
            this.creationTime = DateTime.UtcNow;
            // A new token counts as just accessed, so AccessAge starts at zero.
            this.lastAccessTime = this.creationTime;
        }

        /// <summary>
        /// Gets or sets the access token.
        /// </summary>
        [DataMember]
        public AccessToken AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the token age (last read from token as serializable).
        /// </summary>
        [DataMember]
        public TimeSpan TokenAge
        {
            // Derived on each read, so the value keeps growing between reads.
            get
            {
                return DateTime.UtcNow - this.creationTime;
            }

            // Setting an age moves the creation time back by that amount, so a deserialized age
            // continues counting from the moment it is restored.
            set
            {
                this.creationTime = DateTime.UtcNow - value;
            }
        }

        /// <summary>
        /// Update the last accessed time.
        /// </summary>
        public void Accessed()
        {
            this.lastAccessTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Gets the time since last access.
        /// </summary>
        public TimeSpan AccessAge
        {
            get
            {
                return DateTime.UtcNow - this.lastAccessTime;
            }
        }

        /// <summary>
        /// Returns the string representation.
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[token: {0}]", this.AccessToken);
        }
    }
}
