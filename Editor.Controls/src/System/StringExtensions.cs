 /*
  * Strips diacritics from text through a table built once in the static constructor, and applies
  * simple trailing-s rules for plurals. The table spans every character code from the lowest to
  * the highest accented character listed, mapping each listed character to its base letter and
  * every other code in that span to itself, so RemoveDiacritics needs one bounds check and one
  * array read per character. The plural helpers look only at a final s or S.
  */
 using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System
{
    /// <summary>
    /// Extension methods for strings.
    /// </summary>
    public static class StringExtensions
    {
        #region Remove Diacritics
        static readonly char[] replacementCharacters;
        static readonly int firstRangeCharacterCode, lastRangeCharacterCode;
        static StringExtensions()
        {
            var diacritics = new List<Tuple<char, char>>();
            diacritics.AddRange(CreateDiacriticsLookup("àáâãäåāă", 'A'));
            diacritics.AddRange(CreateDiacriticsLookup("çćĉčċ", 'C'));
            diacritics.AddRange(CreateDiacriticsLookup("èéêëēęėě", 'E'));
            diacritics.AddRange(CreateDiacriticsLookup("ìíîïīı", 'I'));
            diacritics.AddRange(CreateDiacriticsLookup("øōő", 'O'));
            diacritics.AddRange(CreateDiacriticsLookup("ùúûüūůű", 'U'));
            // Sorting puts the lowest and highest accented codes at the ends, which fix the
            // table's offset and length.
            var diacriticsSorted = diacritics.OrderBy(d => d.Item1).ToList();
            firstRangeCharacterCode = diacriticsSorted.First().Item1;
            lastRangeCharacterCode = diacriticsSorted.Last().Item1;
            replacementCharacters = new char[lastRangeCharacterCode - firstRangeCharacterCode + 1];
            for (int c = firstRangeCharacterCode, i = 0; c <= lastRangeCharacterCode; c++, i++)
            {
                // A linear search per code in the span, run only when the static constructor runs;
                // codes with no pair, such as ñ, keep themselves.
                var lookup = diacriticsSorted.FirstOrDefault(d => d.Item1 == c);
                replacementCharacters[i] = (lookup != null) ? lookup.Item2 : (char)c;
            }
        }

        static List<Tuple<char, char>> CreateDiacriticsLookup(string s, char c)
        {
            var lookup = new List<Tuple<char, char>>();
            // For base 'A' the lowercase accents map to 'a' and their uppercase forms to 'A', so
            // case survives the replacement.
            var compare = (c.ToString() ?? string.Empty).ToLowerInvariant()[0];
            var upperCompare = (c.ToString() ?? string.Empty).ToUpperInvariant()[0];
            foreach (var t in s.ToLowerInvariant()) lookup.Add(new Tuple<char, char>(t, compare));
            foreach (var t in s.ToUpperInvariant()) lookup.Add(new Tuple<char, char>(t, upperCompare));
            return lookup;
        }

        public static string RemoveDiacritics(this string s)
        {
            var sb = new StringBuilder(s.Length);

            foreach (var c in s)
            {
                switch (c)
                {
                    // Æ and æ expand to two letters and the right single quotation mark becomes an
                    // apostrophe, which a one-character table cannot express.
                    case 'Æ': sb.Append("AE"); break;
                    case 'æ': sb.Append("ae"); break;

                    case '’': sb.Append('\''); break;
                    default:
                        if (c < firstRangeCharacterCode || c > lastRangeCharacterCode)
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            // For café, é lies inside the span and its slot holds e, giving cafe.
                            sb.Append(replacementCharacters[c - firstRangeCharacterCode]);
                        }
                        break;
                }
            }

            return sb.ToString();
        }
        #endregion

        #region Pluralize
        /// <summary>
        /// Determines if the word is plural.
        /// </summary>
        /// <param name="word">Word to evaluate.</param>
        /// <returns><b>True</b> if word is plural, <b>False</b> if it's not</returns>
        public static bool IsPlural(this string word)
        {
            // Any word ending in s or S counts, so bus is plural and the empty string is singular.
            return word.EndsWith("s", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines if the word is singular.
        /// </summary>
        /// <param name="word">Word to evaluate.</param>
        /// <returns><b>True</b> if word is singular, <b>False</b> if it's not</returns>
        public static bool IsSingular(this string word)
        {
            return (!word.EndsWith("s", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Pluralize a word.
        /// </summary>
        /// <param name="word">Word to pluralize.</param>
        /// <returns>Plural value of word</returns>
        public static string Pluralize(this string word)
        {
            return (IsPlural(word) == false) ? string.Concat(word, "s") : word;
        }

        /// <summary>
        /// Singularlize a word.
        /// </summary>
        /// <param name="word">Word to singularize.</param>
        /// <returns>Singular value of word</returns>
        public static string Singularize(this string word)
        {
            // TrimEnd removes every trailing lowercase s: boss becomes bo, while CATS comes back
            // unchanged because its S is uppercase.
            return (IsPlural(word) == false) ? word : word.TrimEnd('s');
        }
        #endregion
    }
}
