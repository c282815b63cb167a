// Helpers the obfuscator put in place of plain calls; written as their call sites need them.

/// <summary>
/// A guard whose check is not known; it does nothing.
/// </summary>
internal static class bg
{
    public static void px(string value, string paramName, bool flag)
    {
    }
}
