/*
 * An exception type with no members of its own: each constructor hands its arguments to Exception,
 * so callers can catch it by type.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System;

    [Serializable]
    public class ParameterListPropertyException : Exception
    {
        public ParameterListPropertyException() { }

        public ParameterListPropertyException (string message) : base (message) { }

        public ParameterListPropertyException (string message, Exception inner) : base (message, inner) { }

        /// <summary>
        /// Lets the Serializable type be rebuilt from serialized data, with the base class
        /// restoring its state.
        /// </summary>
        protected ParameterListPropertyException (
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base (info, context) { }
    }
}
