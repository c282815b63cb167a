/*
 * Extension that returns a same-length copy of a string with every character below 0x20, such as
 * tab or newline, turned into a space.
 */
using System.Text;

namespace GraphicProcessor.Metadata
{
    public static class StringExtensions
    {
        /// <summary>
        /// Заменяет управляющие символы (меньше 0x20) на пробел.
        /// </summary>
        public static string ReplaceControlChars(this string str)
        {
            StringBuilder result = new StringBuilder(str);

            for (int i = 0; i < str.Length; i++)
                if (str[i] < 0x20)
                    result[i] = ' ';

            return result.ToString();
        }
    }
}
