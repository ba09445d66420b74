/*
 * Declares two internal sealed attributes carrying nullability data as bytes: NullableAttribute
 * holds a byte array, and NullableContextAttribute holds one byte. Neither may be applied more
 * than once to a target, and neither is inherited.
 */
namespace System.Runtime.CompilerServices
{
#pragma warning disable CS0169
#pragma warning disable CA1801

    using System;

    [AttributeUsage(
          AttributeTargets.Class
        | AttributeTargets.Property
        | AttributeTargets.Field
        | AttributeTargets.Event
        | AttributeTargets.Parameter
        | AttributeTargets.ReturnValue
        | AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Always an array: the single-byte constructor wraps its value in a one-element array.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Single value
        /// </summary>
        public NullableAttribute(byte a) => this.NullableFlags = new byte[] { a };

        /// <summary>
        /// Stores the given array itself rather than a copy, so later changes to it are visible
        /// through NullableFlags.
        /// </summary>
        public NullableAttribute(byte[] a) => this.NullableFlags = a;
    }

    [AttributeUsage(
          AttributeTargets.Class
        | AttributeTargets.Method
        | AttributeTargets.Interface
        | AttributeTargets.Delegate
        | AttributeTargets.Struct,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        /// <summary>
        /// Single value
        /// </summary>
        public NullableContextAttribute(byte a) => this.Flag = a;
    }
}
