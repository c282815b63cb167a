using System.Globalization;

namespace Calretec.Imaging
{
    // Stand-ins for the hidden-string decoders the code calls: they decode nothing and answer a
    // token made from the id alone.

    internal static class Localizer
    {
        public static string GetString(int id) => id.ToString(CultureInfo.InvariantCulture);
    }

    internal static class Class
    {
        internal static class Runtime
        {
            public static string GetString(int id) => id.ToString(CultureInfo.InvariantCulture);
        }
    }
}

namespace System
{
    // Stand-in for the hidden-string decoder bb.mr: it decodes nothing and answers a token made
    // from the id alone.
    internal static class bb
    {
        public static string mr(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
