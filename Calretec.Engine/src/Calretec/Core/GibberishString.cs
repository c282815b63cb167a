namespace Calretec.Core
{
    /// <summary>
    /// The hidden-string decoder the code calls (Backdrop, RadialFilterBehavior,
    /// RadialFilterInfoViewModel). It decodes nothing: it returns a token made from its argument
    /// alone, so that the names registered with it stay distinct.
    /// </summary>
    public static class GibberishString
    {
        public static string hb(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
