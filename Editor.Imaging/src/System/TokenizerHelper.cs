using System.Globalization;

namespace System
{
    /// <summary>
    /// Splits the text form of the value types ("1,2,3" or "1;2;3" where the decimal separator is a
    /// comma) into tokens, the way their Parse methods read them back.
    /// </summary>
    internal sealed class TokenizerHelper
    {
        private readonly string _str;
        private readonly int _strLen;
        private readonly char _argSeparator;
        private readonly char _quoteChar = '\0';
        private int _charIndex;
        private int _currentTokenIndex;
        private int _currentTokenLength;
        private bool _foundSeparator;

        public TokenizerHelper(string str, IFormatProvider formatProvider)
            : this(str, GetNumericListSeparator(formatProvider))
        {
        }

        /// <summary>
        /// A tokenizer where quoteChar also separates tokens (e.g. 3'2 or 3/2).
        /// </summary>
        public TokenizerHelper(string str, char quoteChar, char separator)
            : this(str, separator)
        {
            _quoteChar = quoteChar;
        }

        public TokenizerHelper(string str, char separator)
        {
            _str = str ?? throw new ArgumentNullException(nameof(str));
            _strLen = str.Length;
            _argSeparator = separator;
            _currentTokenIndex = -1;
            while (_charIndex < _strLen && char.IsWhiteSpace(_str, _charIndex))
                ++_charIndex;
        }

        public bool FoundSeparator => _foundSeparator;

        public string GetCurrentToken() => _currentTokenIndex < 0 ? null : _str.Substring(_currentTokenIndex, _currentTokenLength);

        /// <summary>
        /// The next token; throws when there is none.
        /// </summary>
        public string NextTokenRequired()
        {
            if (!NextToken())
                throw new InvalidOperationException("Premature end of string.");
            return GetCurrentToken();
        }

        /// <summary>
        /// Throws when text is left after the tokens read so far.
        /// </summary>
        public void LastTokenRequired()
        {
            if (_charIndex != _strLen)
                throw new InvalidOperationException("Extra data after the last token.");
        }

        public bool NextToken()
        {
            _currentTokenIndex = -1;
            _currentTokenLength = 0;
            _foundSeparator = false;
            if (_charIndex >= _strLen)
                return false;

            int start = _charIndex;
            while (_charIndex < _strLen)
            {
                char c = _str[_charIndex];
                if (char.IsWhiteSpace(c) || c == _argSeparator || (_quoteChar != '\0' && c == _quoteChar))
                    break;
                ++_charIndex;
            }
            _currentTokenIndex = start;
            _currentTokenLength = _charIndex - start;
            if (_currentTokenLength == 0)
                throw new InvalidOperationException("Empty token.");

            // Skip white space and at most one separator after the token.
            while (_charIndex < _strLen)
            {
                char c = _str[_charIndex];
                if (c == _argSeparator || (_quoteChar != '\0' && c == _quoteChar))
                {
                    if (_foundSeparator)
                        break;
                    _foundSeparator = true;
                }
                else if (!char.IsWhiteSpace(c))
                {
                    break;
                }
                ++_charIndex;
            }
            if (_foundSeparator && _charIndex == _strLen)
                throw new InvalidOperationException("Separator at the end of the string.");
            return true;
        }

        /// <summary>
        /// ';' where the culture writes decimals with a comma, ',' otherwise.
        /// </summary>
        internal static char GetNumericListSeparator(IFormatProvider provider)
        {
            char separator = ',';
            NumberFormatInfo numberFormat = NumberFormatInfo.GetInstance(provider);
            if (numberFormat.NumberDecimalSeparator.Length > 0 && numberFormat.NumberDecimalSeparator[0] == separator)
                separator = ';';
            return separator;
        }
    }
}
