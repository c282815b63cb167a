using System.Globalization;

namespace System.Windows
{
    /// <summary>
    ///     A point in 2D space with integer coordinates
    /// </summary>
    public struct Int32Point : IFormattable
    {
        #region Constructors

        /// <summary>
        ///     Constructor which sets the initial values to the values of the parameters.
        /// </summary>
        public Int32Point(int x, int y)
        {
            // Mutable value type with no range checks; default(Int32Point) is (0,0).
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Every int is exactly representable as a double, so this conversion never rounds.
        /// </summary>
        public Point AsPoint() => new(X, Y);

        internal int _x;
        internal int _y;
        #endregion Constructors
        //------------------------------------------------------
        //
        //  Public Properties
        //
        //------------------------------------------------------

        #region Public Properties

        /// <summary>
        ///     X property which gets and sets the value of the property.
        /// </summary>
        public int X
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        ///     Y property which gets and sets the value of the property.
        /// </summary>
        public int Y
        {
            get { return _y; }
            set { _y = value; }
        }

        #endregion Public Properties

        //------------------------------------------------------
        //
        //  Public Methods
        //
        //------------------------------------------------------

        #region Public Methods

        public static bool operator ==(Int32Point point1, Int32Point point2) => point1.X == point2.X && point1.Y == point2.Y;

        /// <summary>
        /// Comparison uses X and Y only; there is no empty point.
        /// </summary>
        public static bool operator !=(Int32Point point1, Int32Point point2) => !(point1 == point2);

        /// <summary>
        ///     Equals - compares two Int32Point instances for exact equality.
        /// </summary>
        /// <returns>
        ///     bool - true if both points have the same X and Y
        /// </returns>
        public static bool Equals(Int32Point point1, Int32Point point2)
        {
            if (point1.X.Equals(point2.X))
            {
                return point1.Y.Equals(point2.Y);
            }
            return false;
        }

        /// <summary>
        ///     Equals - compares this Int32Point with the passed in object.
        /// </summary>
        /// <returns>
        ///     bool - true if the object is an instance of Int32Point and if it's equal to "this"
        /// </returns>
        /// <param name="o">The object to compare to "this"</param>
        public override bool Equals(object o) => !(o == null || !(o is Int32Point)) && Equals(this, (Int32Point)o);

        /// <summary>
        ///     Equals - compares this Int32Point with the passed in Int32Point.
        /// </summary>
        /// <returns>
        ///     bool - true if the value is equal to "this"
        /// </returns>
        /// <param name="value">The Int32Point to compare to "this"</param>
        public bool Equals(Int32Point value) => Equals(this, value);

        /// <summary>
        ///     Returns the HashCode for this Int32Point
        /// </summary>
        /// <returns>
        ///     int - the HashCode for this Int32Point
        /// </returns>
        public override int GetHashCode()
        {
            // XOR hashing makes (1,2) and (2,1) collide, and any (n,n) hashes to 0.
            int n1 = X.GetHashCode();
            int n2 = Y.GetHashCode();
            return n1 ^ n2;
        }

        /// <summary>
        /// Parse -- converts a string representation of a Int32Point to its
        ///  Int32Point equivalent
        /// </summary>
        /// <param name='source'>
        /// The string representation of a Int32Point.  It should take the form <int>,<int>
        /// for example, "0,0"
        /// </param>
        /// <returns>
        /// The Int32Point equivalent for the source string given
        /// </returns>
        public static Int32Point Parse(string source)
        {
            // Parsing always uses the invariant culture, so "12,-4" reads the same under every
            // current culture. Convert.ToInt32 throws FormatException on non-numbers and
            // OverflowException outside int range.
            IFormatProvider provider = CultureInfo.InvariantCulture;
            TokenizerHelper th = new(source, provider);
            // Exactly two tokens are required, X first, then Y.
            Int32Point value = new
                (
                Convert.ToInt32(th.NextTokenRequired(), provider),
                Convert.ToInt32(th.NextTokenRequired(), provider)
                );
            // there should be no more tokens in this string at this point
            th.LastTokenRequired();
            return value;
        }

        /// <summary>
        /// Constructs a string representations of a Int32Point object
        /// The returned string formatted as such "0, 0"
        /// </summary>
        public override string ToString() => ConvertToString(null, null);

        /// <summary>
        /// Constructs a string representations of a Int32Point object
        /// The returned string formatted as such "0, 0"
        /// </summary>
        /// <param name='provider'>The provider specific format to use</param>
        /// <returns>the string formatted as stated</returns>
        public string ToString(IFormatProvider provider) => ConvertToString(null, provider);

        /// <summary>
        /// Constructs a string representations of a Int32Point object
        /// The returned string formatted as such "0, 0"
        /// </summary>
        /// <param name='format'>the format for X and Y</param>
        /// <param name='provider'>The provider specific format to use</param>
        /// <returns>the string represenation</returns>
        string IFormattable.ToString(string format, IFormatProvider provider) => ConvertToString(format, provider);

        /// <summary>
        /// Constructs a string representations of a Int32Point object
        /// The returned string formatted as such "0, 0"
        /// </summary>
        /// <param name='format'>the format for X and Y</param>
        /// <param name='provider'>The provider specific format to use</param>
        /// <returns>the string represenation</returns>
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // The separator follows the given provider while Parse always reads invariant text, so
            // a string formatted for another culture may not parse back.
            char numericListSeparator = TokenizerHelper.GetNumericListSeparator(provider);
            // Index 1 is X, 2 is Y and 0 is the separator. A null format becomes an empty format
            // specifier, which prints the default integer form.
            return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}", numericListSeparator, _x, _y);
        }
        #endregion Public Methods

        //------------------------------------------------------
        //
        //  Public Operators
        //
        //------------------------------------------------------

        #region Public Operators

        /// <summary>
        /// Moves offsetX to the right and offsetY downward.
        /// </summary>
        /// <param name="offsetX">The X component of the vector.</param>
        /// <param name="offsetY">The Y component of the vector.</param>
        public void Offset(int offsetX, int offsetY)
        {
            // Changes this instance in place; called on a copy, such as a value read from a
            // property, the original is unchanged. Here and in the operators below, int arithmetic
            // wraps on overflow unless the build enables checked arithmetic.
            _x += offsetX;
            _y += offsetY;
        }

        /// <summary>
        /// Adds vector to point
        /// </summary>
        public static Int32Point operator +(Int32Point point, Int32Point vector) => new(point._x + vector._x, point._y + vector._y);

        /// <summary>
        /// Adds vector to point
        /// </summary>
        public static Int32Point Add(Int32Point point, Int32Point vector) => new(point._x + vector._x, point._y + vector._y);

        /// <summary>
        /// Subtracts vector from point
        /// </summary>
        public static Int32Point operator -(Int32Point point, Int32Point vector) => new(point._x - vector._x, point._y - vector._y);

        /// <summary>
        /// Subtracts vector from point
        /// </summary>
        public static Int32Point Subtract(Int32Point point, Int32Point vector) => new(point._x - vector._x, point._y - vector._y);
        /// <summary>
        /// Component-wise minimum of two points
        /// </summary>
        public static Int32Point Min(Int32Point point, Int32Point vector) => new
            (
            Math.Min(point._x, vector._x),
            Math.Min(point._y, vector._y));

        /// <summary>
        /// Component-wise maximum of two points
        /// </summary>
        public static Int32Point Max(Int32Point point, Int32Point vector) => new
            (
            Math.Max(point._x, vector._x),
            Math.Max(point._y, vector._y));

        #endregion Public Operators
    }
}
