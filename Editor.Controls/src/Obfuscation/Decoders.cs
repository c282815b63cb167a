// Stand-ins for the string decoders the code calls and no part holds. They decode nothing: each
// returns a token made from its argument alone, so that names built with them stay distinct.

internal static class StringDecoder
{
    public static string Decode(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);

    public static string mb(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
}

internal static class ap
{
    public static string mb(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
}

internal static class ResourceStrings
{
    public static string mb(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
