using System;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers
{
    /// <summary>
    /// Parses loosely typed boolean text from serialized data.
    /// </summary>
    public static class SerializationHelpers
    {
        /// <summary>
        /// Converts a string to a boolean - excepted values are:
        /// true, yes, y and 1, false no, n and 0
        /// </summary>
        /// <param name="input">string value to be converted to a boolean</param>
        /// <returns>returns a nullable boolean if a value exists, null otherwise</returns>
        public static Nullable<bool> ToBoolean(string input)
        {
            if (!string.IsNullOrWhiteSpace(input))
            {
                // Matching is case-insensitive and ignores surrounding whitespace.
                switch (input.ToUpperInvariant().Trim())
                {
                    case "TRUE":
                    case "YES":
                    case "Y":
                    case "1": return true;
                    case "FALSE":
                    case "NO":
                    case "N":
                    case "0": return false;
                }
            }

            // Null, blank or unrecognised text all give null rather than throwing.
            return null;
        }
    }
}
