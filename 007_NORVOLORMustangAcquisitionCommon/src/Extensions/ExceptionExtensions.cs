/*
 * Flattens an exception chain and turns it into text. GetInnerExceptions lazily yields the given
 * exception and then each InnerException in turn. The ToString extension appends each exception's
 * own ToString text, followed by a "---" line.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Because this is an iterator, the null check runs on first enumeration, not when the
        /// method is called.
        /// </summary>
        public static IEnumerable<Exception> GetInnerExceptions(this Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            var innerException = ex;
            do
            {
                yield return innerException;
                innerException = innerException.InnerException;
            }
            while (innerException != null);
        }

        public static string ToString(this IEnumerable<Exception> exCollection)
        {
            var sb = new StringBuilder();
            foreach (var ex in exCollection)
            {
                sb.AppendLine(ex.ToString());
                sb.AppendLine("---");
            }

            return sb.ToString();
        }
    }
}
