namespace System.Windows
{
    /// <summary>
    ///    Describes the thickness of a frame around a rectangle in whole pixels.
    /// </summary>
    public partial struct Int32Thickness : IEquatable<Int32Thickness>, IFormattable
    {
        #region Constructors

        /// <summary>
        ///     Constructs a uniform Int32Thickness structure.
        /// </summary>
        /// <param name="uniformLength">initial length value for all sides.</param>
        public Int32Thickness(int uniformLength)
        {
            // Sides may be negative; neither the constructors nor the setters check range.
            // IsUniform is true only when all four sides match, and a uniform thickness hashes to
            // 0 because four equal values XOR to 0.
            _bottom = _right = _top = _left = uniformLength;
        }

        /// <summary>
        ///     Constructs a Int32Thickness structure with the specified lengths.
        /// </summary>
        /// <param name="left">initial length value for Left side.</param>
        /// <param name="top">initial length value for Top side.</param>
        /// <param name="right">initial length value for Right side.</param>
        /// <param name="bottom">initial length value for Bottom side.</param> 
        public Int32Thickness(int left, int top, int right, int bottom)
        {
            // Width and Height can be negative, but Size builds an Int32Size and throws
            // ArgumentException when Left + Right or Top + Bottom is negative. Equality compares
            // all four sides, and there is no empty thickness. Max(0) clamps negative sides to
            // zero.
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
        }

        #endregion Constructors

        #region Internal Methods

        /// <summary>
        ///     Checks to see if this Int32Thickness instance is empty.
        /// </summary>
        /// <returns>
        ///     A bool indicating whether or not this Int32Thickness is empty.
        /// </returns>
        internal bool IsZero => Left == 0 && Top == 0 && Right == 0 && Bottom == 0;

        /// <summary>
        ///     Indicates if this Int32Thickness has all sides equal.
        /// </summary>
        internal bool IsUniform => Left == Top && Right == Bottom && Left == Right;

        /// <summary>
        ///     Packs the four sides into one unsigned value, one byte per side.
        /// </summary>
        public uint AsUInt() => (uint)_left | (((uint)_top) << 8) | (((uint)_right) << 16) | (((uint)_bottom) << 24);

        #endregion Internal Methods

        #region Public properties

        /// <summary>
        ///     Left property which gets or sets the Left value of the Int32Thickness.
        /// </summary>
        public int Left
        {
            // AsUInt packs Left into bits 0–7, so it must be 0..255; larger or negative values
            // spill into the other sides' bytes.
            get { return _left; }
            set { _left = value; }
        }

        /// <summary>
        ///     Top property which gets or sets the Top value of the Int32Thickness.
        /// </summary>
        public int Top
        {
            // Top fills bits 8–15 of AsUInt.
            get { return _top; }
            set { _top = value; }
        }

        /// <summary>
        ///     Right property which gets or sets the Right value of the Int32Thickness.
        /// </summary>
        public int Right
        {
            // Right fills bits 16–23 of AsUInt.
            get { return _right; }
            set { _right = value; }
        }

        /// <summary>
        ///     Bottom property which gets or sets the Bottom value of the Int32Thickness.
        /// </summary>
        public int Bottom
        {
            // Bottom fills bits 24–31 of AsUInt. Sides (1,2,3,4) pack to 0x04030201, and a Left of
            // -1 sets all 32 bits.
            get { return _bottom; }
            set { _bottom = value; }
        }

        /// <summary>
        /// Thickness expressed in Size form (width applies to 'left' and 'right') (height - to 'top' and 'bottom')
        /// </summary>
        public Int32Size Size => new(_left + _right, _top + _bottom);

        /// <summary>
        /// Width - equivalent to Left + Right
        /// </summary>
        public int Width => Left + Right;

        /// <summary>
        /// Height - equivalent to Top + Bottom
        /// </summary>
        public int Height => Top + Bottom;

        #region Value equality

        /// <summary>
        ///     Compares this Int32Thickness to <paramref name="obj"/> for value equality.
        /// </summary>
        public override bool Equals(object obj) => obj is Int32Thickness thickness && this == thickness;

        /// <summary>
        ///     Specialized version to avoid unboxing.
        /// </summary>
        public bool Equals(Int32Thickness thickness) => this == thickness;

        /// <summary>
        ///     Returns the HashCode for this Int32Thickness.
        /// </summary>
        public override int GetHashCode() => _left.GetHashCode() ^ _top.GetHashCode() ^
                       _right.GetHashCode() ^ _bottom.GetHashCode();

        #endregion Value equality

        #endregion Public properties

        //------------------------------------------------------
        //
        //  Public Overrides
        //
        //------------------------------------------------------

        #region Public Overrides

        /// <summary>
        ///     Converts the instance to a string representation.
        /// </summary>
        public override string ToString() => ConvertToString((string)null, (IFormatProvider)null);

        /// <summary>
        ///     Creates a new string representation of this Int32Thickness struct.
        /// </summary>
        /// <param name="provider">Format provider.</param>
        /// <returns>String representation of this Int32Thickness struct.</returns>
        public string ToString(IFormatProvider provider) => ConvertToString(null, provider);

        /// <summary>
        ///     Creates a new string representation of this Int32Thickness struct.
        /// </summary>
        /// <param name="format">Format string.</param>
        /// <param name="provider">Format provider.</param>
        /// <returns>String representation of this Int32Thickness struct.</returns>
        string IFormattable.ToString(string format, IFormatProvider provider) => ConvertToString(format, provider);

        #endregion Public Overrides

        #region Internal methods
        /// <summary> Returns the combination of two thicknesses </summary>
        public Int32Thickness Max(Int32Thickness other) => new(Math.Max(Left, other.Left), Math.Max(Top, other.Top),
                                Math.Max(Right, other.Right), Math.Max(Bottom, other.Bottom));

        /// <summary> Returns the combination of two thicknesses </summary>
        public Int32Thickness Max(int uniform) => new(Math.Max(Left, uniform), Math.Max(Top, uniform),
                                Math.Max(Right, uniform), Math.Max(Bottom, uniform));

        /// <summary> Returns the combination of two thicknesses </summary>
        public Int32Thickness Min(Int32Thickness other) => new(Math.Min(Left, other.Left), Math.Min(Top, other.Top),
                                Math.Min(Right, other.Right), Math.Min(Bottom, other.Bottom));

        /// <summary> Returns the combination of two thicknesses </summary>
        public Int32Thickness Min(int uniform) => new(Math.Min(Left, uniform), Math.Min(Top, uniform),
                                Math.Min(Right, uniform), Math.Min(Bottom, uniform));
        #endregion

        #region Operators

        /// <summary>
        ///    Compares two Int32Thickness instances for exact equality. Unlike Rect and Size, Int32Thickness
        ///    has no "empty" notion.
        /// </summary>
        /// <param name="t1">First value to compare.</param>
        /// <param name="t2">Second value to compare.</param>
        /// <returns>True if Int32Thickness objects are exactly equal, false otherwise</returns>
        public static bool operator ==(Int32Thickness t1, Int32Thickness t2) => (t1.Left == t2.Left) && (t1.Top == t2.Top) && (t1.Right == t2.Right) && (t1.Bottom == t2.Bottom);

        /// <summary>
        ///    Compares two Int32Thickness instances for exact inequality.  Unlike Rect and Size, Int32Thickness
        ///    has no "empty" notion.
        /// </summary>
        /// <param name="t1">First value to compare.</param>
        /// <param name="t2">Second value to compare.</param>
        /// <returns>True if Int32Thickness objects are not exactly equal, false otherwise</returns>
        public static bool operator !=(Int32Thickness t1, Int32Thickness t2) => !(t1 == t2);
        #endregion

        //------------------------------------------------------
        //
        //  Private Fields
        //
        //------------------------------------------------------

        #region Private Fields
        private int _left, _top, _right, _bottom;
        #endregion
    }
}
