using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities
{
    /// <summary>
    ///     The class that contains the meta data for a value object, e.g. it's value.
    /// </summary>
    /// <typeparam name="T">Type of data in value</typeparam>
    [DataContract(Name = "Capability", Namespace = "http://vendor.example/saturn/common/capabilities")]
    public class Capability<T> : ICapability
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="Capability{T}" /> class.
        /// </summary>
        /// <param name="value">
        ///     The value.
        /// </param>
        /// <param name="writeAccess">
        ///     The write access.
        /// </param>
        public Capability(T value, WriteAccess writeAccess)
        {
            // The one-argument constructor passes WriteAccess.None, so a capability built from a
            // value alone reports no write access.
            WriteAccess = writeAccess;
            // WriteAccess is set only at construction, but Value keeps a public setter, so the
            // value can change while the access level stays fixed.
            Value = value;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="Capability{T}" /> class.
        /// </summary>
        /// <param name="value">
        ///     The value.
        /// </param>
        public Capability(T value) : this(value, WriteAccess.None)
        {
        }

        /// <summary>
        ///     Gets the write access.
        /// </summary>
        [DataMember]
        public WriteAccess WriteAccess { get; private set; }

        /// <summary>
        ///     Gets the value.
        /// </summary>
        [DataMember]
        public T Value { get; set; }
    }
}
