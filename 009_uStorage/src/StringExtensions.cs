namespace uStorage;

public static class StringExtensions
{
    /// <summary>
    /// Keeps only characters at or above the space, so tabs, line breaks and other control
    /// characters are dropped; an empty string returns empty and a null string throws.
    /// </summary>
    public static string CleanNonAscii(this string str)
    {
        string result = string.Empty;

        for (int i = 0; i < str.Length; i++)
        {
            char chr = str[i];
            // Compares UTF-16 code units, so characters above 127 are kept despite the method
            // name.
            if (chr >= ' ') // space char
                result += chr;
        }

        return result;
    }
}
