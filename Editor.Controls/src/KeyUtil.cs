/*
 * Turns a gesture string such as "Ctrl+Shift+S" into display text. It splits the string on '+',
 * replaces Ctrl, Shift, Alt and Win with their resource strings, and keeps other keys as written.
 */
using System;

namespace Calretec
{
    public class KeyUtil
    {
        #region Constructor

        public KeyUtil()
        {
        }

        #endregion Constructor




        public static string GetKeyDisplayString(string keyGestures)
        {
            if (keyGestures == null)
                return null;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Matching is exact and case-sensitive, so "ctrl" is kept as typed.
            string[] keys = keyGestures.Split(new char[] { '+' });

            foreach(string key in keys)
            {
                // Whether a '+' is added depends on the text already written. Empty leading parts
                // therefore add no separator, so "+A" gives "A".
                if (sb.Length > 0)
                    sb.Append('+');

                if (key == "Ctrl")
                {
                    sb.Append(Resources.Ctrl);
                }
                else if (key == "Shift")
                {
                    sb.Append(Resources.Shift);
                }
                else if (key == "Alt")
                {
                    sb.Append(Resources.Alt);
                }
                else if (key == "Win")
                {
                    sb.Append(Resources.Win);
                }
                else
                {
                    sb.Append(key);
                }
            }

            return sb.ToString();
        }
    }
}
