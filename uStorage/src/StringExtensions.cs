namespace uStorage;

public static class StringExtensions
{
    /// <summary>
    /// Keeps only characters at or above the space, so tabs, line breaks and other control
    /// characters are dropped; an empty string returns empty and a null string throws.
    /// </summary>
    public static string RemoveControlChars(this string str)
    {
        string result = string.Empty;

        for (int i = 0; i < str.Length; i++)
        {
            char chr = str[i];
            // Compares UTF-16 code units, so characters above 127 are kept.
            if (chr >= ' ') // space char
                result += chr;
        }

        return result;
    }

    /// <summary>
    /// Whether the path is the folder itself or lies below it: the match ends at a separator, so
    /// C:\Pics\Older is not below C:\Pics\Old.
    /// </summary>
    public static bool IsFolderOrBelow(this string path, string folder, StringComparison comparison)
    {
        return path.StartsWith(folder, comparison)
               && (folder.EndsWith('\\') || path.Length == folder.Length || path[folder.Length] == '\\');
    }
}
