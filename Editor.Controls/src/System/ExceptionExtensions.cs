using System;
using System.Text;

namespace System
{
    /// <summary>
    /// Exception Extensions
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Gets the string representation of the given exception and its inner exceptions.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>Exception string.</returns>
        public static string ToDebugString(this Exception exception)
        {
            var sb = new StringBuilder();

            // The outer exception is unindented. Every inner exception, however deep, gets the
            // same single space.
            var intent = @"";
            var e = exception;

            while (e != null)
            {
                sb.AppendLine($"{intent}{e.GetType().FullName}");
                sb.AppendLine($"{intent}{e.Message}");
                // StackTrace is null for an exception that was never thrown, which gives an empty
                // line.
                sb.AppendLine($"{intent}{e.StackTrace}");

                e = e.InnerException;
                intent = @" ";
            }

            return sb.ToString();
        }
    }
}
