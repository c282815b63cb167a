// Stand-in for the string decoder the code calls and no part holds. It decodes nothing: it returns
// a token made from its argument alone.

internal static class k
{
    public static string ce(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
