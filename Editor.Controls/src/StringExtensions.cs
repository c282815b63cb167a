/*
 * Extension helpers for text: an ASCII test for a char, and a converter that turns a '+'-joined
 * key gesture string into display text. The converter swaps the exact words Ctrl, Alt, Shift and
 * Win for names from ModifierKeyNames and keeps every other part as written.
 */
using System;
using System.Linq;
using System.Text;

namespace Calretec
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for code points 0 through 127.
        /// </summary>
        public static bool IsAscii(this char ch) => ch <= 127;

        /// <summary>
        /// For example, "Ctrl+S" becomes the Ctrl name from ModifierKeyNames, then "+S". Null input
        /// returns null. Matching is case-sensitive, so "ctrl" is kept as it is.
        /// </summary>
        public static string GetKeyDisplayString(this string keyGestures)
        {
            if (keyGestures == null) return null;
            var sb=new StringBuilder();
            foreach (var i in keyGestures.Split('+'))
            {
                // The test looks at the builder's length, so a leading empty part writes no
                // separator: "+A" gives "A".
                if (sb.Length > 0)
                {
                    sb.Append('+');
                }
                if (i == "Ctrl")
                {
                    sb.Append(ModifierKeyNames.CtrlKey());
                }
                else if (i == "Alt")
                {
                    sb.Append(ModifierKeyNames.AltKey());
                }
                else if (i == "Shift")
                {
                    sb.Append(ModifierKeyNames.ShiftKey());
                }
                else if (i == "Win")
                {
                    sb.Append(ModifierKeyNames.WinKey());
                }
                else
                {
                    sb.Append(i);
                }
            }
            return sb.ToString();
        }
    }
}
