/*
 * Exception for a configuration identifier that differs from the one expected. It keeps both
 * identifiers as ActualId and ExpectedId, alongside the usual message and inner exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Configuration
{
    [Serializable]
    public class ConfigurationIdException : Exception
    {
        /// <summary>
        /// No message is passed to the base class, so the default exception message applies.
        /// </summary>
        public ConfigurationIdException(ushort actualId, ushort expectedId)
        {
            ActualId = actualId;
            ExpectedId = expectedId;
        }

        public ConfigurationIdException(ushort id, ushort expectedId, string message)
            : base(message)
        {
            ActualId = id;
            ExpectedId = expectedId;
        }

        public ConfigurationIdException(ushort id, ushort expectedId, string message, Exception inner)
            : base(message, inner)
        {
            ActualId = id;
            ExpectedId = expectedId;
        }

        protected ConfigurationIdException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Adds both identifiers to the serialization data ahead of the base exception's fields. A
        /// null info throws ArgumentNullException before anything is written.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            info.AddValue("ActualId", ActualId, typeof(string));
            info.AddValue("ExpectedId", ExpectedId, typeof(string));

            base.GetObjectData(info, context);
        }

        public ushort ActualId { get; private set; }

        public ushort ExpectedId { get; private set; }

    }
}
