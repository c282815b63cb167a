using System.Globalization;

namespace System.Windows
{
    /// <summary>
    ///     A size in 2D space with integer width and height
    /// </summary>
    public struct Int32Size : IFormattable
    {
        #region Constructors

        /// <summary>
        ///     Constructor.
        /// </summary>
        public Int32Size(int width, int height)
        {
            // Negative sides are rejected here, so a size with negative sides comes only from
            // Empty. default(Int32Size) is 0 × 0 and is not empty.
            if (width < 0 ||
                height < 0)
            {
                throw new ArgumentException("Size_WidthAndHeightCannotBeNegative");
            }

            _width = width;
            _height = height;
        }

        #endregion Constructors
        #region Public Properties

        #region Empty

        /// <summary>
        ///     Size valued property which represents an empty Size.  This is the only situation where
        ///     Width and Height can be negative (which sets IsEmpty as well).
        /// </summary>
        public static Int32Size Empty
        {
            // Shared value with both sides set to int.MinValue.
            get { return _emptySize; }
        }

        #endregion

        /// <summary>
        ///     Returns true if this Int32Size is the Empty size. A size is empty if its width is less than 0. It is set to Empty via the static
        ///     property provided on this type.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Only width is tested; the constructor and setters never leave a negative width,
                // so only Empty matches.
                return _width < 0;
            }
        }

        /// <summary>
        ///     Width property which gets and sets the width. It cannot be negative and cannot be set on the Empty size.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set
            {
                // Setting a side of Empty throws, so Empty cannot become a regular size by
                // assignment.
                if (IsEmpty)
                {
                    throw new InvalidOperationException("Size_CannotModifyEmptySize");
                }

                if (value < 0)
                {
                    throw new ArgumentException("Size_WidthCannotBeNegative");
                }

                _width = value;
            }
        }

        /// <summary>
        ///     Height property which gets and sets the height. It cannot be negative and cannot be set on the Empty size.
        /// </summary>
        public int Height
        {
            get { return _height; }
            set
            {
                if (IsEmpty)
                {
                    throw new InvalidOperationException("Size_CannotModifyEmptySize");
                }

                if (value < 0)
                {
                    throw new ArgumentException("Size_HeightCannotBeNegative");
                }

                _height = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Compares raw fields, so Empty == Empty is true. Static Equals instead treats any empty
        /// size as equal regardless of height.
        /// </summary>
        public static bool operator ==(Int32Size size1, Int32Size size2) => size1.Width == size2.Width && size1.Height == size2.Height;

        public static bool operator !=(Int32Size size1, Int32Size size2) => !(size1 == size2);

        /// <summary>
        ///     Compares two Int32Size instances for exact equality.
        ///     Two Empty sizes are equal.
        /// </summary>
        /// <returns>
        ///     bool - true if the two Int32Size instances are exactly equal, false otherwise.
        /// </returns>
        public static bool Equals(Int32Size size1, Int32Size size2)
        {
            // Two empties are equal; an empty and a non-empty never are, since non-empty widths
            // are at least 0.
            if (size1.IsEmpty)
            {
                return size2.IsEmpty;
            }
            else
            {
                if (size1.Width.Equals(size2.Width))
                {
                    return size1.Height.Equals(size2.Height);
                }
                return false;
            }
        }

        /// <summary>
        ///     Compares this Int32Size with the passed in object for exact equality.
        /// </summary>
        /// <returns>
        ///     bool - true if the object is an Int32Size exactly equal to "this", false otherwise.
        /// </returns>
        /// <param name='o'>The object to compare to "this"</param>
        public override bool Equals(object o) => !(o == null || !(o is Int32Size)) && Equals(this, (Int32Size)o);

        /// <summary>
        ///     Compares this Int32Size with the passed in Int32Size for exact equality.
        /// </summary>
        /// <returns>
        ///     bool - true if the two Int32Size instances are exactly equal, false otherwise.
        /// </returns>
        /// <param name="value">The Int32Size to compare to "this"</param>
        public bool Equals(Int32Size value) => Equals(this, value);

        /// <summary>
        ///     Returns the HashCode for this Int32Size
        /// </summary>
        /// <returns>
        ///     int - the HashCode for this Int32Size
        /// </returns>
        public override int GetHashCode()
        {
            // Empty hashes to 0 so all empties agree with Equals; a square such as 3 × 3 also
            // hashes to 0.
            if (IsEmpty)
            {
                return 0;
            }
            else
            {
                unchecked
                {
                    // Perform field-by-field XOR of HashCodes
                    return Width.GetHashCode() ^
                           Height.GetHashCode();
                }
            }
        }

        /// <summary>
        /// Parse -- converts a string representation of a Int32Size to its
        ///  Int32Size equivalent
        /// </summary>
        /// <param name='source'>
        /// The string representation of a Int32Size.  It should take the form <int>,<int> or "Empty"
        /// for example, "0,0"
        /// </param>
        /// <returns>
        /// The Int32Size equivalent for the source string given
        /// </returns>
        public static Int32Size Parse(string source)
        {
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            TokenizerHelper helper = new(source, formatProvider);
            Int32Size value;

            string firstToken = helper.NextTokenRequired();

            // The token will already have had whitespace trimmed so we can do a
            // simple string compare.
            if (firstToken == "Empty")
            {
                // "Empty" is matched case-sensitively and must be the only token.
                value = Empty;
            }
            else
            {
                // Width comes first, then height, both read with the invariant culture. Negative
                // numbers reach the constructor and throw ArgumentException.
                value = new Int32Size(
                    Convert.ToInt32(firstToken, formatProvider),
                    Convert.ToInt32(helper.NextTokenRequired(), formatProvider));
            }

            // There should be no more tokens in this string at this point.
            helper.LastTokenRequired();

            return value;
        }

        /// <summary>
        /// Creates a string representation of this Int32Size -- "{width}, {height}" or "Empty"
        /// </summary>
        /// <returns></returns>
        public override string ToString() => ConvertToString(null, null);

        /// <summary>
        /// Creates a string representation of this Int32Size -- "{width}, {height}" or "Empty"
        /// </summary>
        /// <param name='provider'>provider</param>
        /// <returns></returns>
        public string ToString(IFormatProvider provider) => ConvertToString(null, provider);

        /// <summary>
        /// Creates a string representation of this Int32Size -- "{width}, {height}" or "Empty"
        /// </summary>
        /// <param name='format'>format str</param>
        /// <param name='provider'>provider</param>
        string IFormattable.ToString(string format, IFormatProvider provider) => ConvertToString(format, provider);

        /// <summary>
        ///     Creates a string representation of this object based on the given format and provider.
        /// </summary>
        /// <returns>
        ///     A string representation of this object.
        /// </returns>
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // "Empty" ignores format and provider so that Parse can read it back.
            if (IsEmpty) return "Empty";
            // Helper to get the numeric list separator for a given culture.
            char separator = TokenizerHelper.GetNumericListSeparator(provider);
            return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}", separator, _width, _height);
        }
        #endregion Public Methods

        //------------------------------------------------------
        //
        //  Internal Fields
        //
        //------------------------------------------------------

        #region Internal Fields
        internal int _width;
        internal int _height;
        /// <summary>
        /// CreateEmptySize sets the fields directly, bypassing the constructor's sign check.
        /// Converting Empty to Int32Point gives (int.MinValue, int.MinValue).
        /// </summary>
        private static readonly Int32Size _emptySize = CreateEmptySize();
        #endregion Internal Fields

        //------------------------------------------------------
        //
        //  Internal Methods
        //
        //------------------------------------------------------

        #region Internal Methods

        private static Int32Size CreateEmptySize() => new()
        {
            _width = int.MinValue,
            _height = int.MinValue,
        };

        #endregion Internal Methods

        #region Explicit conversions

        /// <summary>
        /// Explicit conversion to point. Width of size is set to Point.X, Height of size is set to Point.Y.
        /// </summary>
        /// <param name="size">Size - the Int32Size to convert to a Int32Point</param>
        /// <returns>Point - the resulting Int32Point</returns>
        public static explicit operator Int32Point(Int32Size size) => new(size._width, size._height);

        #endregion Explicit conversions
    }
}
