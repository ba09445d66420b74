using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl
{
    /// <summary>
    /// Defines the host.
    /// </summary>
    [DataContract(Name = "HostDetails", Namespace = SystemControlConstants.DataContractNamespace)]
    public class HostDetails
    {
        /// <summary>
        /// Empty host details.
        /// </summary>
        private static readonly HostDetails empty = new HostDetails();

        /// <summary>
        /// Initializes a new instance of the <see cref="HostDetails"/> class.
        /// </summary>
        private HostDetails() : this(Guid.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostDetails"/> class.
        /// </summary>
        [JsonConstructor]
        public HostDetails(Guid uniqueIdentifier, string friendlyName)
        {
            // Values are stored as given; a null friendly name is allowed.
            this.UniqueIdentifier = uniqueIdentifier;
            this.FriendlyName = friendlyName;
        }

        /// <summary>
        /// Gets the empty hostdetails.
        /// </summary>
        public static HostDetails Empty
        {
            // Shared instance with an empty Guid and an empty name; it compares equal to any host
            // built with those same values.
            get { return empty; }
        }

        /// <summary>
        /// Gets the friendly name of the host.
        /// </summary>
        [DataMember]
        public string FriendlyName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the unique identifier of the host.
        /// </summary>
        [DataMember]
        public Guid UniqueIdentifier
        {
            get;
            private set;
        }

        /// <summary>
        /// Equals operator.
        /// </summary>
        /// <param name="hostDetails1">Host Details 1.</param>
        /// <param name="hostDetails2">Host Details 2.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public static bool operator ==(HostDetails hostDetails1, HostDetails hostDetails2)
        {
            // Uses 'is null' so the check does not recurse into this overloaded operator.
            if (hostDetails1 is null && hostDetails2 is null)
            {
                return true;
            }

            if (hostDetails1 is null || hostDetails2 is null)
            {
                return false;
            }

            return hostDetails1.Equals(hostDetails2);
        }

        /// <summary>
        /// Not equals operator.
        /// </summary>
        /// <param name="hostDetails1">Host Details 1.</param>
        /// <param name="hostDetails2">Host Details 2.</param>
        /// <returns>False if equal, true otherwise.</returns>
        public static bool operator !=(HostDetails hostDetails1, HostDetails hostDetails2)
        {
            return !(hostDetails1 == hostDetails2);
        }

        /// <summary>
        /// Determines whether the object is equal to this object.
        /// </summary>
        /// <param name="obj">The other object.</param>
        /// <returns>True if the objects are equal.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is HostDetails other))
            {
                return false;
            }

            if (this.UniqueIdentifier != other.UniqueIdentifier)
            {
                return false;
            }

            // The name is compared ignoring case, so the hash below must use a case-insensitive
            // comparer as well.
            if (string.Compare(this.FriendlyName, other.FriendlyName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the hashcode.
        /// </summary>
        /// <returns>The hashcode.</returns>
        public override int GetHashCode()
        {
            // FNV-style constants; the unchecked block lets the multiplication wrap instead of
            // throwing.
            const int HashingBase = unchecked((int)2166136261);
            const int HashingMultiplier = 16777619;

            unchecked
            {
                int hash = HashingBase;
                // A null name hashes as empty; Equals treats null and empty as different, which is
                // allowed because equal hashes need not mean equal values.
                hash = (hash * HashingMultiplier) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.FriendlyName ?? string.Empty);
                hash = (hash * HashingMultiplier) ^ this.UniqueIdentifier.GetHashCode();

                return hash;
            }
        }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String representation of the type.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", this.UniqueIdentifier, this.FriendlyName);
        }
    }
}
