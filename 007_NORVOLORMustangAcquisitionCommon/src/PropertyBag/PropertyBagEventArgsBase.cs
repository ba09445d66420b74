namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Base of the bag events: the path of the property concerned and the state sent with the change.
    /// </summary>
    [Serializable]
    [DataContract(Name = "PropertyBagEventArgsBase", Namespace = "http://schemas.example/saturn/common/propertybag")]
    [KnownType(typeof(PropertyChangedEventArgs))]
    [KnownType(typeof(PropertyObjectChangedEventArgs))]
    public class PropertyBagEventArgsBase : EventArgs
    {
        [DataMember(Name = "TimeStamp")]
        private DateTime timeStamp;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBagEventArgsBase"/> class.
        /// </summary>
        public PropertyBagEventArgsBase()
        {
            timeStamp = DateTime.UtcNow;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBagEventArgsBase"/> class as a copy.
        /// </summary>
        /// <param name="other">The event to copy (cannot be null).</param>
        public PropertyBagEventArgsBase(PropertyBagEventArgsBase other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            FullPath = other.FullPath;
            State = other.State;
            timeStamp = other.timeStamp;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBagEventArgsBase"/> class.
        /// </summary>
        /// <param name="fullPath">The full path of the property.</param>
        /// <param name="state">The state sent with the change.</param>
        public PropertyBagEventArgsBase(PropertyPath fullPath, object state)
            : this()
        {
            FullPath = fullPath;
            State = state;
        }

        /// <summary>Gets the full path of the property.</summary>
        [DataMember]
        public PropertyPath FullPath { get; private set; }

        /// <summary>Gets the state sent with the change: a value, a property object or its information.</summary>
        [DataMember]
        public object State { get; private set; }

        /// <summary>Gets the time since the event was raised.</summary>
        public TimeSpan Age
        {
            get { return DateTime.UtcNow - timeStamp.ToUniversalTime(); }
        }
    }
}
