namespace Calretec.WinUI;

/// <summary>
/// The program's lookup of its hidden strings (glyphs, font names, keys). The decoded table is
/// not held by any part: each lookup answers a token made from its key alone, so keys stay distinct.
/// </summary>
public static class ResourceLookup
{
    public static string aey(int key) => key.ToString(System.Globalization.CultureInfo.InvariantCulture);

    public static string GetString(int key) => key.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
