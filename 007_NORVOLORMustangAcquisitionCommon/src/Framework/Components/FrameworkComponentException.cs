namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Detail for FrameworkComponentException.
    /// </summary>
    [Serializable]
    public class FrameworkComponentException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrameworkComponentException"/> class.
        /// </summary>
        public FrameworkComponentException()
        {
            // Default constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameworkComponentException"/> class.
        /// </summary>
        /// <param name="message">The error message.</param>
        public FrameworkComponentException(string message)
            : base(message)
        {
            // creates a Framework Component Exception with a Message
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameworkComponentException"/> class.
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="inner">The inner.</param>
        public FrameworkComponentException(string message, Exception inner)
            : base(message, inner)
        {
            // creates a Framework Component Exception with a Message and inner
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameworkComponentException"/> class.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        protected FrameworkComponentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Special Serialization Architecture
        }
    }
}
