namespace Microsoft.CodeAnalysis
{
    using System;

    /// <summary>
    /// Compiler-recognised marker attribute defined locally for targets that lack it.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedAttribute"/> class.
        /// </summary>
        public EmbeddedAttribute()
        { }
    }
} 
