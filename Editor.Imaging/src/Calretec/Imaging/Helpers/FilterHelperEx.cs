/*
 * Builds file-dialog filter strings for image files by grouping extensions under the file-type
 * names found in the Windows registry, and lists the programs registered to open an extension. The
 * static constructor collects, once, the extensions of every installed WIC bitmap decoder plus
 * .bmp and .wmp into sets keyed by type name. The filter methods widen each requested extension to
 * all decoder extensions sharing its type, then pass the map to FilterHelper for formatting.
 * GetFileType resolves each type name and records extensions whose lookup raises SecurityException
 * in a shared public dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Calretec.Imaging.WICInterop;

namespace Calretec.Imaging.Helpers
{
    /// <summary>
    /// Represents a set of static methods needed for configuration of file extensions for dialog windows.
    /// </summary>
    public static class FilterHelperEx
    {
        /// <summary>
        /// Maps a type name from GetFileType to its "*.ext" patterns; two extensions whose types
        /// resolve to the same name share one set.
        /// </summary>
        static Dictionary<string, HashSet<string>> flattenedDecoderDict = new Dictionary<string, HashSet<string>>();
        static Dictionary<string, HashSet<string>> flattenedDecoderDictRAW = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// The static constructor fills this with the same entries as flattenedDecoderDict;
        /// GetCodecBasedImageFileFilter reads it when includeRAW is set.
        /// </summary>
        static Dictionary<string, HashSet<string>> flattenedDecoderDictAll = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// The collected dictionary of file extensions throwing SecurityException.
        /// </summary>
        public static Dictionary<string, SecurityException> FileExtensionsThrowingSecurityException = new Dictionary<string, SecurityException>();

        /// <summary>
        /// Runs once before the class is first used and queries the registry once per extension
        /// through GetFileType, so SecurityException entries are recorded during type
        /// initialization. Each extension is merged into both flattenedDecoderDict and
        /// flattenedDecoderDictAll.
        /// </summary>
        static FilterHelperEx()
        {
            // some common formats always supported by WPF:
            FlattenAndMergeGeneric(flattenedDecoderDict, ".bmp");
            FlattenAndMergeGeneric(flattenedDecoderDictAll, ".bmp");
            FlattenAndMergeGeneric(flattenedDecoderDict, ".wmp");
            FlattenAndMergeGeneric(flattenedDecoderDictAll, ".wmp");

            // iterate over installed WIC decoders
            foreach (IWICBitmapDecoderInfo decoderInfo in WicHelper.GetBitmapDecoderInfos())
            {
                // A decoder reports its extensions as one comma-separated string; empty items from
                // doubled or trailing commas are dropped.
                foreach (string extension in WicHelper.GetString(decoderInfo.GetFileExtensions).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    FlattenAndMergeGeneric(flattenedDecoderDict, extension);
                    FlattenAndMergeGeneric(flattenedDecoderDictAll, extension);
                }
            }
        }

        public static bool IsRawFileType(string ext)
        {
            // ext is given without its dot and matched case-insensitively by lower-casing it, in
            // the "*.ext" form the sets hold. This reads only flattenedDecoderDictRAW, which nothing
            // in the static constructor fills.
            return flattenedDecoderDictRAW.Any(v => v.Value.Contains("*." + ext.ToLowerInvariant()));
        }

        /// <summary>
        /// Adds the extension to the set stored under its type name, creating the set on first use.
        /// The extension is lower-cased first, so ".PNG" and ".png" both give "*.png" under one
        /// key, and a repeat is absorbed by the HashSet.
        /// </summary>
        static void FlattenAndMergeGeneric(Dictionary<string, HashSet<string>> typeMap, string extension)
        {
            string lowerCasedExtension = extension.ToLowerInvariant();
            string key = GetFileType(lowerCasedExtension);
            string value = "*" + lowerCasedExtension;

            HashSet<string> extensions;
            if (!typeMap.TryGetValue(key, out extensions))
            {
                extensions = new HashSet<string>();
                typeMap.Add(key, extensions);
            }
            extensions.Add(value);
        }

        /// <summary>
        /// Gets the programs registered in the Win registry under "Open with" for current extension, keyed by their file description.
        /// </summary>
        /// <param name="fileExtension">The searched file extension.</param>
        /// <returns></returns>
        public static Dictionary<string, string> GetOpenWithList(string fileExtension)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            // Subkey names under the extension's OpenWithList key, later looked up as
            // Applications\<name>\shell\open\command.
            List<string> listCurrentMachine = new List<string>();
            // Value names under the extension's OpenWithProgIds key, each treated as a class name
            // whose shell\open\command is read.
            List<string> listCurrentUser = new List<string>();

            // A failure while reading the extension key keeps the lists as filled so far, and the
            // method still resolves whatever they hold, possibly nothing.
            try
            {
                using (RegistryKey key_extension = Registry.ClassesRoot.OpenSubKey(fileExtension))
                {
                    if (key_extension != null)
                    {
                        string[] subKeys = key_extension.GetSubKeyNames();

                        // Contains on the name array is an ordinal, case-sensitive match.
                        if (subKeys.Contains("OpenWithList"))
                        {
                            using (RegistryKey key_openWithListCurrentMachine = key_extension.OpenSubKey("OpenWithList"))
                            {
                                if (key_openWithListCurrentMachine != null)
                                {
                                    listCurrentMachine.AddRange(key_openWithListCurrentMachine.GetSubKeyNames());
                                }
                            }
                        }
                        if (subKeys.Contains("OpenWithProgIds"))
                        {
                            using (RegistryKey key_openWithProgIds = key_extension.OpenSubKey("OpenWithProgIds"))
                            {
                                if (key_openWithProgIds != null)
                                {
                                    listCurrentUser.AddRange(key_openWithProgIds.GetValueNames());
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            for (int i = 0; i < listCurrentMachine.Count; i++)
            {
                using (RegistryKey key_OpenWithList = Registry.ClassesRoot.OpenSubKey(@"Applications\" + listCurrentMachine[i] + @"\shell\open\command"))
                {
                    if (key_OpenWithList != null)
                    {
                        // The default value of a command key is the command line used to open a
                        // file.
                        string value = key_OpenWithList.GetValue(null, null) as string;
                        if (!string.IsNullOrEmpty(value))
                        {
                            string exePath = string.Empty;
                            try
                            {
                                // Removes the quoted "%1" placeholder so only the program part and
                                // any other arguments remain.
                                string subStr = value.Replace("\"%1\"", string.Empty);
                                // A quoted path is read up to its closing quote: "\"x.exe\"
                                // \"%1\"" gives x.exe. An unquoted command is cut after the first
                                // ".exe", found case-insensitively: "x.EXE /p" gives x.EXE.
                                if (subStr.StartsWith("\""))
                                {

                                    int index2 = subStr.IndexOf('\"', 1);
                                    if (index2 != -1)
                                    {
                                        exePath = subStr.Substring(1, index2 - 1);
                                    }
                                }
                                else
                                {
                                    int index = subStr.ToLowerInvariant().IndexOf(".exe");
                                    if (index != -1)
                                    {
                                        exePath = subStr.Substring(0, index + 4);
                                    }
                                }

                                if (!string.IsNullOrEmpty(exePath))
                                {

                                    // The program's file description becomes the key. Reading a
                                    // missing file, or adding a null or already present
                                    // description, throws, and the catch skips that program, so
                                    // the first program with a given description wins.
                                    var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(exePath);

                                    if (info != null)
                                        result.Add(info.FileDescription, value);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }


            // The path is taken from the second character up to the next quote, which is the
            // program path when the command starts with a quoted path. With no such quote,
            // Substring throws and the entry is skipped. A description already added by the loop
            // above is skipped the same way.
            for (int i = 0; i < listCurrentUser.Count; i++)
            {
                using (RegistryKey key_OpenWithList_CurrentUser = Registry.ClassesRoot.OpenSubKey(listCurrentUser[i] + @"\shell\open\command"))
                {
                    if (key_OpenWithList_CurrentUser != null)
                    {
                        string value = key_OpenWithList_CurrentUser.GetValue(null, null) as string;
                        if (!string.IsNullOrEmpty(value))
                        {
                            try
                            {
                                string subStr = value.Replace("\"%1\"", string.Empty);

                                var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(subStr.Substring(1, subStr.IndexOf('\"', 1) - 1));

                                if (info != null)
                                    result.Add(info.FileDescription, value);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a file dialog filter generated from given file extensions.
        /// </summary>
        /// <param name="extensions">The file extensions used in generation of the file extensions.</param>
        /// <returns></returns>
        public static string GetSaveImageFileFilter(string[] extensions)
        {
            string typeKey;
            Dictionary<string, HashSet<string>> fileTypeToExtensionsMap;
            HashSet<string> extensionsSupportedSoFar = new HashSet<string>();
            fileTypeToExtensionsMap = new Dictionary<string, HashSet<string>>();
            // Each extension, given with its dot as ".png", is mapped to its type name. If the
            // installed decoders know that type, all their extensions of that type are offered;
            // otherwise only the one given is. Passing only ".tif" thus also offers every other
            // decoder extension whose type resolves to the same name.
            foreach (string extension in extensions)
            {
                string lowerCasedExtension = extension.ToLowerInvariant();
                typeKey = GetFileType(lowerCasedExtension);
                string typeValue = "*" + lowerCasedExtension;
                extensionsSupportedSoFar.Add(typeValue);
                HashSet<string> extensionsList;
                if (!fileTypeToExtensionsMap.TryGetValue(typeKey, out extensionsList))
                {
                    extensionsList = new HashSet<string>();
                    fileTypeToExtensionsMap.Add(typeKey, extensionsList);
                }
                if (flattenedDecoderDict.ContainsKey(typeKey))
                {
                    foreach (var v in flattenedDecoderDict[typeKey])
                        extensionsList.Add(v);
                }
                else
                {
                    extensionsList.Add(typeValue);
                }
            }

            // Formats one entry per type with no combined entry, no all-files option and no regex.
            return FilterHelper.GenerateSaveFileFilter(fileTypeToExtensionsMap);
        }

        /// <summary>
        /// Returns a file dialog filter generated from given file extensions and stores it in fileExtensionRegex.
        /// </summary>
        /// <param name="extensions">The file extensions used in generation of the file extensions.</param>
        /// <param name="fileExtensionRegex">The rergular expression which file extensions matches.</param>
        /// <returns></returns>
        public static string GetSaveImageFileFilter(string[] extensions, out Regex fileExtensionRegex)
        {
            string typeKey;
            Dictionary<string, HashSet<string>> fileTypeToExtensionsMap;
            HashSet<string> extensionsSupportedSoFar = new HashSet<string>();
            fileTypeToExtensionsMap = new Dictionary<string, HashSet<string>>();
            // Groups extensions the same way as the overload above; only the final call differs.
            foreach (string extension in extensions)
            {
                string lowerCasedExtension = extension.ToLowerInvariant();
                typeKey = GetFileType(lowerCasedExtension);
                string typeValue = "*" + lowerCasedExtension;
                extensionsSupportedSoFar.Add(typeValue);
                HashSet<string> extensionsList;
                if (!fileTypeToExtensionsMap.TryGetValue(typeKey, out extensionsList))
                {
                    extensionsList = new HashSet<string>();
                    fileTypeToExtensionsMap.Add(typeKey, extensionsList);
                }
                if (flattenedDecoderDict.ContainsKey(typeKey))
                {
                    foreach (var v in flattenedDecoderDict[typeKey])
                        extensionsList.Add(v);
                }
                else
                {
                    extensionsList.Add(typeValue);
                }
            }

            // Also builds a case-insensitive regex matching names that end in any offered
            // extension.
            return FilterHelper.GenerateSaveFileFilter(fileTypeToExtensionsMap, out fileExtensionRegex);
        }

        /// <summary>
        /// Returns a file dialog filter generated from given file extensions and stores it in fileExtensionRegex.
        /// </summary>
        /// <param name="extensions">The file extensions used in generation of the file extensions.</param>
        /// <param name="allFiles">Determines if all files option is added in the filter.</param>
        /// <param name="fileExtensionRegex">The rergular expression which file extensions matches.</param>
        /// <returns></returns>
        public static string GetOpenImageFileFilter(string[] extensions, bool allFiles, out Regex fileExtensionRegex)
        {
            string typeKey;
            Dictionary<string, HashSet<string>> fileTypeToExtensionsMap;
            HashSet<string> extensionsSupportedSoFar = new HashSet<string>();
            fileTypeToExtensionsMap = new Dictionary<string, HashSet<string>>();
            // Groups extensions as the save filters do.
            foreach (string extension in extensions)
            {
                string lowerCasedExtension = extension.ToLowerInvariant();
                typeKey = GetFileType(lowerCasedExtension);
                string typeValue = "*" + lowerCasedExtension;
                extensionsSupportedSoFar.Add(typeValue);
                HashSet<string> extensionsList;
                if (!fileTypeToExtensionsMap.TryGetValue(typeKey, out extensionsList))
                {
                    extensionsList = new HashSet<string>();
                    fileTypeToExtensionsMap.Add(typeKey, extensionsList);
                }
                if (flattenedDecoderDict.ContainsKey(typeKey))
                {
                    foreach (var v in flattenedDecoderDict[typeKey])
                        extensionsList.Add(v);
                }
                else
                {
                    extensionsList.Add(typeValue);
                }
            }

            // Puts a combined entry listing every grouped pattern first and, when allFiles is set,
            // appends an all-files entry.
            return FilterHelper.GenerateFileFilter(fileTypeToExtensionsMap, Properties.StringTable.AllFormats, allFiles, out fileExtensionRegex);
        }

        /// <summary>
        /// Returns a file dialog filter from codecs stored and installed on the computer and stores it in fileExtensionRegex.
        /// </summary>
        /// <param name="allFiles">Determines if all files option is added in the filter.</param>
        /// <param name="fileExtensionRegex">The rergular expression which file extensions matches.</param>
        /// <returns></returns>
        public static string GetCodecBasedImageFileFilter(bool allFiles, out Regex fileExtensionRegex, bool includeRAW)
        {
            // Both dictionaries are filled with the same extensions by the static constructor and
            // changed nowhere else, so includeRAW picks the dictionary but not different content.
            if (includeRAW)
                return FilterHelper.GenerateFileFilter(flattenedDecoderDictAll, Properties.StringTable.AllFormats, allFiles, out fileExtensionRegex);
            return FilterHelper.GenerateFileFilter(flattenedDecoderDict, Properties.StringTable.AllFormats, allFiles, out fileExtensionRegex);
        }

        /// <summary>
        /// Gets the file type from the registry for current extension. If none is found, the upper-cased extension followed by " File" is returned.
        /// </summary>
        /// <param name="fileExtension">The searched file extension.</param>
        /// <returns></returns>
        public static string GetFileType(string fileExtension)
        {
            // Two registry steps: the extension key's default value names a class, and that class
            // key's default value is the displayed type name. If either step yields nothing, the
            // fixed names below are used.
            string result = null;
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(fileExtension))
                {
                    if (key != null)
                    {
                        result = key.GetValue(null, null) as string;
                    }
                }

                if (!string.IsNullOrEmpty(result))
                {
                    using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(result))
                    {
                        if (key != null)
                        {
                            string typeKey = key.GetValue(null, null) as string;
                            if (!string.IsNullOrEmpty(typeKey))
                            {
                                // This one type name is returned as a different fixed string, so
                                // extensions resolving to it group under that string.
                                if (typeKey == "WMPhotoEditor.WMPhoto.Document")
                                {
                                    return "WMPhotoEditor.WMPhotoFile.1";
                                }
                                return typeKey;
                            }
                        }
                    }
                }
            }
            catch (SecurityException ex)
            {
                // Only the first SecurityException per extension is kept, wrapped with the
                // extension in its message. Other exception types are not caught here and reach
                // the caller.
                if (!FileExtensionsThrowingSecurityException.ContainsKey(fileExtension))
                    FileExtensionsThrowingSecurityException.Add(fileExtension, new SecurityException("The extension " + fileExtension + " was not found due to SecurityException, see InnerExceptions", ex));
            }

            // These fixed names apply only when the registry gave no type name. The comparisons
            // are case-sensitive, and the callers in this class pass lower-cased extensions.
            if (fileExtension == ".jxr")
            {
                return "Microsoft HD Photo File";
            }
            if (fileExtension == ".xar")
            {
                return "Extensible Archive";
            }
            if (fileExtension == ".wmp" || fileExtension == ".wdp")
            {
                return "Windows Media Photo File";
            }
            // Last fallback: ".abc" gives "ABC File".
            return (fileExtension.TrimStart('.').ToUpperInvariant() + " File");
        }
    }
}
