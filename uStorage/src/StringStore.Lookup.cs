using System.Globalization;

static partial class StringStore
{
    /// <summary>
    /// Stand-in for the hidden-string lookup: decodes nothing and gives back the id as decimal
    /// text, so texts registered under different ids stay distinct.
    /// </summary>
    internal static string il(int id) => id.ToString(CultureInfo.InvariantCulture);
}
