using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    /// <summary>
    /// Implementation of the generic exception.
    /// </summary>
    [Serializable]
    public class ComponentManagerException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the ComponentManagerException class.
        /// </summary>
        public ComponentManagerException() 
        {
        }

        /// <summary>
        /// Initializes a new instance of the ComponentManagerException class.
        /// </summary>
        /// <param name="message">
        /// General message that gives basic information about the exception.
        /// </param>
        public ComponentManagerException(string message)
            : base(message) 
        {
        }

        /// <summary>
        /// Initializes a new instance of the ComponentManagerException class.
        /// </summary>
        /// <param name="message">
        /// General message that gives basic information about the exception.
        /// </param>
        /// <param name="inner">
        /// The exception message that indicates the reason this exception is thrown.
        /// </param>
        public ComponentManagerException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ComponentManagerException class.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">StreamingContext detailing the source and destination context for the serialized value.</param>
        protected ComponentManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {            
        }
    }
}
