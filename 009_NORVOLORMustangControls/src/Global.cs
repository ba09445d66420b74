/*
 * Builds pack URIs to resources embedded in this assembly. The short assembly name is computed
 * lazily and cached.
 */
using System;
using System.Reflection;

namespace NORVOLOR.Mustang.Controls
{
    static class Global
    {
        public static Uri MakePackUri(string relativeFile)
        {
            return new Uri("pack://application:,,,/" + AssemblyShortName + ";component/" + relativeFile);
        }

        static string assemblyShortName;

        static string AssemblyShortName
        {
            get
            {
                if (assemblyShortName == null)
                {
                    Assembly a = typeof(Global).Assembly;
                    // The short name is the text before the first comma of the assembly's display
                    // name.
                    assemblyShortName = a.ToString().Split(',')[0];
                }
                return assemblyShortName;
            }
        }
    }
}
