using System.Windows;
using System.Windows.Media;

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

/// <summary>
/// Comparisons of the pan and zoom presenter: kq is "close to", kr "less than", ks "greater than"
/// (each beyond that closeness) and kt "is not a number".
/// </summary>
internal static class ai
{
    public static bool kq(double value1, double value2) => value1.IsClose(value2);

    public static bool kq(Size size1, Size size2) => size1.Width.IsClose(size2.Width) && size1.Height.IsClose(size2.Height);

    public static bool kq(Vector vector1, Vector vector2) => vector1.X.IsClose(vector2.X) && vector1.Y.IsClose(vector2.Y);

    public static bool kr(double value1, double value2) => value1.LessThan(value2);

    public static bool ks(double value1, double value2) => value1.GreaterThan(value2);

    public static bool kt(double value) => double.IsNaN(value);
}
