using System;
using System.Globalization;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Class representing an access token acquired from the framework for a calling component.
    /// </summary>
    [DataContract(Name = "AccessToken", Namespace = Constants.DataContractNamespace)]
    public class AccessToken
    {
        /// <summary>
        /// Initializes a new instance of the AccessToken class.
        /// </summary>
        /// <param name="descriptor">Component descriptor.</param>
        /// <param name="tokenId">Token identifier.</param>
        /// <param name="owner">Owner, if any, of the token; should be provided if the client is not otherwise identifiable.</param>
        [JsonConstructor]
        public AccessToken(ComponentDescriptor descriptor, Guid tokenId, string owner)
        {
            // The JsonConstructor parameter names must match the property names for Json.NET to
            // bind them on deserialization.
            this.Descriptor = descriptor;
            this.TokenId = tokenId;
            this.Owner = owner;
        }

        /// <summary>
        /// Gets the component descriptor.
        /// </summary>
        [DataMember]
        public ComponentDescriptor Descriptor { get; private set; }

        /// <summary>
        /// Gets the token Id
        /// </summary>
        [DataMember]
        public Guid TokenId { get; private set; }

        /// <summary>
        /// Gets or Sets the owner
        /// </summary>
        [DataMember]
        public string Owner { get; set; }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>String representation of the type.</returns>
        public override string ToString()
        {
            // SYS-REQ-10108 AccessToken should include the owner in the token.
            return string.Format(CultureInfo.InvariantCulture, "[id: {0}; descriptor: {1}; owner: {2}]", this.TokenId, Descriptor, Owner ?? "-");
        }
    }
}
