using System.Globalization;
using System.Text;

namespace System
{
    /// <summary>
    /// Three floats (a colour or a 3-D vector), the sibling of float2 and float4.
    /// </summary>
    public struct float3 : IFormattable, IEquatable<float3>
    {
        /// <summary>
        /// The fields are public and mutable. Because float3 is a struct, changing a copy does not
        /// change the original.
        /// </summary>
        public float X;
        public float Y;
        public float Z;

        /// <summary>
        /// Every component takes the same value.
        /// </summary>
        public float3(float s)
        {
            X = s;
            Y = s;
            Z = s;
        }

        public float3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float3(float2 xy, float z)
        {
            X = xy.X;
            Y = xy.Y;
            Z = z;
        }

        /// <summary>
        /// The getter returns a copy. The setter replaces all three components at once.
        /// </summary>
        public float3 XYZ
        {
            get { return this; }
            set { this = value; }
        }

        /// <summary>
        /// Index 0 is X, 1 is Y and 2 is Z. Any other index throws ArgumentOutOfRangeException.
        /// </summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
            set
            {
                switch (index)
                {
                    case 0: X = value; break;
                    case 1: Y = value; break;
                    case 2: Z = value; break;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        public static readonly float3 Zero = new float3(0f);
        public static readonly float3 One = new float3(1f);

        public float Length => MathF.Sqrt(X * X + Y * Y + Z * Z);

        public float LengthSquared => X * X + Y * Y + Z * Z;

        #region Operators

        public static float3 operator +(float3 a, float3 b) => new float3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static float3 operator +(float3 a, float b) => new float3(a.X + b, a.Y + b, a.Z + b);
        public static float3 operator +(float a, float3 b) => new float3(a + b.X, a + b.Y, a + b.Z);
        public static float3 operator -(float3 a, float3 b) => new float3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static float3 operator -(float3 a, float b) => new float3(a.X - b, a.Y - b, a.Z - b);
        public static float3 operator -(float a, float3 b) => new float3(a - b.X, a - b.Y, a - b.Z);
        public static float3 operator -(float3 a) => new float3(-a.X, -a.Y, -a.Z);
        /// <summary>
        /// This multiplies component by component; it is not the dot product.
        /// </summary>
        public static float3 operator *(float3 a, float3 b) => new float3(a.X * b.X, a.Y * b.Y, a.Z * b.Z);
        public static float3 operator *(float3 a, float b) => new float3(a.X * b, a.Y * b, a.Z * b);
        public static float3 operator *(float a, float3 b) => new float3(a * b.X, a * b.Y, a * b.Z);
        /// <summary>
        /// Nothing checks for zero divisors, so a zero component gives infinity or NaN.
        /// </summary>
        public static float3 operator /(float3 a, float3 b) => new float3(a.X / b.X, a.Y / b.Y, a.Z / b.Z);
        public static float3 operator /(float3 a, float b) => new float3(a.X / b, a.Y / b, a.Z / b);
        public static float3 operator /(float a, float3 b) => new float3(a / b.X, a / b.Y, a / b.Z);
        /// <summary>
        /// This uses exact float comparison. A vector containing NaN never equals itself, and
        /// Equals follows the same rule.
        /// </summary>
        public static bool operator ==(float3 a, float3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(float3 a, float3 b) => !(a == b);

        #endregion

        #region Functions

        public static float Dot(float3 a, float3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public float Dot(float3 b) => Dot(this, b);

        /// <summary>
        /// The argument order matters: (1,0,0) × (0,1,0) = (0,0,1), and swapping the arguments
        /// negates the result.
        /// </summary>
        public static float3 Cross(float3 a, float3 b) => new float3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static float3 Normalize(float3 a)
        {
            float length = a.Length;
            // A zero vector is returned unchanged instead of becoming NaN.
            return length == 0 ? a : a / length;
        }

        /// <summary>
        /// a at t = 0, b at t = 1.
        /// </summary>
        public static float3 Lerp(float3 a, float3 b, float t) => a + (b - a) * t;

        /// <summary>
        /// Each component is interpolated with its own t.
        /// </summary>
        public static float3 Lerp(float3 a, float3 b, float3 t) => a + (b - a) * t;

        public float3 Lerp(float3 b, float t) => Lerp(this, b, t);

        public float3 Lerp(float3 b, float3 t) => Lerp(this, b, t);

        public static float3 Min(float3 a, float3 b) => new float3(MathF.Min(a.X, b.X), MathF.Min(a.Y, b.Y), MathF.Min(a.Z, b.Z));

        public static float3 Max(float3 a, float3 b) => new float3(MathF.Max(a.X, b.X), MathF.Max(a.Y, b.Y), MathF.Max(a.Z, b.Z));

        public static float3 Abs(float3 a) => new float3(MathF.Abs(a.X), MathF.Abs(a.Y), MathF.Abs(a.Z));

        /// <summary>
        /// Math.Clamp throws when min is greater than max.
        /// </summary>
        public static float3 Clamp(float3 a, float min, float max) => new float3(Math.Clamp(a.X, min, max), Math.Clamp(a.Y, min, max), Math.Clamp(a.Z, min, max));

        public static float3 Clamp(float3 a, float3 min, float3 max) => new float3(Math.Clamp(a.X, min.X, max.X), Math.Clamp(a.Y, min.Y, max.Y), Math.Clamp(a.Z, min.Z, max.Z));

        /// <summary>
        /// Clamps every component to [0, 1].
        /// </summary>
        public static float3 Saturate(float3 a) => Clamp(a, 0f, 1f);

        public float3 Saturate() => Saturate(this);

        public float3 Clamp(float min, float max) => Clamp(this, min, max);

        /// <summary>
        /// A negative component raised to a non-integer exponent gives NaN.
        /// </summary>
        public static float3 Pow(float3 a, float e) => new float3(MathF.Pow(a.X, e), MathF.Pow(a.Y, e), MathF.Pow(a.Z, e));

        public static float3 Pow(float3 a, float3 e) => new float3(MathF.Pow(a.X, e.X), MathF.Pow(a.Y, e.Y), MathF.Pow(a.Z, e.Z));

        public float3 Pow(float e) => Pow(this, e);

        #endregion

        #region Equality and text

        public bool Equals(float3 other) => this == other;

        public override bool Equals(object obj) => obj is float3 other && this == other;

        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        public override string ToString() => ToString(null, null);

        public string ToString(IFormatProvider provider) => ToString(null, provider);

        public string ToString(string format, IFormatProvider provider)
        {
            provider ??= CultureInfo.CurrentCulture;
            // A list separator other than the decimal separator keeps the output unambiguous. For
            // example, under a comma-decimal culture, (1.5, 2, 3) prints as "1,5;2;3".
            var separator = NumberFormatInfo.GetInstance(provider).NumberDecimalSeparator == "," ? ';' : ',';
            var sb = new StringBuilder();
            sb.Append(X.ToString(format, provider)).Append(separator);
            sb.Append(Y.ToString(format, provider)).Append(separator);
            sb.Append(Z.ToString(format, provider));
            return sb.ToString();
        }

        #endregion
    }
}
