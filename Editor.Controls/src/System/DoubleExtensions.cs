namespace System
{
	/// <summary>
	/// The comparison helpers here allow a small error that grows with the size of the operands.
	/// Exact == is tried first.
	/// </summary>
	public static class DoubleExtensions
	{
		/// <summary>
		/// Converts a number in radians to degrees.
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static double ToDegrees(this double x)
		{
			return x * 57.29577951308232;
		}

		/// <summary>
		/// Converts a number in degrees to radians.
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static double ToRadians(this double x)
		{
			return x * 0.017453292519943295;
		}

		/// <summary>
		/// Rounds to the nearest Int32
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static int AsInt(this double x)
		{
			// Casting truncates toward zero, so 0.5 is subtracted for negatives and added
			// otherwise. This rounds halves away from zero: 2.5 gives 3 and -2.5 gives -3, where
			// Math.Round gives 2 and -2.
			return (x < 0) ? (int)(x - .5) : (int)(x + .5);
		}

		/// <summary>
		/// Rounds up to the nearest Int32
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static int AsIntCeiling(this double x)
		{
			// -1.5 gives -1 here, whereas AsIntFloor and AsInt both give -2.
			return (int)Math.Ceiling(x);
		}

		/// <summary>
		/// Rounds down to the nearest Int32
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public static int AsIntFloor(this double x)
		{
			return (int)Math.Floor(x);
		}

		/// <summary>
		///     Checks if number1 is equal to number2 under a default epsilon
		/// </summary>
		/// <param name="value1">Value to check against</param>
		/// <param name="value2">Value to check against</param>
		/// <returns>True if number1 is equal to number2</returns>
		public static bool IsClose(this double value1, double value2)
		{
			// If they are equal anyway, just return True.
			if (value1 == value2)
				return true;

			// This computes (|value1-value2| / (|value1| + |value2| + 10.0)) < DBL_EPSILON / 2
			double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 1.11022302462516e-016;
			// The tolerance scales with the operands plus 10. It is absolute near zero and
			// relative for large values: comparing with 0 allows about 1.1e-15, and comparing two
			// values near 1e6 allows about 2.2e-10.
			double delta = value1 - value2;

			// Both bounds are strict, and NaN fails both comparisons, so any NaN operand returns
			// false. Equal infinities have already returned true above.
			return (-eps < delta) && (eps > delta);
		}

		/// <summary>
		/// Checks if two value are within slop of one another
		/// </summary>
		public static bool IsClose(this double value1, double value2, double slop)
		{
			// The bound is inclusive: a difference exactly equal to slop counts as close.
			return Math.Abs((value1 - value2)) <= slop;
		}

		/// <summary>
		/// Returns the absolute value of this number
		/// </summary>
		public static double Abs(this double value)
		{
			return Math.Abs(value);
		}

		/// <summary>
		/// Calculates the maximum of two numbers.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <param name="d">The other value to check.</param>
		/// <returns>The maximum of the two numbers.</returns>
		public static double Max(this double value, double d)
		{
			return Math.Max(value, d);
		}

		/// <summary>
		/// Calculates the miniumum of two numbers
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <param name="d">The other value to check.</param>
		/// <returns>The minimum of the two numbers.</returns>
		public static double Min(this double value, double d)
		{
			return Math.Min(value, d);
		}

		/// <summary>
		/// Constraints a value to lay between two further values
		/// </summary>
		public static double Clamp(this double value, double min, double max)
		{
			// NaN fails both tests and comes out as max.
			return value < min ? min : value <= max ? value : max;
		}

		/// <summary>
		///     Checks if the number is relatively close to 0.
		///     If this function returns True,  the value is considered equal to 0.
		/// </summary>
		public static bool IsZero(this double value)
		{
			// With 0 as the second operand the tolerance is 10 * 1.11e-16, about 1.1e-15.
			return value.IsClose(0);
		}

		/// <summary>
		///     Checks if the number is relatively close to 1.
		///     If this function returns True,  the value is considered equal to 1.
		/// </summary>
		public static bool IsOne(this double value)
		{
			return value.IsClose(1.0);
		}

		/// <summary>
		/// Checks if the number is evenly divisible by multipleValue.
		/// </summary>
		public static bool IsMultipleOf(this double value, double multipleValue)
		{
			double Div = value/multipleValue;
			// The quotient is compared with its nearest integer. 7.5 by 2.5 gives 3, so true; 7.6
			// by 2.5 gives 3.04, so false.
			return IsClose(Math.Round(Div), Div);
		}

		/// <summary>
		/// Checks if value1 is bigger than value2.
		/// </summary>
		public static bool GreaterThan(this double value1, double value2)
		{
			// The value must be strictly greater and also outside IsClose, so values that differ
			// only by rounding noise are neither greater nor less.
			return (value1 > value2) && !value1.IsClose(value2);
		}

		/// <summary>
		/// Checks if value1 is smaller than value2
		/// </summary>
		public static bool LessThan(this double value1, double value2)
		{
			return (value1 < value2) && !value1.IsClose(value2);
		}

		/// <summary>
		/// Checks if value1 is bigger than or roughly equal to value2
		/// </summary>
		public static bool GreaterThanOrClose(this double value1, double value2)
		{
			return !(value1 <= value2) || value1.IsClose(value2);
		}

		/// <summary>
		/// Checks if value1 is smaller than or roughly equal to value2
		/// </summary>
		public static bool LessThanOrClose(this double value1, double value2)
		{
			return !(value1 >= value2) || value1.IsClose(value2);
		}
	}
}
