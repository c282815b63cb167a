/*
 * Holds one pixel as four Int32 channels, so that per-channel arithmetic can leave the 0..65535
 * range without wrapping at 16 bits. Every arithmetic operator builds its result through the
 * three-channel constructor, which resets alpha to 65535, so alpha takes no part in arithmetic,
 * equality or hashing. A result can sit outside 0..65535 until Saturate clamps it in place, or
 * until the explicit conversion clamps it into a PixelRgba64. A typical sequence is to accumulate
 * sums or differences here, then saturate or convert once at the end.
 */
using System;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Calretec.Imaging.Primitives
{
    [StructLayout(LayoutKind.Sequential)]
    public partial struct PixelRgba128i : IFormattable
    {
        /// <summary>
        /// Black and White are built once and returned by value, so changing a copy's channels
        /// leaves these instances untouched.
        /// </summary>
        private static readonly PixelRgba128i _Black = new PixelRgba128i(0);
        
        private static readonly PixelRgba128i _White = new PixelRgba128i(65535);

        /// <summary>
        /// Channels are Int32 so intermediate results may leave 0..65535, e.g. 60000 + 10000 =
        /// 70000 or 100 - 200 = -100, and keep those values until clamped.
        /// </summary>
        internal Int32 _r;

        internal Int32 _g;

        internal Int32 _b;

        /// <summary>
        /// Alpha: each constructor here sets it to 65535, and the arithmetic in this type never
        /// reads it.
        /// </summary>
        internal Int32 _a;

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public PixelRgba128i(Int32 r, Int32 g, Int32 b)
        {
            this._r = r;
            this._g = g;
            this._b = b;
            _a = 65535;
        }

        public PixelRgba128i(Int32 l)
        {
            _r = l;
            _g = l;
            _b = l;
            _a = 65535;
        }

        /// <summary>
        /// Only the first three entries are read, as red, green and blue. A shorter array throws
        /// IndexOutOfRangeException and a null one throws NullReferenceException. A fourth entry is
        /// not used as alpha.
        /// </summary>
        public PixelRgba128i(Int32[] values)
        {
            _r = values[0];
            _g = values[1];
            _b = values[2];
            _a = 65535;
        }

        public static PixelRgba128i Black { get { return _Black; } }

        public static PixelRgba128i White { get { return _White; } }

        public Int32 R
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _r; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _r = value; }
        }

        public Int32 G
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _g; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _g = value; }
        }

        public Int32 B
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _b; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _b = value; }
        }

        /// <summary>
        /// Smallest of the three colour channels; alpha is not considered.
        /// </summary>
        public Int32 Minimun
        {

            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return Math.Min(Math.Min(_r, _g), _b); }
        }

        public Int32 Maximum
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return Math.Max(Math.Max(_r, _g), _b); }
        }

        public static PixelRgba128i operator +(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r + pixel2._r, pixel1._g + pixel2._g, pixel1._b + pixel2._b);
        }

        /// <summary>
        /// Adds the same scalar to each colour channel, e.g. (10, 20, 30) + 5 gives (15, 25, 35),
        /// with alpha reset to 65535.
        /// </summary>
        public static PixelRgba128i operator +(PixelRgba128i pixel1, Int32 s)
        {
            return new PixelRgba128i(pixel1._r + s, pixel1._g + s, pixel1._b + s);
        }

        public static PixelRgba128i Add(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r + pixel2._r, pixel1._g + pixel2._g, pixel1._b + pixel2._b);
        }

        public static PixelRgba128i operator -(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r - pixel2._r, pixel1._g - pixel2._g, pixel1._b - pixel2._b);
        }

        public static PixelRgba128i operator -(PixelRgba128i pixel1, Int32 s)
        {
            return new PixelRgba128i(pixel1._r - s, pixel1._g - s, pixel1._b - s);
        }

        public static PixelRgba128i Subtract(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r - pixel2._r, pixel1._g - pixel2._g, pixel1._b - pixel2._b);
        }

        /// <summary>
        /// Channels multiply as Int64. Two full 16-bit channels give 65535 * 65535 = 4294836225,
        /// which is above Int32.MaxValue, so a product is held within the Int32 range.
        /// </summary>
        public static PixelRgba128i operator *(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i((Int32)Math.Clamp((Int64)pixel1._r * pixel2._r, Int32.MinValue, Int32.MaxValue), (Int32)Math.Clamp((Int64)pixel1._g * pixel2._g, Int32.MinValue, Int32.MaxValue), (Int32)Math.Clamp((Int64)pixel1._b * pixel2._b, Int32.MinValue, Int32.MaxValue));
        }

        /// <summary>
        /// Each channel is scaled as a Single and handed to MathHelper.FloatToInt to become the
        /// Int32 channel of the result.
        /// </summary>
        public static PixelRgba128i operator *(PixelRgba128i pixel1, Single s)
        {
            return new PixelRgba128i(MathHelper.FloatToInt(pixel1._r * s), MathHelper.FloatToInt(pixel1._g * s), MathHelper.FloatToInt(pixel1._b * s));
        }

        public static PixelRgba128i Multiply(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return pixel1 * pixel2;
        }

        /// <summary>
        /// Multiplies each channel by the factor directly in Int32, without the Int64 widening and
        /// clamp used by the pixel product.
        /// </summary>
        public static PixelRgba128i Multiply(PixelRgba128i pixel1, Int32 pixel2)
        {
            return new PixelRgba128i(pixel1._r * pixel2, pixel1._g * pixel2, pixel1._b * pixel2);
        }

        /// <summary>
        /// Integer division per channel truncates toward zero, e.g. 7 / 2 = 3 and -7 / 2 = -3; a
        /// zero channel in the divisor throws DivideByZeroException.
        /// </summary>
        public static PixelRgba128i operator /(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r / pixel2._r, pixel1._g / pixel2._g, pixel1._b / pixel2._b);
        }

        public static PixelRgba128i operator /(PixelRgba128i pixel1, Int32 s)
        {
            return new PixelRgba128i(pixel1._r / s, pixel1._g / s, pixel1._b / s);
        }

        public static PixelRgba128i Divide(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r / pixel2._r, pixel1._g / pixel2._g, pixel1._b / pixel2._b);
        }

        /// <summary>
        /// Compares R, G and B only, so pixels that differ just in alpha are equal; GetHashCode
        /// follows the same rule, so equal pixels hash alike.
        /// </summary>
        public static Boolean operator ==(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return pixel1.R == pixel2.R
                && pixel1.G == pixel2.G
                && pixel1.B == pixel2.B;
        }

        public static Boolean operator !=(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return !(pixel1 == pixel2);
        }

        public static Boolean Equals(PixelRgba128i pixel1, PixelRgba128i pixel2)
        {
            return pixel1.R.Equals(pixel2.R)
                && pixel1.G.Equals(pixel2.G)
                && pixel1.B.Equals(pixel2.B);
        }

        /// <summary>
        /// The type test comes first so that the unboxing cast cannot throw; null or any other type
        /// gives false.
        /// </summary>
        public override Boolean Equals(Object o)
        {
            if (o == null || !(o is PixelRgba128i))
            {
                return false;
            }
            return Equals(this, (PixelRgba128i)o);
        }

        public Boolean Equals(PixelRgba128i value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// XOR of the channel hashes; because XOR ignores order, pixels with permuted channels such
        /// as (1, 2, 3) and (3, 2, 1) share a hash.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return R.GetHashCode()
                 ^ G.GetHashCode()
                 ^ B.GetHashCode();
        }

        /// <summary>
        /// All three ToString forms route through ConvertToString; the (format, provider) form is
        /// an explicit IFormattable member, reachable only through that interface.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public override String ToString()
        {
            return ConvertToString(null, null);
        }

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public String ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        String IFormattable.ToString(String format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        /// <summary>
        /// Clamps each colour channel in place to 0..max, e.g. with max 65535, -5 becomes 0, 70000
        /// becomes 65535 and 1200 stays; alpha is left as it is. Because it mutates, calling it on
        /// a copy, such as the value returned by Black, does not change the source.
        /// </summary>
        public void Saturate(Int32 max)
        {
            _r = (_r < 0) ? 0 : ((_r > max) ? max : _r);
            _g = (_g < 0) ? 0 : ((_g > max) ? max : _g);
            _b = (_b < 0) ? 0 : ((_b > max) ? max : _b);
        }

        /// <summary>
        /// Clamps each channel to the UInt16 range before narrowing, so -3 gives 0 and 70000 gives
        /// 65535 instead of wrapping to 4464. The new pixel's alpha is 65535 from the PixelRgba64
        /// constructor, not this pixel's alpha.
        /// </summary>
        public static explicit operator PixelRgba64(PixelRgba128i pixel)
        {
            UInt16 r = (pixel._r >= 0) ? ((pixel._r > UInt16.MaxValue) ? UInt16.MaxValue : (UInt16)pixel._r) : (byte)0;
            UInt16 g = (pixel._g >= 0) ? ((pixel._g > UInt16.MaxValue) ? UInt16.MaxValue : (UInt16)pixel._g) : (byte)0;
            UInt16 b = (pixel._b >= 0) ? ((pixel._b > UInt16.MaxValue) ? UInt16.MaxValue : (UInt16)pixel._b) : (byte)0;
            return new PixelRgba64(r, g, b);
        }
    }
}
