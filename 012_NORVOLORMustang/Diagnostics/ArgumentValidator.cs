using System;

namespace NORVOLOR.Mustang.Diagnostics
{
    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class ArgumentValidator
    {
        /// <summary>Throws ArgumentNullException when the argument is null.</summary>
        public static void ThrowIfNull(object argument, string parameterName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }
    }
}
