using System;

namespace NORVOLOR.Mustang.PubSub.Utility
{
    /// <summary>
    /// A Dummy interface to support Id Functuion for the IdComparer class
    /// </summary>
    public interface IIdBase
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; }
    }
}
