namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Runtime.Serialization;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Resolves the type names that arrive in JSON and binary messages, and refuses every type that is not
    /// the project's own, a plain value, an exception, or an array or generic collection of these.
    /// </summary>
    public class KnownTypesBinder : DefaultSerializationBinder
    {
        /// <summary>
        /// The binder that the message readers share.
        /// </summary>
        public static readonly KnownTypesBinder Instance = new KnownTypesBinder();

        /// <summary>
        /// Resolves a type name.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly that holds the type.</param>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>The type.</returns>
        /// <exception cref="SerializationException">The type is not one that messages carry.</exception>
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = base.BindToType(assemblyName, typeName);
            if (!IsKnown(type))
            {
                throw new SerializationException(string.Format("Type {0} is not accepted in a message", type));
            }

            return type;
        }

        private static bool IsKnown(Type type)
        {
            if (type.IsArray)
            {
                return IsKnown(type.GetElementType());
            }

            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                return (definition == typeof(Nullable<>) || definition.Namespace == "System.Collections.Generic" || IsOwn(definition))
                       && type.GetGenericArguments().All(IsKnown);
            }

            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                   || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(ArrayList)
                   || typeof(Exception).IsAssignableFrom(type)
                   || IsOwn(type);
        }

        private static bool IsOwn(Type type)
        {
            return type.Namespace != null && type.Namespace.StartsWith("NORVOLOR.", StringComparison.Ordinal);
        }
    }
}
