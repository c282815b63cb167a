/*
 * Stores one pixel as four UInt16 channels, red, green, blue and alpha, with equality and hashing
 * over the colour channels only. None of its arithmetic operators return this type: each returns a
 * PixelRgba128i, so sums above 65535 and negative differences survive. Mixed overloads with a
 * PixelRgba128i operand are declared here, so accumulators of that type can add or subtract these
 * pixels directly. Callers bring a result back to 16 bits through PixelRgba128i's Saturate or its
 * explicit conversion to this type.
 */
using System;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Calretec.Imaging.Primitives
{
    [StructLayout(LayoutKind.Sequential)]
    public partial struct PixelRgba64 : IFormattable
    {
        /// <summary>
        /// Built once; the properties return copies, so editing a returned pixel leaves the shared
        /// instance unchanged.
        /// </summary>
        private static readonly PixelRgba64 _Black = new PixelRgba64(0);
        
        private static readonly PixelRgba64 _White = new PixelRgba64(UInt16.MaxValue);

        /// <summary>
        /// UInt16 channels keep a pixel at eight bytes with sequential layout, red first and alpha
        /// last.
        /// </summary>
        internal UInt16 _r;

        internal UInt16 _g;

        internal UInt16 _b;

        /// <summary>
        /// Every constructor sets alpha to 65535; A reads and writes it, and equality and hashing
        /// ignore it.
        /// </summary>
        internal UInt16 _a;

        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public PixelRgba64(UInt16 r, UInt16 g, UInt16 b)
        {
            this._r = r;
            this._g = g;
            this._b = b;
            _a = 65535;
        }

        public PixelRgba64(UInt16 l)
        {
            _r = l;
            _g = l;
            _b = l;
            _a = 65535;
        }

        /// <summary>
        /// Reads the first three entries only; a shorter array throws IndexOutOfRangeException, and
        /// alpha is set to 65535 rather than taken from a fourth entry.
        /// </summary>
        public PixelRgba64(UInt16[] values)
        {
            _r = values[0];
            _g = values[1];
            _b = values[2];
            _a = 65535;
        }

        public static PixelRgba64 Black { get { return _Black; } }

        public static PixelRgba64 White { get { return _White; } }

        public UInt16 R
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _r; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _r = value; }
        }

        public UInt16 G
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _g; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _g = value; }
        }

        public UInt16 B
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _b; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _b = value; }
        }

        public UInt16 A
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _a; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _a = value; }
        }

        /// <summary>
        /// Weighted sum of R, G and B plus 0.5, so the cast to UInt16 rounds to nearest. The
        /// weights add to about 1, so grey 1000 gives 1000.5, read as 1000, and white gives
        /// 65535.5, read as 65535 without overflow.
        /// </summary>
        public UInt16 L
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return (UInt16)((R * 0.212599992752075) + (G * 0.715200006961823) + (B * 0.0722000002861023) + 0.5); }
            // Writes the value to all three colour channels, turning the pixel grey; alpha is
            // kept.
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _r = _g = _b = value; }
        }

        /// <summary>
        /// Least of the colour channels, with alpha left out.
        /// </summary>
        public UInt16 Minimun
        {

            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return Math.Min(Math.Min(_r, _g), _b); }
        }

        public UInt16 Maximum
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return Math.Max(Math.Max(_r, _g), _b); }
        }

        /// <summary>
        /// UInt16 channels promote to Int32, so the sum of two channels, at most 65535 + 65535 =
        /// 131070, fits without overflow.
        /// </summary>
        public static PixelRgba128i operator +(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r + pixel2._r, pixel1._g + pixel2._g, pixel1._b + pixel2._b);
        }

        /// <summary>
        /// C# requires one operand of a user-defined operator to be the containing type, so this
        /// overload can live here; it lets an accumulating PixelRgba128i add a PixelRgba64 without
        /// a conversion.
        /// </summary>
        public static PixelRgba128i operator +(PixelRgba128i pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r + pixel2._r, pixel1._g + pixel2._g, pixel1._b + pixel2._b);
        }

        public static PixelRgba128i operator +(PixelRgba64 pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r + pixel2._r, pixel1._g + pixel2._g, pixel1._b + pixel2._b);
        }

        /// <summary>
        /// Adds the same scalar to each channel, e.g. (10, 20, 30) + 5 gives (15, 25, 35) in a
        /// PixelRgba128i.
        /// </summary>
        public static PixelRgba128i operator +(PixelRgba64 pixel1, UInt16 s)
        {
            return new PixelRgba128i(pixel1._r + s, pixel1._g + s, pixel1._b + s);
        }

        public static PixelRgba128i operator +(PixelRgba64 pixel1, Int32 s)
        {
            return new PixelRgba128i(pixel1._r + s, pixel1._g + s, pixel1._b + s);
        }

        public static PixelRgba128i Add(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r + pixel2._r, pixel1._g + pixel2._g, pixel1._b + pixel2._b);
        }

        public static PixelRgba128i Add(PixelRgba64 pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r + pixel2._r, pixel1._g + pixel2._g, pixel1._b + pixel2._b);
        }

        public static PixelRgba128i Add(PixelRgba128i pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r + pixel2._r, pixel1._g + pixel2._g, pixel1._b + pixel2._b);
        }

        /// <summary>
        /// Differences are signed Int32, so 100 - 200 gives -100 rather than wrapping as UInt16
        /// would; the range is -65535..65535.
        /// </summary>
        public static PixelRgba128i operator -(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r - pixel2._r, pixel1._g - pixel2._g, pixel1._b - pixel2._b);
        }

        public static PixelRgba128i operator -(PixelRgba128i pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r - pixel2._r, pixel1._g - pixel2._g, pixel1._b - pixel2._b);
        }

        public static PixelRgba128i operator -(PixelRgba64 pixel1, PixelRgba128i pixel2)
        {
            return new PixelRgba128i(pixel1._r - pixel2._r, pixel1._g - pixel2._g, pixel1._b - pixel2._b);
        }

        /// <summary>
        /// Subtracting a scalar can give negatives too, e.g. 10 - 30 = -20 per channel.
        /// </summary>
        public static PixelRgba128i operator -(PixelRgba64 pixel1, UInt16 s)
        {
            return new PixelRgba128i(pixel1._r - s, pixel1._g - s, pixel1._b - s);
        }

        public static PixelRgba128i Subtract(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r - pixel2._r, pixel1._g - pixel2._g, pixel1._b - pixel2._b);
        }

        /// <summary>
        /// The product of two 16-bit channels can reach 4294836225, which is beyond Int32, so it is
        /// taken as UInt32 and held at Int32.MaxValue; Saturate or the explicit conversion then
        /// gives 65535, as for any product above that.
        /// </summary>
        public static PixelRgba128i operator *(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i((Int32)Math.Min((UInt32)pixel1._r * pixel2._r, Int32.MaxValue), (Int32)Math.Min((UInt32)pixel1._g * pixel2._g, Int32.MaxValue), (Int32)Math.Min((UInt32)pixel1._b * pixel2._b, Int32.MaxValue));
        }

        /// <summary>
        /// Each channel is multiplied as a Single and passed to MathHelper.FloatToInt for the Int32
        /// result channel.
        /// </summary>
        public static PixelRgba128i operator *(PixelRgba64 pixel1, Single s)
        {
            return new PixelRgba128i(MathHelper.FloatToInt(pixel1._r * s), MathHelper.FloatToInt(pixel1._g * s), MathHelper.FloatToInt(pixel1._b * s));
        }

        public static PixelRgba128i Multiply(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return pixel1 * pixel2;
        }

        /// <summary>
        /// Channel * factor can pass Int32.MaxValue, e.g. 65535 * 32769 = 2147516415, so it is taken
        /// as UInt32 and held at Int32.MaxValue, as in the product of two pixels.
        /// </summary>
        public static PixelRgba128i Multiply(PixelRgba64 pixel1, UInt16 pixel2)
        {
            return new PixelRgba128i((Int32)Math.Min((UInt32)pixel1._r * pixel2, Int32.MaxValue), (Int32)Math.Min((UInt32)pixel1._g * pixel2, Int32.MaxValue), (Int32)Math.Min((UInt32)pixel1._b * pixel2, Int32.MaxValue));
        }

        /// <summary>
        /// Multiplying before dividing keeps precision. For example, 1000 * 3 / 4 gives 750, while
        /// dividing first would give 1000 * (3 / 4) = 0. The intermediate product is UInt32, so it
        /// cannot overflow; a quotient above Int32.MaxValue is held there. A zero denominator
        /// throws DivideByZeroException.
        /// </summary>
        public static PixelRgba128i MulDiv(PixelRgba64 pixel1, UInt16 numerator, UInt16 denominator)
        {
            // With numerator 65535 and denominator 1, 65535 * 65535 = 4294836225, which ends at
            // Int32.MaxValue.
            return new PixelRgba128i((Int32)Math.Min((UInt32)pixel1._r * numerator / denominator, Int32.MaxValue), (Int32)Math.Min((UInt32)pixel1._g * numerator / denominator, Int32.MaxValue), (Int32)Math.Min((UInt32)pixel1._b * numerator / denominator, Int32.MaxValue));
        }

        /// <summary>
        /// Channels promote to Int32 and divide with truncation, e.g. 65535 / 2 = 32767; a zero
        /// channel in the divisor throws DivideByZeroException.
        /// </summary>
        public static PixelRgba128i operator /(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r / pixel2._r, pixel1._g / pixel2._g, pixel1._b / pixel2._b);
        }

        /// <summary>
        /// Same truncating division, by one scalar for all channels; s = 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static PixelRgba128i operator /(PixelRgba64 pixel1, UInt16 s)
        {
            return new PixelRgba128i(pixel1._r / s, pixel1._g / s, pixel1._b / s);
        }

        public static PixelRgba128i Divide(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return new PixelRgba128i(pixel1._r / pixel2._r, pixel1._g / pixel2._g, pixel1._b / pixel2._b);
        }

        /// <summary>
        /// Compares colour channels only, so two pixels that differ just in A are equal;
        /// GetHashCode also skips A, so the two stay consistent.
        /// </summary>
        public static Boolean operator ==(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return pixel1.R == pixel2.R
                && pixel1.G == pixel2.G
                && pixel1.B == pixel2.B;
        }

        public static Boolean operator !=(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return !(pixel1 == pixel2);
        }

        public static Boolean Equals(PixelRgba64 pixel1, PixelRgba64 pixel2)
        {
            return pixel1.R.Equals(pixel2.R)
                && pixel1.G.Equals(pixel2.G)
                && pixel1.B.Equals(pixel2.B);
        }

        public override Boolean Equals(Object o)
        {
            // Testing the type before unboxing keeps the cast from throwing; null and other types,
            // including a boxed PixelRgba128i, give false.
            if (o == null || !(o is PixelRgba64))
            {
                return false;
            }
            return Equals(this, (PixelRgba64)o);
        }

        public Boolean Equals(PixelRgba64 value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// XOR of the three channel hashes; channel order does not matter, so (1, 2, 3) and (3, 2,
        /// 1) hash alike.
        /// </summary>
        public override Int32 GetHashCode()
        {
            return R.GetHashCode()
                 ^ G.GetHashCode()
                 ^ B.GetHashCode();
        }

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

        /// <summary>
        /// Explicit IFormattable implementation, reached only through that interface; it and both
        /// ToString overloads above share ConvertToString.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        String IFormattable.ToString(String format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }
    }
}
