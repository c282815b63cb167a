using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Calretec.Imaging.Helpers
{
    /// <summary>
    /// Represents a set of static methods needed for configuration of file extensions for dialog windows.
    /// </summary>
    public static class FilterHelper
    {
        /// <summary>
        /// Returns a common file filter for all image types specified.
        /// </summary>
        /// <param name="fileExtensionRegex"></param>
        /// <returns></returns>
        public static string GetCommonImageFileFilter(out Regex fileExtensionRegex, bool jpeg, bool tiff, bool png, bool bmp, bool wmp, bool gif, bool allfiles)
        {
            Dictionary<string, HashSet<string>> fileTypeToExtensionsMap = new Dictionary<string, HashSet<string>>();
            if (bmp)
                fileTypeToExtensionsMap.Add(string.Format(Properties.StringTable.Files, "Bitmap"), new HashSet<string> { "*.bmp" });
            if (gif)
                fileTypeToExtensionsMap.Add(string.Format(Properties.StringTable.Files, "Graphics Interchange Format"), new HashSet<string> { "*.gif" });
            if (jpeg)
                fileTypeToExtensionsMap.Add(string.Format(Properties.StringTable.Files, "Joint Photographic Experts Group"), new HashSet<string> { "*.jpg", "*.jpeg", "*.jpe" });
            if (png)
                fileTypeToExtensionsMap.Add(string.Format(Properties.StringTable.Files, "Portable Network Graphics"), new HashSet<string> { "*.png" });
            if (tiff)
                fileTypeToExtensionsMap.Add(string.Format(Properties.StringTable.Files, "Tagged Image File Format"), new HashSet<string> { "*.tif", "*.tiff" });
            if (wmp)
                fileTypeToExtensionsMap.Add(string.Format(Properties.StringTable.Files, "Windows Media Photo"), new HashSet<string> { "*.wmp" });

            return GenerateFileFilter(fileTypeToExtensionsMap, Properties.StringTable.AllFormats, allfiles, out fileExtensionRegex);
        }

        /// <summary>
        /// Generates and returns a new file dialog filter and stores it in fileExtensionRegex. Moreover, it generates a regular experssion allowing to check if a selected file exists in the filter.
        /// </summary>
        /// <param name="fileTypeToExtensionsMap">The file type and the associated extensions.</param>
        /// <param name="titleType">The title of the select supported combination.</param>
        /// <param name="allFiles">Determines if all files option is added in the filter.</param>
        /// <param name="fileExtensionRegex">The generated regular expression associated to the supported file extesnions.</param>
        /// <returns></returns>
        public static string GenerateFileFilter(Dictionary<string, HashSet<string>> fileTypeToExtensionsMap, string titleType, bool allFiles, out Regex fileExtensionRegex)
        {
            HashSet<string> supportedFileExtensions = new HashSet<string>();
            StringBuilder sb = new StringBuilder(), sbb = new StringBuilder();

            // the filter is generated this way:
            // [title]|[supported extensions]+([|Files (extensions)|extensions])+([|All Files])

            foreach (var keyValue in fileTypeToExtensionsMap.OrderBy(v => v.Key))
            {
                // Each type entry starts with its own separator because the combined entry always
                // comes before it.
                sb.Append('|');
                sb.Append(keyValue.Key);
                sb.Append(" (");

                string[] extensions = keyValue.Value.Where(extension => !string.IsNullOrEmpty(extension)).ToArray();

                sb.Append(string.Join(";", extensions)); // "Files (*.ext1;*.ext2;*.ext3;...)"
                sb.Append(")|");
                sb.Append(string.Join(";", extensions)); // "*.ext1;*.ext2;*.ext3;..."

                supportedFileExtensions.UnionWith(extensions);
            }
            if (allFiles)
            {
                sb.Append('|');
                sb.Append(Properties.StringTable.AllFiles + " (*.*)|*.*");
            }

            string[] supportedExtensions = supportedFileExtensions.Where(s => !string.IsNullOrEmpty(s)).ToArray();
            sbb.Append(titleType + "|");
            sbb.Append(string.Join(";", supportedExtensions)); // "titleType|*.ext1;*.ext2;*.ext3;..."

            // The pattern anchors each extension at the end of the name, with the leading '*'
            // dropped and dots escaped, and ignores case: "*.jpg" becomes "\.jpg" and matches
            // "A.JPG". Other regex metacharacters in an extension are not escaped.
            string regex = @"(" + string.Join("|", supportedFileExtensions.Select(ext => ext.TrimStart('*').Replace(".", @"\."))) + @")$";
            fileExtensionRegex = new Regex(regex, RegexOptions.IgnoreCase);

            sbb.Append(sb);
            return sbb.ToString();
        }

        /// <summary>
        /// Generates and returns a new save file dialog filter and stores it in fileExtensionRegex. Moreover, it generates a regular experssion allowing to check if a selected file exists in the filter.
        /// </summary>
        /// <param name="fileTypeToExtensionsMap">The file type and the associated extensions.</param>
        /// <param name="fileExtensionRegex">The generated regular expression associated to the supported file extesnions.</param>
        /// <returns></returns>
        public static string GenerateSaveFileFilter(Dictionary<string, HashSet<string>> fileTypeToExtensionsMap, out Regex fileExtensionRegex)
        {
            HashSet<string> supportedFileExtensions = new HashSet<string>();
            StringBuilder sb = new StringBuilder();

            foreach (var keyValue in fileTypeToExtensionsMap.OrderBy(v => v.Key))
            {
                // There is no leading combined entry here, so a separator goes only between
                // entries.
                if (sb.Length > 0)
                {
                    sb.Append('|');
                }
                sb.Append(keyValue.Key);
                sb.Append(" (");

                string[] extensions = keyValue.Value.Where(extension => !string.IsNullOrEmpty(extension)).ToArray();

                sb.Append(string.Join(";", extensions));
                sb.Append(")|");
                sb.Append(string.Join(";", extensions));

                supportedFileExtensions.UnionWith(extensions);
            }

            string regex = @"(" + string.Join("|", supportedFileExtensions.Select(ext => ext.TrimStart('*').Replace(".", @"\."))) + @")$";
            fileExtensionRegex = new Regex(regex, RegexOptions.IgnoreCase);

            return sb.ToString();
        }

        /// <summary>
        /// Generates and returns a new save file dialog filter.
        /// </summary>
        /// <param name="fileTypeToExtensionsMap">The file type and the associated extensions.</param>
        /// <returns></returns>
        public static string GenerateSaveFileFilter(Dictionary<string, HashSet<string>> fileTypeToExtensionsMap)
        {
            HashSet<string> supportedFileExtensions = new HashSet<string>();
            var sb = new StringBuilder();

            foreach (var keyValue in fileTypeToExtensionsMap.OrderBy(v => v.Key))
            {
                if (sb.Length > 0)
                {
                    sb.Append('|');
                }
                sb.Append(keyValue.Key);
                sb.Append(" (");

                string[] extensions = keyValue.Value.Where(extension => !string.IsNullOrEmpty(extension)).ToArray();

                sb.Append(string.Join(";", extensions));
                sb.Append(")|");
                sb.Append(string.Join(";", extensions));

                supportedFileExtensions.UnionWith(extensions);
            }
            return sb.ToString();
        }
    }
}
