/*
 * Many small static classes map their comparison names onto the same double extension methods, so
 * call sites keep their names while sharing one set of tolerances. A change to IsClose,
 * GreaterThan, LessThan and the rest applies to every helper here at once.
 */
using System.Windows;

namespace Calretec.Controls
{
    // The controls compare doubles through several helper names; all of them stand for the
    // comparisons of System.DoubleExtensions, which allow an error that grows with the operands.

    internal static class DoubleUtil
    {
        public static bool AreClose(double value1, double value2) => value1.IsClose(value2);

        public static bool GreaterThan(double value1, double value2) => value1.GreaterThan(value2);
    }

    internal static class DoubleHelper
    {
        public static bool AreClose(double value1, double value2) => value1.IsClose(value2);
    }

    internal static class MathEx
    {
        public static bool AreClose(double value1, double value2) => value1.IsClose(value2);

        public static bool GreaterThan(double value1, double value2) => value1.GreaterThan(value2);

        public static bool GreaterThanOrClose(double value1, double value2) => value1.GreaterThanOrClose(value2);

        public static bool LessThan(double value1, double value2) => value1.LessThan(value2);
    }

    internal static class MathHelper
    {
        public static bool AreClose(double value1, double value2) => value1.IsClose(value2);

        /// <summary>
        /// Sizes match only when both widths and both heights are close; (2, 3) against (2, 3.5)
        /// fails on the height.
        /// </summary>
        public static bool AreClose(Size size1, Size size2) => size1.Width.IsClose(size2.Width) && size1.Height.IsClose(size2.Height);

        /// <summary>
        /// Vectors are compared component by component, so both X and Y must be close.
        /// </summary>
        public static bool AreClose(Vector vector1, Vector vector2) => vector1.X.IsClose(vector2.X) && vector1.Y.IsClose(vector2.Y);

        public static bool GreaterThan(double value1, double value2) => value1.GreaterThan(value2);

        public static bool LessThan(double value1, double value2) => value1.LessThan(value2);

        public static bool GreaterThanOrClose(double value1, double value2) => value1.GreaterThanOrClose(value2);

        public static bool LessThanOrClose(double value1, double value2) => value1.LessThanOrClose(value2);
    }

    /// <summary>
    /// "Really" compares with the small relative error of DoubleExtensions; "roughly" allows an
    /// absolute error of 1e-4, enough for positions on a slider track.
    /// </summary>
    internal static class MathHelpers
    {
        /// <summary>
        /// "Really" is the default tolerance of IsClose, the same one that AreClose uses elsewhere
        /// in this file.
        /// </summary>
        public static bool AreReallyEqual(double value1, double value2) => value1.IsClose(value2);

        public static bool AreReallyGreaterThan(double value1, double value2) => value1.GreaterThan(value2);

        public static bool AreReallyLessThan(double value1, double value2) => value1.LessThan(value2);

        /// <summary>
        /// The only comparison here that passes its own tolerance to IsClose instead of taking the
        /// default.
        /// </summary>
        public static bool AreRoughlyEqual(double value1, double value2) => value1.IsClose(value2, 1e-4);
    }

    internal static class Utils
    {
        public static bool IsZero(double value) => value.IsZero();
    }

    internal static class Is
    {
        public static bool Zero(double value) => value.IsZero();
    }

    /// <summary>
    /// As extension methods these read as a.AreClose(b); both names give the same result.
    /// </summary>
    internal static class DoubleComparisonExtensions
    {
        public static bool AreClose(this double value1, double value2) => value1.IsClose(value2);

        public static bool AlmostEquals(this double value1, double value2) => value1.IsClose(value2);
    }
}
