/*
 * Represents a fraction as an int numerator and denominator. The constructor keeps the denominator
 * non-negative and rejects a zero denominator unless the numerator is also zero. Add, Subtract,
 * Multiply and Divide build new values through the constructor and leave them unreduced, and
 * Simplify reduces them in place using MathHelper's Euclid GCD. Ordering and the == operators
 * compare by cross-multiplication, so 1/2 == 2/4, whereas Equals and GetHashCode compare the
 * stored fields exactly and tell these two apart.
 */
using System.Globalization;

namespace System
{
    // Simple structure for handling Rational types (fractions)
    public struct Rational : IFormattable, IComparable<Rational>
    {
        /// <summary>
        /// Zero is stored as 0/0, the only zero-denominator pair the constructor accepts; the
        /// equality operators and Add/Subtract test against this exact pair.
        /// </summary>
        private static readonly Rational zero = new Rational(0, 0);
        private static readonly Rational one = new Rational(1, 1);
        internal int numerator;
        internal int denominator;

        /// <summary>
        /// A negative denominator flips both signs, so (3, -4) is stored as -3/4; a zero
        /// denominator takes the else branch, but negating the zeros leaves 0/0. Values are not
        /// reduced here.
        /// </summary>
        public Rational(int numerator, int denominator)
        {
            if (denominator == 0 && numerator != 0)
            {
                throw new DivideByZeroException();
            }

            if (denominator > 0)
            {
                this.numerator = numerator;
                this.denominator = denominator;
            }
            else
            {
                // We want the denominator to be positive,
                // so negate both.
                this.numerator = -numerator;
                this.denominator = -denominator;
            }
        }

        public int Numerator
        {
            get
            {
                return numerator;
            }

            // The setters write the fields directly, without the sign normalisation or zero check
            // the constructor applies.
            set
            {
                numerator = value;
            }
        }

        public int Denominator
        {
            get
            {
                return denominator;
            }

            set
            {
                denominator = value;
            }
        }

        // Zero
        public static Rational Zero
        {
            get { return zero; }
        }

        public static Rational One
        {
            get { return one; }
        }

        /// <summary>
        /// The sign of a.n*b.d - b.n*a.d orders correctly because denominators are kept positive:
        /// 1/2 vs 1/3 gives 1*3 - 2*1 = 1. A zero denominator counts as 1, so Zero compares as 0.
        /// </summary>
        public int CompareTo(Rational other)
        {
            int thisDenominator = Denominator == 0 ? 1 : Denominator;
            int otherDenominator = other.Denominator == 0 ? 1 : other.Denominator;
            return (Numerator * otherDenominator) - (thisDenominator * other.Numerator);
        }

        /// <summary>
        /// Only the exact pair 0/0 matches Zero, and it is checked before any cross-multiplication:
        /// 0/5 == Zero is false, while 0/5 == 0/3 and 1/2 == 2/4 are true through CompareTo.
        /// </summary>
        public static bool operator ==(Rational a, Rational b)
        {
            if (a.Equals(Zero))
            {
                return b.Equals(Zero);
            }
            else if (b.Equals(Zero))
            {
                return false;
            }
            return (a.CompareTo(b) == 0);
        }

        /// <summary>
        /// Mirrors operator == case by case, so the two always give opposite results.
        /// </summary>
        public static bool operator !=(Rational a, Rational b)
        {
            if (a.Equals(Zero))
            {
                return (!b.Equals(Zero));
            }
            else if (b.Equals(Zero))
            {
                return (true);
            }
            return (a.CompareTo(b) != 0);
        }

        public static bool operator <(Rational a, Rational b)
        {
            return (a.CompareTo(b) < 0);
        }

        public static bool operator >(Rational a, Rational b)
        {
            return (a.CompareTo(b) > 0);
        }

        public static bool operator <=(Rational a, Rational b)
        {
            return (a.CompareTo(b) <= 0);
        }

        public static bool operator >=(Rational a, Rational b)
        {
            return (a.CompareTo(b) >= 0);
        }

        /// <summary>
        /// The least common multiple keeps the shared denominator small: 1/4 and 1/6 share 12
        /// rather than 24.
        /// </summary>
        private static int GetCommonDenominator(Rational a, Rational b)
        {
            return MathHelper.LowestCommonMultiple(a.Denominator, b.Denominator);
        }

        /// <summary>
        /// Converts the rational number to a double value instead. Will cause an exception
        /// if denominator is 0..
        /// </summary>
        /// <returns>The rational number as a real number.</returns>
        public double ToDouble()
        {
            return Numerator / (double)Denominator;
        }

        /// <summary>
        /// Provided Structural Equality as Recommended by Microsoft.
        /// </summary>
        /// <param name="rational1">Rational Instance</param>
        /// <param name="rational2">Rational Instance</param>
        /// <returns>
        /// <see langword="true"/> if the rational values are equal;
        /// <see langword="false"/> otherwise.
        /// </returns>
        public static bool Equals(Rational rational1, Rational rational2)
        {
            // Field-wise, so 1/2 and 2/4 are not Equal even though == holds for them.
            if (rational1.Numerator.Equals(rational2.Numerator))
            {
                return rational1.Denominator.Equals(rational2.Denominator);
            }

            return false;
        }

        public override bool Equals(object o)
        {
            if ((o == null) || !(o is Rational))
            {
                return false;
            }

            return Equals(this, (Rational)o);
        }

        public bool Equals(Rational value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// XOR of the two fields agrees with the field-wise Equals but not with ==: 1/2 and 2/4
        /// hash to 3 and 6.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = Numerator.GetHashCode();
            hashCode = hashCode ^ Denominator.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Reads the first token as the numerator and an optional second token as the denominator,
        /// so "5" parses as 5/1; the numbers use the invariant culture.
        /// </summary>
        public static Rational Parse(string source)
        {
            TokenizerHelper helper = new TokenizerHelper(source, '\'', '/');

            int numerator = Convert.ToInt32(helper.NextTokenRequired(), CultureInfo.InvariantCulture);
            int denominator = 1;

            if (helper.NextToken())
            {
                denominator = Convert.ToInt32(helper.GetCurrentToken(), CultureInfo.InvariantCulture);
            }

            // Built before LastTokenRequired, so a zero denominator with a non-zero numerator
            // throws DivideByZeroException from the constructor first.
            var result = new Rational(numerator, denominator);

            helper.LastTokenRequired();

            return result;
        }

        // Implement ToString
        public override string ToString()
        {
            return ConvertToString(null, null);
        }

        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        internal string ConvertToString(string format, IFormatProvider provider)
        {
            TokenizerHelper.GetNumericListSeparator(provider);
            // The argument indices put numerator, slash and denominator in that order, e.g. "3/4",
            // and apply the format to both numbers.
            return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}", new object[] { '/', this.numerator, this.denominator });
        }

        // Implicit conversion from int32 to rational type.
        public static implicit operator Rational(int numerator)
        {
            // Any int n becomes n/1, so integers mix freely with fractions in the operators.
            return new Rational(numerator, 1);
        }

        // Addition
        public static Rational operator +(Rational a, Rational b)
        {
            return Add(a, b);
        }

        /// <summary>
        /// When one operand is the exact pair 0/0, the other is returned unchanged. Otherwise each
        /// numerator is scaled to the common denominator, which divides exactly: 1/2 + 1/3 uses 6,
        /// giving 3 + 2 = 5, so 5/6, unreduced.
        /// </summary>
        public static Rational Add(Rational a, Rational b)
        {
            if (b == Zero)
            {
                return (a);
            }

            if (a == Zero)
            {
                return (b);
            }

            int commonDenominator = GetCommonDenominator(a, b);

            return new Rational(
                (a.Numerator * commonDenominator) / (a.Denominator) +
                (b.Numerator * commonDenominator) / (b.Denominator),
                commonDenominator);
        }

        // Subtract
        public static Rational operator -(Rational a, Rational b)
        {
            return Subtract(a, b);
        }

        /// <summary>
        /// Same scheme as Add, with a difference of scaled numerators: 3/4 - 1/6 uses 12, giving 9
        /// - 2 = 7, so 7/12.
        /// </summary>
        public static Rational Subtract(Rational a, Rational b)
        {
            if (b == Zero)
            {
                return (a);
            }

            if (a == Zero)
            {
                return -b;
            }

            int commonDenominator = GetCommonDenominator(a, b);

            return new Rational(
                (a.Numerator * commonDenominator) / (a.Denominator) -
                (b.Numerator * commonDenominator) / (b.Denominator),
                commonDenominator);
        }

        // Negate
        public static Rational operator -(Rational a)
        {
            return Negate(a);
        }

        public static Rational Negate(Rational a)
        {
            return new Rational(-a.Numerator, a.Denominator);
        }

        // Multiply
        public static Rational operator *(Rational a, Rational b)
        {
            return Multiply(a, b);
        }

        /// <summary>
        /// Multiplies straight across without reducing, so 1/2 * 2/3 gives 2/6; the int products
        /// wrap when they overflow in an unchecked context.
        /// </summary>
        public static Rational Multiply(Rational a, Rational b)
        {
            return new Rational(
                a.Numerator * b.Numerator,
                a.Denominator * b.Denominator);
        }

        // Divide
        public static Rational operator /(Rational a, Rational b)
        {
            return Divide(a, b);
        }

        public static Rational Divide(Rational a, Rational b)
        {
            // Dividing a non-zero value by a zero-valued fraction throws DivideByZeroException,
            // also for Zero (0/0), which the constructor would let through.
            if (b.Numerator == 0 && a.Numerator != 0)
            {
                throw new DivideByZeroException();
            }

            // A negative divisor numerator lands in the denominator, and the constructor moves the
            // sign up: 1/2 ÷ -3/4 gives 4/-6, stored as -4/6.
            return new Rational(
                a.Numerator * b.Denominator,
                a.Denominator * b.Numerator);
        }

        /// <summary>
        /// Mutates this value in place, dividing both fields by their GCD: 6/8 has GCD 2 and
        /// becomes 3/4.
        /// </summary>
        public void Simplify()
        {
            int GCD = MathHelper.GreatestCommonDivisor(Numerator, Denominator);

            this.numerator /= GCD;
            this.denominator /= GCD;
        }

        public static Rational Simplify(Rational rational)
        {
            Rational result = new Rational(rational.Numerator, rational.Denominator);
            result.Simplify();
            return result;
        }
    }
}
