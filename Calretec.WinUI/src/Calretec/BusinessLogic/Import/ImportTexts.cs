/*
 * The fixed English texts of the import progress page, one static class per text with a Value
 * member; counts are filled in with string.Format under the current culture.
 */
using System.Globalization;

namespace Calretec.BusinessLogic
{
    // The texts of the import progress page.

    public static class Import_Caption_Initializing
    {
        /// <summary>
        /// A property rather than a method, since this caption takes no count.
        /// </summary>
        public static string Value => "Initializing...";
    }

    public static class Import_CollectingFiles_Counting
    {
        public static string Value(int count) => string.Format(CultureInfo.CurrentCulture, "Counting files: {0}", count);
    }

    public static class Import_CollectingFiles_NumFiles
    {
        public static string Value(int count) => string.Format(CultureInfo.CurrentCulture, "{0} files", count);
    }

    public static class Import_CollectingFiles_NumFolders
    {
        public static string Value(int count) => string.Format(CultureInfo.CurrentCulture, "{0} folders", count);
    }

    public static class Import_CollectingFiles_Albums
    {
        public static string Value(int count) => string.Format(CultureInfo.CurrentCulture, "{0} albums", count);
    }

    public static class Import_CollectingFiles_Persons
    {
        public static string Value(int count) => string.Format(CultureInfo.CurrentCulture, "{0} people", count);
    }

    public static class Import_Details_NumPictures
    {
        /// <summary>
        /// Takes the files done and the total, for example Value(3, 10) gives "3 of 10 pictures".
        /// </summary>
        public static string Value(int done, int total) => string.Format(CultureInfo.CurrentCulture, "{0} of {1} pictures", done, total);
    }

    public static class Import_Result
    {
        /// <summary>
        /// The two counts match Job_Import's Added and Existing, for example Value(5, 2) gives "5
        /// added, 2 already in the library".
        /// </summary>
        public static string Value(int added, int existing) => string.Format(CultureInfo.CurrentCulture, "{0} added, {1} already in the library", added, existing);
    }
}
