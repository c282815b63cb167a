/*
 * Converts between enum values and member names; GetName yields null for undefined values, and
 * parsing ignores case.
 */
namespace Calretec.Core
{
    using Calretec.Core.Properties;
    using System;

    public static class CommonUtil
    {
        public static string EnumToString<T>(Enum value)
        {
            return Enum.GetName(typeof(T), value);
        }

        public static T EnumFromString<T>(string s)
        {
            return (T)Enum.Parse(typeof(T), s, true);
        }
    }
}
