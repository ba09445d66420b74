namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// An exception thrown by the PropertyObject when it cannot obtain an object to the property that was requested
    /// </summary>
    [Serializable]
    public class PropertyBagEventHandlingException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBagEventHandlingException"/> class.
        /// </summary>
        public PropertyBagEventHandlingException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBagEventHandlingException"/> class.
        /// </summary>
        /// <param name="message">The message associated with the exception</param>
        public PropertyBagEventHandlingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBagEventHandlingException"/> class.
        /// </summary>
        /// <param name="message">The message associated with the exception</param>
        /// <param name="inner">The inner exception that caused this exception to be thrown</param>
        public PropertyBagEventHandlingException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBagEventHandlingException" /> class.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected PropertyBagEventHandlingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
