using System;
using System.IO.Compression;
using Calretec.Common;

namespace Calretec.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Provides a platform-specific separator character used to separate directory levels in a path string that reflects a hierarchical file system organization.
        /// </summary>
        public static readonly char DirectorySeparatorChar = '\\';

        /// <summary>
        /// Provides a platform-specific alternate character used to separate directory levels in a path string that reflects a hierarchical file system organization.
        /// </summary>
        public static readonly char AltDirectorySeparatorChar = '/';

        /// <summary>
        /// Provides a platform-specific volume separator character.
        /// </summary>
        public static readonly char VolumeSeparatorChar = ':';

        /// <summary>
        /// Formats the size to human readable string, e.g. "123 KB".
        /// </summary>
        /// <param name="size">The size to format.</param>
        public static string FormatSize(ulong size)
        {
            // The unit labels come from resources. The largest unit is TB.
            string[] sizes = new string[] { Resources.Bytes, Resources.KB, Resources.MB, Resources.GB, Resources.TB };

            int order = 0;
            // The value is divided while it is 1024 or more, and the division rounds down. For
            // example, 1024 shows "1 KB", and 1536000 becomes 1500, then 1, and shows "1 MB".
            while (size >= 1024 && order < sizes.Length - 1) {
                order++;
                size /= 1024;
            }

            return string.Format("{0} {1}", size, sizes[order]);
        }

        #region See also:  https://msdn.microsoft.com/en-us/library/system.io.path.aspx
        internal static void CheckInvalidPathChars(string path, bool checkAdditional)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            if (FileHelper.HasIllegalCharacters(path, checkAdditional))
                throw new ArgumentException(Resources.Argument_InvalidPathChars);
        }

        /// <summary>
        /// The characters " &lt; &gt; | and all control characters below 32 count as illegal. When
        /// checkAdditional is true, ? and * are illegal too.
        /// </summary>
        internal static bool HasIllegalCharacters(string path, bool checkAdditional)
        {
            for (int i = 0; i < path.Length; i++)
            {
                int ch = path[i];
                if (ch == '"' || ch == '<' || (ch == '>' || ch == '|') || (ch < 32 || checkAdditional && (ch == '?' || ch == '*')))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the file name and extension of the specified path string.
        /// </summary>
        /// <remarks>
        /// An exception is thrown if the arguments contain illegal characters.
        /// </remarks>
        /// <param name="path">The path of the file.</param>
        public static string GetFileName(string path)
        {
            // A null path is returned as null and is not checked.
            if (path != null)
            {
                FileHelper.CheckInvalidPathChars(path, false);
                int length = path.Length;
                int index = length;
                while (--index >= 0)
                {
                    char ch = path[index];
                    // Returns whatever follows the last slash, backslash or colon. For example,
                    // "c:\a/b.txt" gives "b.txt". A path that ends in a separator gives an empty
                    // string.
                    if (ch == DirectorySeparatorChar || ch == AltDirectorySeparatorChar || ch == VolumeSeparatorChar)
                        return path.Substring(index + 1, length - index - 1);
                }
            }
            return path;
        }
        #endregion See also:  https://msdn.microsoft.com/en-us/library/system.io.path.aspx

    }
}
