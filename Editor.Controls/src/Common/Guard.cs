/*
 * Static checks that throw the standard argument exceptions carrying the caller's parameter name;
 * passing a null message leaves the framework's default text.
 */
namespace Calretec.Common
{
    /// <summary>
    /// Argument checks shared by the file system, the document model and the locale helpers.
    /// </summary>
    public static class Guard
    {
        public static void CheckForNull(object value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
        }

        /// <summary>
        /// The uint and the int are both widened before comparing, so a minValue of zero or less
        /// never throws.
        /// </summary>
        public static void CheckForOutOfRange(uint value, string paramName, int minValue)
        {
            if (value < minValue)
                throw new ArgumentOutOfRangeException(paramName, value, null);
        }

        public static void CheckStringForNullOrEmpty(string value, string paramName = null, bool allowEmpty = false)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
            // Empty strings pass only with allowEmpty; white space always passes.
            if (!allowEmpty && value.Length == 0)
                throw new ArgumentException(null, paramName);
        }
    }
}
