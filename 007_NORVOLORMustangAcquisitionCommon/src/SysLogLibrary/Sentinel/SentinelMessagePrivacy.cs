namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel
{
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

/// <summary>
/// The privacy levels for Sentinel Message information
/// </summary>
public static class SentinelMessagePrivacy
{
    /// <summary>
    /// This data will be less sensitive than Personal, but it's still the type of info
    /// that we wouldn't want to share publicly.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification="Enumeration values are not combinable")]
    [DataContract(Namespace = "http://schemas.vendor.example/saturn/common/sentinel", Name = "Privacy")]
    public enum Privacy
    {
        /// <summary>
        /// No log or client privacy applies or intended. GDPR can be in force.
        /// </summary>
        None = 0,

        /// <summary>
        /// This data will not be supplied externally by default, but may be as part of a 
        /// request for an incident report.
        /// Anonymity and privacy must be upheld where possible
        /// </summary>
        Personal = 1,

        /// <summary>
        /// The majority of the data included in the log is deemed company confidential and
        /// may only be distributed internally.
        /// Anonymity and privacy must be upheld where possible
        /// </summary>
        Company = 2,

        /// <summary>
        /// The data in this message includes direct identifiers, such as name, staff ID,
        /// birth date or geographic address. Identifiers of this nature are prohibited unless
        /// indirect identifiers have been derived and the direct identifiers are redacted.
        /// Such messages can only be used to supply data under anonymised form.
        /// Systems using DirectIdentifiable messages must provide mechanism for adding
        /// derived identifiers to the messages within the client boundary before being sent to secured log
        /// and adding a redacted destination before log forwarding services.
        /// </summary>
        DirectIdentifiable = 4,

        /// <summary>
        /// Indirect identifiers — Quasi-identifiers are information that
        /// do not uniquely identify the data subject but when combined can become identifying data and
        /// present a risk to individual reidentification. Messages containing these identifiers
        /// shall have <see cref="DerivedIdentifiable"/> privacy tag. Only after this privacy field has
        /// been added can the message be encrypted.
        /// </summary>
        DerivedIdentifiable = 8,

        /// <summary>
        /// The message does not contain direct or indirect identifiers but contains
        /// general usage information that may be analysed to correlate uses and events.
        /// It may be anonymous or pseudonymised for privacy reasons.
        /// </summary>
        Usage = 16,

        /// <summary>
        /// The log is confidential and can not be shared with anyone except sysadmin purposes.
        /// </summary>
        Private = 32,
    };
}
}
