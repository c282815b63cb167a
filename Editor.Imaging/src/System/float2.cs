using System.Runtime;
using System.Globalization;

namespace System
{
    /// <summary>
    /// Single precision float2 type.
    /// </summary>
    public struct float2 : IFormattable
    {
        internal float x;
        internal float y;

        /// <summary>
        /// Constructor to initialize single value to all components.
        /// </summary>
        /// <param name="x">The value to assign to all components.</param>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float2(float x)
        {
            this.x = x;
            // Both components take the same value, so float2(3) equals (3, 3).
            this.y = x;
        }

        /// <summary>
        /// Constructor to initialize individual component values
        /// </summary>
        /// <param name="x">X component value.</param>
        /// <param name="y">Y component value.</param>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float2(float x,  float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Constructor to initialize this instance to have the same values present in another instance.
        /// </summary>
        /// <param name="xy">The instance of type float2 whose values will be copied into this instance.</param>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float2(float2 xy)
        {
            this.x = xy.x;
            this.y = xy.y;
        }

        /// <summary>
        /// The X component of this instance.
        /// </summary>
        public float X
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return x; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { x = value; }
        }

        /// <summary>
        /// The Y component of this instance.
        /// </summary>
        public float Y
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return y; }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { y = value; }
        }

        /// <summary>
        /// Gets a float2 with the X and X components of this instance.
        /// </summary>
        public float2 XX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return new float2(x, x); }
        }

        /// <summary>
        /// Gets or sets a float2 with the X and Y components of this instance.
        /// </summary>
        public float2 XY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return new float2(x,  y); }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { x = value.x; y = value.y; }
        }

        /// <summary>
        /// Gets or sets a float2 with the Y and X components of this instance.
        /// </summary>
        public float2 YX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return new float2(y,  x); }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { y = value.x; x = value.y; }
        }

        /// <summary>
        /// Gets a float2 with the Y and Y components of this instance.
        /// </summary>
        public float2 YY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return new float2(y, y); }
        }

        /// <summary>
        /// Returns a copy of the given vector.
        /// </summary>
        public static float2 operator +(float2 vector)
        {
            // Unary plus returns an equal value and has no other effect.
            return new float2(vector.x, vector.y);
        }

        /// <summary>
        /// Returns the negation of the given vector.
        /// </summary>
        public static float2 operator -(float2 vector)
        {
            return new float2(-vector.x, -vector.y);
        }

        /// <summary>
        /// Adds two vectors component-wise.
        /// </summary>
        public static float2 operator +(float2 vector1, float2 vector2)
        {
            return new float2(vector1.x + vector2.x, vector1.y + vector2.y);
        }

        /// <summary>
        /// Subtracts the second vector from the first component-wise.
        /// </summary>
        public static float2 operator -(float2 vector1, float2 vector2)
        {
            return new float2(vector1.x - vector2.x, vector1.y - vector2.y);
        }

        /// <summary>
        /// Multiplies two vectors component-wise.
        /// </summary>
        public static float2 operator *(float2 vector1, float2 vector2)
        {
            return new float2(vector1.x * vector2.x, vector1.y * vector2.y);
        }

        /// <summary>
        /// Divides the first vector by the second component-wise.
        /// </summary>
        public static float2 operator /(float2 vector1, float2 vector2)
        {
            // Division by a zero component yields infinity or NaN rather than an exception. The
            // same holds for every division in this type.
            return new float2(vector1.x / vector2.x, vector1.y / vector2.y);
        }

        /// <summary>
        /// Adds a scalar to each component of the vector.
        /// </summary>
        public static float2 operator +(float2 vector, float scalar)
        {
            return new float2(vector.x + scalar, vector.y + scalar);
        }

        /// <summary>
        /// Subtracts a scalar from each component of the vector.
        /// </summary>
        public static float2 operator -(float2 vector, float scalar)
        {
            return new float2(vector.x - scalar, vector.y - scalar);
        }

        /// <summary>
        /// Multiplies each component of the vector by a scalar.
        /// </summary>
        public static float2 operator *(float2 vector, float scalar)
        {
            return new float2(vector.x * scalar, vector.y * scalar);
        }

        /// <summary>
        /// Divides each component of the vector by a scalar.
        /// </summary>
        public static float2 operator /(float2 vector, float scalar)
        {
            return new float2(vector.x / scalar, vector.y / scalar);
        }

        /// <summary>
        /// Adds each component of the vector to a scalar.
        /// </summary>
        public static float2 operator +(float scalar, float2 vector)
        {
            return new float2(scalar + vector.x, scalar + vector.y);
        }

        /// <summary>
        /// Subtracts each component of the vector from a scalar.
        /// </summary>
        public static float2 operator -(float scalar, float2 vector)
        {
            // The scalar is the minuend. For example, 10 - (3, 4) gives (7, 6).
            return new float2(scalar - vector.x, scalar - vector.y);
        }

        /// <summary>
        /// Multiplies a scalar by each component of the vector.
        /// </summary>
        public static float2 operator *(float scalar, float2 vector)
        {
            return new float2(scalar * vector.x, scalar * vector.y);
        }

        /// <summary>
        /// Divides a scalar by each component of the vector.
        /// </summary>
        public static float2 operator /(float scalar, float2 vector)
        {
            // The scalar is the dividend. For example, 1 / (2, 4) gives (0.5, 0.25).
            return new float2(scalar / vector.x, scalar / vector.y);
        }

        /// <summary>
        /// Returns the component-wise minimum of this instance and another vector.
        /// </summary>
        public float2 Min(float2 vector2)
        {
            // When a comparison involves NaN it is false, so the argument's component is chosen. A
            // NaN in this instance yields the other value, and a NaN in vector2 yields NaN.
            return new float2(x < vector2.x ? x : vector2.x, y < vector2.y ? y : vector2.y);
        }

        /// <summary>
        /// Returns the component-wise minimum of this instance and a scalar.
        /// </summary>
        public float2 Min(float scalar)
        {
            // As with the vector form, a NaN in this instance yields the scalar, while a NaN
            // scalar yields NaN.
            return new float2(x < scalar ? x : scalar, y < scalar ? y : scalar);
        }

        /// <summary>
        /// Returns the component-wise maximum of this instance and another vector.
        /// </summary>
        public float2 Max(float2 vector2)
        {
            // When a comparison involves NaN it is false, so the argument's component is chosen. A
            // NaN in this instance yields the other value, and a NaN in vector2 yields NaN.
            return new float2(x > vector2.x ? x : vector2.x, y > vector2.y ? y : vector2.y);
        }

        /// <summary>
        /// Returns the component-wise maximum of this instance and a scalar.
        /// </summary>
        public float2 Max(float scalar)
        {
            // A NaN in this instance yields the scalar, while a NaN scalar yields NaN.
            return new float2(x > scalar ? x : scalar, y > scalar ? y : scalar);
        }

        /// <summary>
        /// Adds another vector to this instance.
        /// </summary>
        public float2 Add(float2 vector2)
        {
            return new float2(x + vector2.x, y + vector2.y);
        }

        /// <summary>
        /// Adds a scalar to each component of this instance.
        /// </summary>
        public float2 Add(float scalar)
        {
            return new float2(x + scalar, y + scalar);
        }

        /// <summary>
        /// Subtracts another vector from this instance.
        /// </summary>
        public float2 Subtract(float2 vector2)
        {
            return new float2(x - vector2.x, y - vector2.y);
        }

        /// <summary>
        /// Subtracts a scalar from each component of this instance.
        /// </summary>
        public float2 Subtract(float scalar)
        {
            return new float2(x - scalar, y - scalar);
        }

        /// <summary>
        /// Multiplies this instance by another vector component-wise.
        /// </summary>
        public float2 Multiply(float2 vector2)
        {
            return new float2(x * vector2.x, y * vector2.y);
        }

        /// <summary>
        /// Multiplies each component of this instance by a scalar.
        /// </summary>
        public float2 Multiply(float scalar)
        {
            return new float2(x * scalar, y * scalar);
        }

        /// <summary>
        /// Divides this instance by another vector component-wise.
        /// </summary>
        public float2 Divide(float2 vector2)
        {
            return new float2(x / vector2.x, y / vector2.y);
        }

        /// <summary>
        /// Divides each component of this instance by a scalar.
        /// </summary>
        public float2 Divide(float scalar)
        {
            return new float2(x / scalar, y / scalar);
        }

        /// <summary>
        /// Multiplies this instance by a vector and adds a vector.
        /// </summary>
        public float2 MultiplyAdd(float2 vector2, float2 vector3)
        {
            // The product and sum are separate float operations, each rounded, not a fused
            // multiply-add. For example, (2, 3) * (4, 5) + (1, 1) gives (9, 16).
            return new float2(x * vector2.x + vector3.x, y * vector2.y + vector3.y);
        }

        /// <summary>
        /// Multiplies this instance by a vector and adds a scalar.
        /// </summary>
        public float2 MultiplyAdd(float2 vector2, float scalar3)
        {
            return new float2(x * vector2.x + scalar3, y * vector2.y + scalar3);
        }

        /// <summary>
        /// Multiplies this instance by a scalar and adds a vector.
        /// </summary>
        public float2 MultiplyAdd(float scalar2, float2 vector3)
        {
            return new float2(x * scalar2 + vector3.x, y * scalar2 + vector3.y);
        }

        /// <summary>
        /// Multiplies this instance by a scalar and adds a scalar.
        /// </summary>
        public float2 MultiplyAdd(float scalar2, float scalar3)
        {
            return new float2(x * scalar2 + scalar3, y * scalar2 + scalar3);
        }

        /// <summary>
        /// Returns the squared length of this instance.
        /// </summary>
        public float LengthSquared()
        {
            // Squaring in double keeps the intermediate from overflowing or losing precision
            // before the sum. For example, (3, 4) gives 25. A length whose square exceeds float
            // range still becomes infinity when it is cast back.
            return (float)((double)x * (double)x + (double)y * (double)y);
        }

        /// <summary>
        /// Returns the negation of this instance.
        /// </summary>
        public float2 Negate()
        {
            return new float2(-x, -y);
        }

        /// <summary>
        /// Returns the component-wise absolute value.
        /// </summary>
        public float2 Abs()
        {
            return new float2(Math.Abs(x), Math.Abs(y));
        }

        /// <summary>
        /// Returns the component-wise arc cosine.
        /// </summary>
        public float2 Acos()
        {
            // Components outside -1 to 1 give NaN. The results are in radians.
            return new float2((float)Math.Acos(x), (float)Math.Acos(y));
        }

        /// <summary>
        /// Returns the component-wise arc sine.
        /// </summary>
        public float2 Asin()
        {
            // Components outside -1 to 1 give NaN. The results are in radians.
            return new float2((float)Math.Asin(x), (float)Math.Asin(y));
        }

        /// <summary>
        /// Returns the component-wise arc tangent.
        /// </summary>
        public float2 Atan()
        {
            return new float2((float)Math.Atan(x), (float)Math.Atan(y));
        }

        /// <summary>
        /// Returns the component-wise arc tangent of this instance divided by another vector.
        /// </summary>
        public float2 Atan2(float2 x)
        {
            // The parameter named x hides the field, so this.x is the first argument to Atan2 and
            // the vector's x is the second. The result is in radians, from -π to π.
            return new float2((float)Math.Atan2(this.x, x.x), (float)Math.Atan2(this.y, x.y));
        }

        /// <summary>
        /// Returns the component-wise arc tangent of this instance divided by a scalar.
        /// </summary>
        public float2 Atan2(float x)
        {
            // This instance's components are the first Atan2 argument and the scalar is the second
            // for both components.
            return new float2((float)Math.Atan2(this.x, x), (float)Math.Atan2(this.y, x));
        }

        /// <summary>
        /// Returns the component-wise ceiling.
        /// </summary>
        public float2 Ceiling()
        {
            // Each math function here promotes the component to double, computes, and narrows back
            // to float. Results beyond float range become infinity.
            return new float2((float)Math.Ceiling(x), (float)Math.Ceiling(y));
        }

        /// <summary>
        /// Returns the component-wise cosine.
        /// </summary>
        public float2 Cos()
        {
            return new float2((float)Math.Cos(x), (float)Math.Cos(y));
        }

        /// <summary>
        /// Returns the component-wise hyperbolic cosine.
        /// </summary>
        public float2 Cosh()
        {
            return new float2((float)Math.Cosh(x), (float)Math.Cosh(y));
        }

        /// <summary>
        /// Returns e raised to each component.
        /// </summary>
        public float2 Exp()
        {
            // The result becomes infinity once a component is above about 88.7, where e^x exceeds
            // float range.
            return new float2((float)Math.Exp(x), (float)Math.Exp(y));
        }

        /// <summary>
        /// Returns the component-wise floor.
        /// </summary>
        public float2 Floor()
        {
            return new float2((float)Math.Floor(x), (float)Math.Floor(y));
        }

        /// <summary>
        /// Returns the component-wise natural logarithm.
        /// </summary>
        public float2 Log()
        {
            // A zero component gives negative infinity and a negative component gives NaN.
            return new float2((float)Math.Log(x), (float)Math.Log(y));
        }

        /// <summary>
        /// Returns the component-wise logarithm in the bases given by a vector.
        /// </summary>
        public float2 Log(float2 newBase)
        {
            // Each component uses its own base. A base of 1, or a component of zero or below,
            // gives NaN or infinity rather than an exception.
            return new float2((float)Math.Log(x, newBase.x), (float)Math.Log(y, newBase.y));
        }

        /// <summary>
        /// Returns the component-wise logarithm in the given base.
        /// </summary>
        public float2 Log(float newBase)
        {
            return new float2((float)Math.Log(x, newBase), (float)Math.Log(y, newBase));
        }

        /// <summary>
        /// Returns the component-wise base 10 logarithm.
        /// </summary>
        public float2 Log10()
        {
            return new float2((float)Math.Log10(x), (float)Math.Log10(y));
        }

        /// <summary>
        /// Raises each component to the power given by a vector.
        /// </summary>
        public float2 Pow(float2 y)
        {
            // Each component is raised to the matching component of y. The parameter y hides the
            // field, so this.y is used for the base.
            return new float2((float)Math.Pow(this.x, y.x), (float)Math.Pow(this.y, y.y));
        }

        /// <summary>
        /// Raises each component to the given power.
        /// </summary>
        public float2 Pow(float y)
        {
            return new float2((float)Math.Pow(this.x, y), (float)Math.Pow(this.y, y));
        }

        /// <summary>
        /// Returns the component-wise rounded value.
        /// </summary>
        public float2 Round()
        {
            // Math.Round on a double rounds halves to the nearest even integer, so 2.5 becomes 2
            // and 3.5 becomes 4.
            return new float2((float)Math.Round(x), (float)Math.Round(y));
        }

        /// <summary>
        /// Returns the component-wise sign.
        /// </summary>
        public float2 Sign()
        {
            // Math.Sign throws ArithmeticException for a NaN component. Otherwise each component
            // becomes -1, 0 or 1, and -0 gives 0.
            return new float2(Math.Sign(x), Math.Sign(y));
        }

        /// <summary>
        /// Returns the component-wise sine.
        /// </summary>
        public float2 Sin()
        {
            return new float2((float)Math.Sin(x), (float)Math.Sin(y));
        }

        /// <summary>
        /// Returns the component-wise hyperbolic sine.
        /// </summary>
        public float2 Sinh()
        {
            return new float2((float)Math.Sinh(x), (float)Math.Sinh(y));
        }

        /// <summary>
        /// Returns the component-wise square root.
        /// </summary>
        public float2 Sqrt()
        {
            // A negative component gives NaN.
            return new float2((float)Math.Sqrt(x), (float)Math.Sqrt(y));
        }

        /// <summary>
        /// Returns the component-wise tangent.
        /// </summary>
        public float2 Tan()
        {
            return new float2((float)Math.Tan(x), (float)Math.Tan(y));
        }

        /// <summary>
        /// Returns the component-wise hyperbolic tangent.
        /// </summary>
        public float2 Tanh()
        {
            return new float2((float)Math.Tanh(x), (float)Math.Tanh(y));
        }

        /// <summary>
        /// Returns the component-wise integral part.
        /// </summary>
        public float2 Truncate()
        {
            return new float2((float)Math.Truncate(x), (float)Math.Truncate(y));
        }

        /// <summary>
        /// Returns the component-wise reciprocal.
        /// </summary>
        public float2 Reciprocal()
        {
            // Float division does not throw. A zero component gives positive or negative infinity
            // depending on the sign of the zero.
            return new float2(1f / x, 1f / y);
        }

        /// <summary>
        /// Linearly interpolates towards another vector by per-component amounts.
        /// </summary>
        public float2 Lerp(float2 vector2, float2 t)
        {
            // t of 0 gives this instance and t of 1 gives vector2, up to rounding. Values outside
            // 0 to 1 extrapolate rather than clamp. For example, x = 2, vector2.x = 6 and t.x =
            // 0.25 give 3.
            return new float2(x + (vector2.x - x) * t.x, y + (vector2.y - y) * t.y);
        }

        /// <summary>
        /// Linearly interpolates towards another vector by the given amount.
        /// </summary>
        public float2 Lerp(float2 vector2, float t)
        {
            // The same single amount applies to both components. For example, (0, 10) toward (4,
            // 20) with t = 0.5 gives (2, 15).
            return new float2(x + (vector2.x - x) * t, y + (vector2.y - y) * t);
        }

        /// <summary>
        /// Clamps each component between the matching components of two vectors.
        /// </summary>
        public float2 Clamp(float2 min, float2 max)
        {
            // The lower bound is tested first, so when min exceeds max the result is min. For
            // example, 5 clamped to (8, 2) gives 8. A NaN component fails both tests and comes
            // back as NaN.
            return new float2(x < min.x ? min.x : x > max.x ? max.x : x,
                              y < min.y ? min.y : y > max.y ? max.y : y);
        }

        /// <summary>
        /// Clamps each component between two scalars.
        /// </summary>
        public float2 Clamp(float min, float max)
        {
            // Same order as the vector form: below min gives min even if min > max, and NaN passes
            // through unchanged.
            return new float2(x < min ? min : x > max ? max : x,
                              y < min ? min : y > max ? max : y);
        }

        /// <summary>
        /// Clamps each component to the range 0 to 1.
        /// </summary>
        public float2 Saturate()
        {
            // A NaN component stays NaN because both comparisons are false. For example, (-0.5,
            // 1.5) gives (0, 1).
            return new float2(x < 0f ? 0f : x > 1f ? 1f : x,
                              y < 0f ? 0f : y > 1f ? 1f : y);
        }

        /// <summary>
        /// Returns the dot product of this instance and another vector.
        /// </summary>
        public float Dot(float2 vector2)
        {
            // Products and their sum are formed in double and rounded to float only once. For
            // example, (1, 2)·(3, 4) = 3 + 8 = 11.
            return (float)((double)x * (double)vector2.x + (double)y * (double)vector2.y);
        }

        /// <summary>
        /// Returns the sum of the components.
        /// </summary>
        public float Sum()
        {
            // The sum is in float, so it can overflow to infinity where Dot, which uses double,
            // would not.
            return x + y;
        }

        /// <summary>
        /// Returns a bool indicating whether the two given vectors are equal.
        /// </summary>
        /// <param name="vector1">The first vector to compare.</param>
        /// <param name="vector2">The second vector to compare.</param>
        /// <returns>True if the vectors are equal; False otherwise.</returns>
        public static bool operator ==(float2 vector1, float2 vector2)
        {
            // This is IEEE comparison. A NaN component makes == false even against itself, and 0
            // and -0 compare equal.
            return (vector1.x == vector2.x && 
                    vector1.y == vector2.y);
        }

        /// <summary>
        /// Returns a bool indicating whether the two given vectors are not equal.
        /// </summary>
        /// <param name="vector1">The first vector to compare.</param>
        /// <param name="vector2">The second vector to compare.</param>
        /// <returns>True if the vectors are not equal; False if they are equal.</returns>
        public static bool operator !=(float2 vector1, float2 vector2)
        {
            return !(vector1 == vector2);
        }

        /// <summary>Compares two float2's for equality.</summary>
        /// <param name="vector1">The first float2 to compare.</param>
        /// <param name="vector2">The second float2 to compare.</param>
        /// <returns>True if the float2's are equal; False otherwise.</returns>
        public static bool Equals(float2 vector1, float2 vector2)
        {
            // float.Equals treats NaN as equal to NaN, so Equals and == disagree when a component
            // is NaN. Code that relies on one must not switch to the other.
            return vector1.x.Equals(vector2.x) && 
                    vector1.y.Equals(vector2.y);
        }

        /// <summary>
        /// Returns a boolean indicating whether the given Object is equal to this float2 instance.
        /// </summary>
        /// <param name="o">The Object to compare against.</param>
        /// <returns>True if the Object is equal to this float2; False otherwise.</returns>
        public override bool Equals(object o)
        {
            if (o == null || !(o is float2))
            {
                return false;
            }

            // A boxed float2 is unboxed and compared by value using the NaN-equal rule of the
            // static Equals.
            return Equals(this, (float2)o);
        }

        /// <summary>
        /// Returns a boolean indicating whether the given float2 is equal to this float2 instance.
        /// </summary>
        /// <param name="value">The float2 to compare this instance to.</param>
        /// <returns>True if the other float2 is equal to this instance; False otherwise.</returns>
        public bool Equals(float2 value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Equal values must give equal hashes. float.GetHashCode is consistent with
            // float.Equals, which this type uses for Equals.
            return x.GetHashCode() ^ 
                    y.GetHashCode();
        }

        /// <summary>
        /// Parses the given string as a float2 object.
        /// </summary>
        /// <example>
        /// Sample input strings:
        /// "2 3" "-3.14 5.0023"
        /// </example>
        /// <param name="source">the string that is to be parsed</param>
        /// <returns>the corresponding vector value as a float2</returns>
        public static float2 Parse(string source) 
        {
            // Parsing always uses the invariant culture, whatever culture the text was formatted
            // in. The decimal point must be '.' here.
            CultureInfo cinfo = CultureInfo.InvariantCulture;

            TokenizerHelper th = new TokenizerHelper(source, cinfo);

            // Both numbers are required tokens, so the text must supply two values. The first
            // becomes X and the second Y.
            float2 value = new float2(Convert.ToSingle(th.NextTokenRequired(), cinfo), 
                Convert.ToSingle(th.NextTokenRequired(), cinfo));

            // This call follows the two reads so that text with more than two values is rejected
            // rather than silently truncated.
            th.LastTokenRequired();
            return value;
        }

        /// <summary>
        /// Returns the string representation of this float2 object.
        /// </summary>
        /// <returns>the string representation of this float2 object</returns>
        public override string ToString()
        {
            // A null provider makes string.Format and the separator lookup use the current
            // culture. The output can therefore differ from what Parse, which is invariant,
            // expects.
            return ConvertToString(null, null);
        }

        /// <summary>
        /// Formats the value of the current instance using the specified format.
        /// </summary>
        /// <param name="provider">Culture-specific formatting information.</param>
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        //------------------------------------------------------
        //
        //  IFormattable Implementation
        //
        //------------------------------------------------------
        #region IFormattable Implementation

        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        #endregion IFormattable Implementation

        //------------------------------------------------------
        //
        //  Internal Methods
        //
        //------------------------------------------------------
        #region Internal Methods

        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // The separator comes from the provider so that it does not clash with a decimal comma
            // in that culture.
            char separator = TokenizerHelper.GetNumericListSeparator(provider);
            // A null format yields "{1:}{0}{2:}", which is the default numeric format. A format
            // such as "F2" applies to both components, so (1, 2.5) with separator ',' gives
            // "1.00,2.50".
            return string.Format(provider, 
                                 "{1:" + format + "}{0}{2:" + format + "}", 
                                 separator, 
                                 x, y);
        }

        #endregion Internal Methods
    }
}
