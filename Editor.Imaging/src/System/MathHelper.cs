using System.Windows;
using System.Windows.Media;

namespace System
{
    public static class MathHelper
    {
        /// <summary>
        /// Truncated value of pi kept as a public constant; the degree/radian conversions below use
        /// Math.PI instead, so the two do not agree in the last digits.
        /// </summary>
        public const double PI = 3.14159265358979;

        public static double Hypot(double x, double y)
        {
            return Math.Sqrt((x * x) + (y * y));
        }

        public static float Hypot(float x, float y)
        {
            // The squares are formed in double so that large float inputs do not overflow to
            // infinity before the square root.
            return (float)Math.Sqrt(((double)x * x) + ((double)y * y));
        }

        /// <summary>
        /// Returns the angle, in degrees, that represents the same angle as the one provided, but is
        /// within the range of -180 to 180, not including 180.
        /// </summary>
        public static float ModAngle(this float Angle)
        {
            // Shifting by 180 moves the wanted range to [0, 360) so the remainder below can be
            // taken on a non-negative value.
            Angle += 180;
            var c = Math.Abs(Angle);
            // Subtracts whole turns from the magnitude and shifts back, e.g. 190 becomes 370, 370
            // - 360 - 180 = -170.
            var d = c - (360f * (int)(c / 360d)) - 180;

            // For a negative shifted angle the remainder was taken on the magnitude, so the sign
            // is restored here; for example -190 becomes -10, then 10 - 180 = -170, then 170.
            if (Angle < 0)
            {
                d = -d;
            }

            return d;
        }

        /// <summary>
        /// Returns the summation of two angles, in degrees, taking into account that 360 degrees is
        /// the same as 0 degrees.
        /// 
        /// The result will be within the range of -180 to 180, not including 180.
        /// </summary>
        /// <param name="V1">The first angle, in degrees.</param>
        /// <param name="V2">The second angle, in degrees.</param>
        public static float AddAngle(this float V1, float V2)
        {
            // Only one wrap is applied, so the result stays in [-180, 180) only while the sum lies
            // within [-540, 540), as it does when both inputs are already in range.
            float Result = V1 + V2;

            if (Result < -180)
            {
                Result += 360;
            }
            else if (Result >= 180)
            {
                Result -= 360;
            }

            return Result;
        }

        /// <summary>
        /// Returns the subtraction of two angles, in degrees, taking into account that 360 degrees is
        /// the same as 0 degrees.
        /// 
        /// The result will be within the range of -180 to 180, not including 180.
        /// </summary>
        /// <param name="V1">The first angle, in degrees.</param>
        /// <param name="V2">The second angle, in degrees.</param>
        public static float SubtractAngle(this float V1, float V2)
        {
            // Only one wrap is applied, so the result stays in [-180, 180) only while the
            // difference lies within [-540, 540).
            float Result = V1 - V2;

            if (Result < -180)
            {
                Result += 360;
            }
            else if (Result >= 180)
            {
                Result -= 360;
            }

            return Result;
        }

        /// <summary>
        /// Returns the angle, in degrees, that represents the same angle as the one provided, but is
        /// within the range of -180 to 180, not including 180.
        /// </summary>
        public static double ModAngle(this double Angle)
        {
            // Same steps as the float overload; the shift makes the remainder work on a
            // non-negative range before the sign is restored.
            Angle += 180;
            var c = Math.Abs(Angle);
            var d = c - (360d * (int)(c / 360)) - 180;

            if (Angle < 0)
            {
                d = -d;
            }

            return d;
        }

        /// <summary>
        /// Returns the summation of two angles, in degrees, taking into account that 360 degrees is
        /// the same as 0 degrees.
        /// 
        /// The result will be within the range of -180 to 180, not including 180.
        /// </summary>
        /// <param name="V1">The first angle, in degrees.</param>
        /// <param name="V2">The second angle, in degrees.</param>
        public static double AddAngle(this double V1, double V2)
        {
            // Only one wrap is applied, so inputs must already be near the range for the result to
            // land in [-180, 180).
            double Result = V1 + V2;

            if (Result < -180)
            {
                Result += 360;
            }
            else if (Result >= 180)
            {
                Result -= 360;
            }

            return Result;
        }

        /// <summary>
        /// Returns the subtraction of two angles, in degrees, taking into account that 360 degrees is
        /// the same as 0 degrees.
        /// 
        /// The result will be within the range of -180 to 180, not including 180.
        /// </summary>
        /// <param name="V1">The first angle, in degrees.</param>
        /// <param name="V2">The second angle, in degrees.</param>
        public static double SubtractAngle(this double V1, double V2)
        {
            // Only one wrap is applied, so inputs must already be near the range for the result to
            // land in [-180, 180).
            double Result = V1 - V2;

            if (Result < -180)
            {
                Result += 360;
            }
            else if (Result >= 180)
            {
                Result -= 360;
            }

            return Result;
        }

        public static double GetAngle(Point point, Point center)
        {
            // Atan2 takes y before x; the result is measured from the positive X axis, and with
            // WPF's downward Y it grows clockwise on screen.
            return Math.Atan2(point.Y - center.Y, point.X - center.X).ToDegrees();
        }

        public static double SnapToAngle(double toSnap, double snapAngle)
        {
            // Math.Round uses banker's rounding, so a value exactly halfway between steps goes to
            // the even multiple, e.g. 45 with step 30 gives 60 and 15 gives 0. A snapAngle of zero
            // yields NaN.
            return snapAngle * Math.Round(toSnap / snapAngle);
        }

        public static float Smoothstep(this float x, float mid)
        {
            // Splits [0, 1] at mid and maps each half onto one half of the standard smoothstep,
            // then maps the output back to [0, mid] or [mid, 1] so that x = mid returns mid.
            return (x < mid) ? Remap(Smoothstep(Remap(x, 0, mid, 0, .5f)), 0, .5f, 0, mid) : Remap(Smoothstep(Remap(x, mid, 1f, .5f, 1f)), .5f, 1f, mid, 1);
        }

        public static float Smoothstep2(this float x, float mid)
        {
            // Unlike Smoothstep above, the output is not mapped back, so x = mid returns 0.5
            // whatever mid is.
            return (x < mid) ? Smoothstep(Remap(x, 0, mid, 0, .5f)) : Smoothstep(Remap(x, mid, 1f, .5f, 1f));
        }

        public static float VariableSmoothstep(this float x, float g0)
        {
            if (x < 0)
            {
                return 0;
            }

            if (x > 1)
            {
                return 1;
            }

            // A g0 of 0 or 1 makes one of the two branch divisors zero.
            float divisor = 1 - g0;

            // Each side uses one half of the smoothstep, scaled so the curve passes through (g0,
            // g0); e.g. with g0 = 0.25 and x = 0.25 the result is 0.25.
            return (x < g0) ? (Smoothstep((x / g0) * 0.5f) * (g0 / 0.5f)) : (g0 + ((Smoothstep(0.5f + ((x - g0) / divisor * 0.5f)) - 0.5f) * (divisor / 0.5f)));
        }

        /// <summary>
        /// Determines how many levels are in a pyramid where level 0 is the original source
        /// and each layer is half the size of the last. Uniform squares are used
        /// (so a 2:1 source will be letterboxed).
        /// </summary>
        public static int PyramidLevelCount(Int32Size sourceSize)
        {
            // The level count follows the shorter side, because the levels are treated as uniform
            // squares.
            int size = Math.Min(sourceSize.Width, sourceSize.Height);
            int levelCount = 1;

            while (size > 1)
            {
                levelCount++;
                // Halving rounds up, so an odd size keeps its last pixel; e.g. 5 goes to 3, then
                // 2, then 1, giving 4 levels.
                size = (size + 1) / 2;
            }

            return levelCount;
        }

        public static Int32Size PyramidLevelSize(Int32Size sourceSize, int level)
        {
            Int32Size levelSize = sourceSize;
            int size = Math.Min(sourceSize.Width, sourceSize.Height);
            int i = 1;

            // Stops when the shorter side reaches 1 even if a higher level is asked for, so levels
            // past the last one return the smallest size.
            while (size > 1 && i <= level)
            {
                ++i;
                size = (size + 1) / 2;
                // Both sides are halved with rounding up, the same as the shorter side, so a 10x4
                // source gives 5x2, then 3x1.
                levelSize = new Int32Size((levelSize.Width + 1) / 2, (levelSize.Height + 1) / 2);
            }

            return levelSize;
        }

        /// <summary>
        /// Gets the Rect that is required for a pyramid lookup into a source surface for a given
        /// pyramid level and destination Rect.
        /// </summary>
        /// <param name="sourceSize">The size of level 0 of the pyramid.</param>
        /// <param name="rect">The destination rectangle that is used for looking up pixels.</param>
        /// <param name="level">
        /// The level that pixels will be looked up from. 0 is the original source surface. 1 is
        /// (sourceWidth / 2), (sourceHeight / 2). Level 2 is (sourceWidth / 4, sourceHeight / 4), etc.
        /// </param>
        /// <param name="kernelRadius">
        /// How much additional surface area to add around the destination rectangle to enable algorithms
        /// like a gaussian blur.
        /// </param>
        public static Int32Rect PyramidSourceRect(Int32Size sourceSize, Int32Rect rect, int level, int kernelRadius = 0, bool clipToBounds = false)
        {
            // Do recursion because it's the most straightforward way to build a "stack" of rectangles
            Int32Rect result =
                ((level == 0)
                    ? new Int32Rect(rect.X, rect.Y, rect.Width, rect.Height)
                    : PyramidSourceRect(sourceSize, new Int32Rect(rect.X * 2, rect.Y * 2, rect.Width * 2, rect.Height * 2), level - 1, kernelRadius)).Inflate(kernelRadius, kernelRadius, kernelRadius, kernelRadius);

            // Only the outermost call clips; the recursive call passes no clipToBounds, so the
            // intermediate rectangles grow without limit.
            return clipToBounds ? result.Intersect(new Int32Rect(0, 0, sourceSize.Width, sourceSize.Height)) : result;
        }

        public static Int32Rect PyramidSourceRect(Int32Size sourceSize, int x, int y, int level, int kernelRadius = 0, bool clipToBounds = false)
        {
            // A single destination pixel; with level 2 and no kernel this gives a 4x4 source block
            // at (4x, 4y).
            return PyramidSourceRect(sourceSize, new Int32Rect(x, y, 1, 1), level, kernelRadius, clipToBounds);
        }

        public static double ExposureToFactor(double exposure)
        {
            // Exposure is counted in stops: each +1 doubles the factor and each -1 halves it, e.g.
            // -2 gives 0.25.
            if (exposure == 0)
            {
                return 1;
            }
            else if (exposure > 0)
            {
                return Math.Pow(2, exposure);
            }
            else
            {
                return 1 / Math.Pow(2, -exposure);
            }
        }

        public static int LowestCommonMultiple(int a, int b)
        {
            // The product is formed before dividing, so it can overflow int for large inputs; a
            // and b both zero divide by zero.
            return (a * b) / GreatestCommonDivisor(a, b);
        }

        public static int GreatestCommonDivisor(int a, int b)
        {
            // Euclid's algorithm; the sign of the result follows the inputs, and zero with zero
            // returns zero.
            while (b != 0)
            {
                int t = b;
                b = a % b;
                a = t;
            }
            return a;
        }

        // Generates cubic Bezier weights from 1d time parameter
        public static void Bezier(double t, out double a, out double b, out double c)
        {
            // Quadratic Bernstein weights: a = (1-t)^2, b = 2t(1-t), c = t^2; they sum to 1.
            a = 1 - t;
            b = t * (a - t) + t;
            a *= a;
            c = t * t;
        }

        // Generates cubic Bezier weights from 1d time parameter (4 weights)
        public static void Bezier(double t, out double a, out double b, out double c, out double d)
        {
            // Cubic Bernstein weights: (1-t)^3, 3t(1-t)^2, 3t^2(1-t), t^3; they sum to 1.
            double tm = 1 - t;
            double tt = t * t;

            a = tm * tm;
            b = a * t * 3.0;
            a *= tm;
            c = tm * tt * 3.0;
            d = tt * t;
        }

        // Generates weights based on a bilinear time parameter
        public static void Bilin(
            double u,
            double v,
            out double a,
            out double b,
            out double c,
            out double d)
        {
            // Gives a = (1-u)(1-v), b = u(1-v), c = (1-u)v, d = uv; these sum to 1 for any u and
            // v.
            a = 1.0 - v;
            b = a * u;
            c = 1.0 - u;
            a *= c;
            c *= v;
            d = u * v;
        }

        // Cotangent
        public static double Cot(double angle)
        {
            // At whole multiples of pi the sine is zero or near zero, so the result is infinite or
            // very large.
            return Math.Cos(angle) / Math.Sin(angle);
        }

        // Angle to radian
        public static double Radians(double angle)
        {
            return angle * Math.PI / 180.0;
        }

        // Radian to angle
        public static double Degrees(double angle)
        {
            return angle * 180.0 / Math.PI;
        }

        public static int Round(double x)
        {
            // Rounds halves away from zero, e.g. -2.5 gives -3, unlike Math.Round, which would
            // give -2.
            return (int)((x < 0) ? (x - 0.5) : (x + 0.5));
        }

        public static int FloorToInt(double x)
        {
            return (int)Math.Floor(x);
        }

        public static int FloatToInt(float x)
        {
            return (int)((x < 0) ? (x - 0.5) : (x + 0.5));
        }

        public static int FloatToUShort(float x)
        {
            // Values outside the ushort range wrap in the cast rather than being clamped; negative
            // inputs do not round correctly.
            return (ushort)(x + 0.5);
        }

        #region Curve functions

        /// <summary>
        /// Evaluates a smoothstep curve at x.
        /// </summary>
        /// <param name="x">The argument.</param>
        /// <param name="min">The minimum input value.</param>
        /// <param name="max">The maximum input value.</param>
        /// <returns>
        /// The result of evaluating the smoothstep curve at x.
        /// </returns>
        public static double Smoothstep(this double x, double min, double max)
        {
            // min equal to max divides by zero; a NaN result then falls through to the polynomial.
            return Smoothstep((x - min) / (max - min));
        }

        /// <summary>
        /// Evaluates a smoothstep curve at x.
        /// </summary>
        /// <param name="x">The argument.</param>
        /// <param name="min">The minimum input value.</param>
        /// <param name="max">The maximum input value.</param>
        /// <returns>
        /// The result of evaluating the smoothstep curve at x.
        /// </returns>
        public static float Smoothstep(this float x, float min, float max)
        {
            return Smoothstep((float)((x - min) / (max - min)));
        }

        /// <summary>
        /// Adjust contrast given an x value, the center point, and the contrast:
        /// 
        /// f(x, g0, alpha) = (x - g0) * alpha + g0
        /// 
        /// f(1, 0.5, 1.01) = (1 - 0.5) * (1.01) + 0.5 = 0.505
        /// f(0, 0.5, 1.01) = (0 - 0.5) * (1.01) + 0.5 = -0.005
        /// g0 = 0.5; alpha = 1.01
        /// f(0) < g0
        /// f(1) > g0
        /// </summary>
        public static float Contrast(this float x, float g0, float alpha)
        {
            x -= g0;
            x *= alpha;
            x += g0;
            return x;
        }

        /// <summary>
        /// Adjust the contrast with a power curve around the center point:
        /// x^(ln(0.5) / ln(g0))
        /// </summary>
        /// <param name="x">Input value that either ranges from [0, g0) or [g0, 1]. g0 defined in this function</param>
        /// <param name="g0">Center point of curve.</param>
        /// <param name="alpha">Contrast adjustment value. (0, 1) = less contrast, 1 = identity, (1, inf) = more contrast</param>
        public static float ContrastPow(this float x, float g0, float alpha)
        {
            // Each side of g0 is scaled to [0, 1], raised to alpha, and scaled back, so 0, g0 and
            // 1 stay fixed; g0 of 0 or 1 divides by zero on one side.
            float xDist = Math.Abs(x - g0);

            if (x < g0)
            {
                return g0 - (g0 * (float)Math.Pow(xDist / g0, alpha));
            }
            else
            {
                return g0 + ((1.0f - g0) * (float)Math.Pow((xDist) / (1.0f - g0), alpha));
            }
        }

        public static float LocalLaplacianRemap(float x, float g0, float sigmaR, float alpha, float beta)
        {
            float xDiff = x - g0;
            float xDist = Math.Abs(xDiff);

            // Within sigmaR of g0 the detail is reshaped by the power alpha; beyond that, the
            // distance past sigmaR is scaled linearly by beta. The two pieces meet at g0 plus or
            // minus sigmaR.
            if (xDist <= sigmaR)
            {
                return g0 + (Math.Sign(xDiff) * sigmaR * (float)Math.Pow(xDist / sigmaR, alpha));
            }
            else
            {
                return g0 + (Math.Sign(xDiff) * (beta * (xDist - sigmaR) + sigmaR));
            }
        }

        public static double Smoothstep(this double x)
        {
            if (x < 0)
            {
                return 0;
            }

            if (x > 1)
            {
                return 1;
            }

            // 3x^2 - 2x^3 has zero slope at 0 and 1, e.g. 0.25 gives 0.15625.
            x = 3 * (x * x) - 2 * (x * x * x);

            return x;
        }

        public static float Smoothstep(this float x)
        {
            if (x < 0)
            {
                return 0;
            }

            if (x > 1)
            {
                return 1;
            }

            x = 3 * (x * x) - 2 * (x * x * x);

            return x;
        }

        #endregion Curve functions

        #region Interpolation functions

        /// <summary>
        /// Returns the fractional part of X.
        /// </summary>
        public static double Frac(double x)
        {
            // Uses Floor, so negative inputs return a positive fraction, e.g. -1.25 gives 0.75.
            return (x - Math.Floor(x));
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight.
        /// Interpolation function assumes that the interpolated values
        /// closely follow a straight line.
        /// </summary>
        /// <param name="S">Weight for linear interpolation.
        /// Ranges from [0..1]</param>
        public static double Lerp(this double x, double y, double s)
        {
            return x + s * (y - x);
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight
        /// with Smin representing the smallest value to change for S.
        /// </summary>
        /// <param name="S">Weight used for Linear interpolation.</param>
        /// <param name="Smin">Minimum value of S required 
        /// for interpolation to take place.</param>
        public static double LerpMin(this double x, double y, double s, double smin)
        {
            // Weight s is rescaled from (smin, 1] to (0, 1]; s above 1 extrapolates past y, and
            // smin of 1 divides by zero.
            return (s > smin) ? x + (y - x) * ((s - smin) / (1 - smin)) : x;
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight.
        /// with Smax representing the largest value to change for S.
        /// </summary>
        /// <param name="S">Weight for Linear interpolation.</param>
        /// <param name="Smax">Maximum value of S required
        /// for interpolation to take place.</param>
        public static double LerpMax(this double x, double y, double s, double smax)
        {
            // A zero or negative smax returns y for every non-negative s.
            return (s < smax) ? x + (y - x) * (s / smax) : y;
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight.
        /// with Smin representing the smallest value to change for S.
        /// with Smax representing the largest value to change for S.
        /// </summary>
        /// <param name="S">Weight for Linear interpolation.</param>
        /// <param name="Smin">Minimum value of S required
        /// for interpolation to take place.</param>
        /// <param name="Smax">Maximum value of S required
        /// for interpolation to take place.</param>
        public static double LerpRange(this double x, double y, double s, double smin, double smax)
        {
            if (s <= smin)
            {
                return x;
            }
            else if (s < smax)
            {
                return x + (y - x) * ((s - smin) / (smax - smin));
            }
            else
            {
                return y;
            }
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight
        /// </summary>
        /// <param name="S">Weight for Linear interpolation</param>
        public static float Lerp(this float x, float y, float s)
        {
            return x + s * (y - x);
        }

        public static float LerpSpecial(this float x, float y0, float y1, float y2, float s, float s0, float s1, float s2, float s3)
        {
            // Piecewise curve: y0 up to s0, a ramp to y1 by s1, flat y1 through s2, a ramp to y2
            // by s3. The breakpoints must satisfy s0 < s1 and s2 < s3. The x parameter is not
            // used.
            if (s <= s0)
            {
                return y0;
            }

            if (s >= s3)
            {
                return y2;
            }

            if (s < s1)
            {
                return (float)(y1 + ((y0 - y1) * ((s - s1) / (s0 - s1))));
            }

            if (s <= s2)
            {
                return y1;
            }

            return (float)(y1 + ((y2 - y1) * ((s - s2) / (s3 - s2))));
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight.
        /// with Smin representing the smallest value to change for S.
        /// </summary>
        /// <param name="S">Weight for Linear interpolation.</param>
        /// <param name="Smin">Minimum value of S required 
        /// for interpolation to take place.</param>
        public static float LerpMin(this float x, float y, float s, float smin)
        {
            return (s > smin) ? x + (float)((y - x) * ((s - smin) / (1d - smin))) : x;
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight.
        /// with Smax representing the largest value to change for S.
        /// </summary>
        /// <param name="S">Weight for Linear interpolation.</param>
        /// <param name="Smax">Maximum value of S required
        /// for interpolation to take place.</param>
        public static float LerpMax(this float x, float y, float s, float smax)
        {
            return (s < smax) ? x + (float)((y - x) * ((double)s / smax)) : y;
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight.
        /// with Smin representing the smallest value to change for S.
        /// with Smax representing the largest value to change for S.
        /// </summary>
        /// <param name="S">Weight for Linear interpolation.</param>
        /// <param name="Smin">Minimum value of S required
        /// for interpolation to take place.</param>
        /// <param name="Smax">Maximum value of S required
        /// for interpolation to take place.</param>
        public static float LerpRange(this float x, float y, float s, float smin, float smax)
        {
            if (s <= smin)
            {
                return x;
            }
            else if (s < smax)
            {
                return x + (float)((y - x) * ((double)(s - smin) / (smax - smin)));
            }
            else
            {
                return y;
            }
        }

        /// <summary>
        /// Linearly Interpolates between X and Y using S as a weight
        /// </summary>
        /// <param name="S">Weight for Linear interpolation</param>
        public static ushort Lerp(this ushort x, ushort y, float s)
        {
            // The +0.5 rounds to nearest for results that are not negative; results outside the
            // ushort range wrap.
            return (ushort)(x + (double)s * (y - x) + 0.5);
        }

        // Binary search to work out what time (0.0->1.0) has created the x value from a 0 .. x .. 1 control points
        public static double Bezier2Time(
            double x0,
            double x1,
            double x2,
            double x3,
            double time,
            ref double t0,
            ref double t1)
        {
            // Halves the bracket [t0, t1] each step; the caller's t0 and t1 are changed by ref.
            // This only converges if x grows steadily with t across the bracket, and each step is
            // a recursive call.
            double tMid = t0 + ((t1 - t0) / 2);
            double xOut = Bezier(x0, x1, x2, x3, tMid);

            // Tolerance on x, not on t.
            if (Math.Abs(time - xOut) <= 0.0001)
            {
                return tMid;
            }
            else
            {
                if (xOut > time)
                {
                    t1 = tMid;
                }
                else
                {
                    t0 = tMid;
                }

                return Bezier2Time(x0, x1, x2, x3, time, ref t0, ref t1);
            }
        }

        #endregion Interpolation functions

        #region Clamping and Wrapping

        public static double Clamp(double x, double min, double max)
        {
            // If min is greater than max, values below min return min and every other value
            // returns max.
            return (x < min) ? min : (x <= max) ? x : max;
        }

        public static int Clamp(int x, int min, int max)
        {
            return (x < min) ? min : (x > max) ? max : x;
        }

        public static double Saturate(double x)
        {
            return (x < 0.0) ? 0.0 : (x <= 1.0) ? x : 1.0;
        }

        public static double Remap(this double x, double min, double max)
        {
            return (x - min) / (max - min);
        }

        public static float Remap(this float x, float min, float max)
        {
            return (float)((x - min) / (max - min));
        }

        public static double Remap(this double value, double minIn, double maxIn, double minOut, double maxOut)
        {
            var t = (value - minIn) / (maxIn - minIn);

            return minOut + t * (maxOut - minOut);
        }

        public static float Remap(this float value, float minIn, float maxIn, float minOut, float maxOut)
        {
            var t = (value - minIn) / (maxIn - minIn);

            return minOut + t * (maxOut - minOut);
        }

        /// <summary>
        /// Returns the result of x wrapped between min and max, using
        /// Modulo arithmetic.
        /// </summary>
        public static double Range(double x, double min, double max)
        {
            double offset = max - min;

            if (offset <= 0)
                throw new ArgumentException(bb.mr(1699754084));

            // Result lies in [min, max), e.g. x = 370, min = 0, max = 360 gives 10; max is mapped
            // to min.
            return x - offset * Math.Floor((x - min) / offset);
        }

        /// <summary>
        /// Returns the result of x wrapped between min and max, using
        /// Modulo arithmetic, and returns i representing how many times it
        /// looped around the range.
        /// </summary>
        public static double Range(double x, double min, double max, out int i)
        {
            double offset = max - min;

            if (offset <= 0)
                throw new ArgumentException(bb.mr(1699754084));

            double output = x - offset * Math.Floor((x - min) / offset);
            // Counts whole wraps; e.g. x = -10 with a range of 0 to 360 gives 350 and i = -1.
            i = Round((x - output) / offset);
            return output;
        }

        #endregion Clamping and Wrapping

        #region Generating interpolation weights

        public static void Hermite(double t, out double h1, out double h2, out double h3, out double h4)
        {
            double t2 = t * t;
            double t3 = t * t2;
            // Cubic Hermite basis: h1 and h2 weight the end points, h3 and h4 the tangents; h1 +
            // h2 = 1.
            h2 = 3 * t2 - t3 - t3;
            h1 = 1 - h2;
            h4 = t3 - t2;
            h3 = h4 - t2 + t;
        }

        public static double Bezier(double x0, double x1, double x2, double x3, double t)
        {
            double t2 = t * t;
            double t3 = t * t2;

            // Power-basis form of the cubic Bezier; at t = 0 it gives x0 and at t = 1 it gives x3.
            double _x1 = 3 * (x1 - x0);
            double _x2 = 3 * (x2 - x1) - _x1;

            return (x3 - x0 - _x1 - _x2) * t3 + (_x2) * t2 + (_x1) * t + x0;
        }

        #endregion Generating interpolation weights

        public static double NearestMultiple(double x, double divisor)
        {
            double roundAmt = ((x < 0) ? -divisor : divisor) * 0.5;
            // Rounds halves away from zero through an int cast, so quotients beyond the int range
            // overflow.
            return (int)((x + roundAmt) / divisor) * divisor;
        }

        public static byte FloatToByte(float f)
        {
            if (f < 0)
            {
                return 0;
            }
            else if (f > 1)
            {
                return 255;
            }
            else
            {
                // Truncates rather than rounds, so only exactly 1 maps to 255, e.g. 0.999 gives
                // 254.
                return (byte)(f * 255.0);
            }
        }

        /// <summary>
        /// A and B are the end points and D and E the control points; the order of the parameters
        /// differs from the curve order A, D, E, B.
        /// </summary>
        public static void Bezier(double fractionLength, double Ax, double Ay, double Bx, double By, double Dx, double Dy, double Ex, double Ey, out double Cx, out double Cy)
        {
            double t1 = 1 - fractionLength;
            double t12 = t1 * t1;
            double t13 = t12 * t1;
            Cx = (Ax * t13) + (Dx * 3 * fractionLength * t12) + (Ex * 3 * Math.Pow(fractionLength, 2) * t1) + (Bx * Math.Pow(fractionLength, 3));
            Cy = (Ay * t13) + (Dy * 3 * fractionLength * t12) + (Ey * 3 * Math.Pow(fractionLength, 2) * t1) + (By * Math.Pow(fractionLength, 3));
        }

        public static void BezierQuadratic(double fractionLength, double Ax, double Ay, double Bx, double By, double Dx, double Dy, out double Cx, out double Cy)
        {
            double t1 = 1 - fractionLength;
            double t12 = t1 * t1;

            Cx = t12 * Ax + 2 * fractionLength * t1 * Dx + Math.Pow(fractionLength, 2) * Bx;
            Cy = t12 * Ay + 2 * fractionLength * t1 * Dy + Math.Pow(fractionLength, 2) * By;
        }

        public static void BezierGetLeftPart(double pos, double Ax, double Ay, double Bx, double By, double Dx, double Dy, double Ex, double Ey, out double Xx, out double Xy, out double Rx, out double Ry, out double Cx, out double Cy)
        {
            // De Casteljau at pos: X and R are the new handles of the left half, and C is the
            // point on the curve where the two halves join.
            double t = 1 - pos;
            // Gets X coordinate between first and third handles
            Xx = Ax * t + Dx * pos;
            Xy = Ay * t + Dy * pos;

            double Zx = Dx * t + Ex * pos;
            double Zy = Dy * t + Ey * pos;

            Rx = Xx * t + Zx * pos;
            Ry = Xy * t + Zy * pos;

            double t1 = 1 - pos;
            double t12 = t1 * t1;
            double t13 = t12 * t1;
            Cx = (Ax * t13) + (Dx * 3 * pos * t12) + (Ex * 3 * Math.Pow(pos, 2) * t1) + (Bx * Math.Pow(pos, 3));
            Cy = (Ay * t13) + (Dy * 3 * pos * t12) + (Ey * 3 * Math.Pow(pos, 2) * t1) + (By * Math.Pow(pos, 3));
        }

        public static void BezierGetRightPart(double pos, double Ax, double Ay, double Bx, double By, double Dx, double Dy, double Ex, double Ey, out double Yx, out double Yy, out double Sx, out double Sy, out double Cx, out double Cy)
        {
            // Mirror of BezierGetLeftPart: S and Y are the handles of the right half, and C is the
            // shared point on the curve.
            double t = 1 - pos;
            Yx = Ex * t + Bx * pos;
            Yy = Ey * t + By * pos;

            double Zx = Dx * t + Ex * pos;
            double Zy = Dy * t + Ey * pos;

            Sx = Zx * t + Yx * pos;
            Sy = Zy * t + Yy * pos;

            Cx = (Ax * Math.Pow(t, 3)) + (Dx * 3 * pos * Math.Pow(t, 2)) + (Ex * 3 * Math.Pow(pos, 2) * t) + (Bx * Math.Pow(pos, 3));
            Cy = (Ay * Math.Pow(t, 3)) + (Dy * 3 * pos * Math.Pow(t, 2)) + (Ey * 3 * Math.Pow(pos, 2) * t) + (By * Math.Pow(pos, 3));
        }

        public static void BezierQuadraticToCubic(double P0x, double P0y, double ctrlX, double ctrlY, double lastPtX, double lastPtY, out double P1x, out double P1y, out double P2x, out double P2y, out double P3x, out double P3y)
        {
            // Exact conversion: each cubic handle lies two thirds of the way from an end point
            // toward the quadratic control point.
            double twoThirds = 2.0 / 3.0;
            double oneThird = 1.0 / 3.0;
            P3x = lastPtX;
            P3y = lastPtY;
            P1x = P0x + twoThirds * (ctrlX - P0x);
            P1y = P0y + twoThirds * (ctrlY - P0y);
            P2x = ctrlX + oneThird * (P3x - ctrlX);
            P2y = ctrlY + oneThird * (P3y - ctrlY);
        }

        public static Size Constrain(this Rational Aspect, Size size)
        {
            // The ratio is folded to be at least 1, so the longer output side follows the
            // orientation of size, not the orientation of the ratio.
            double da = Aspect.ToDouble();

            if (da < 1.0)
            {
                da = 1.0 / da;
            }

            if (size.Width >= size.Height)
            {
                // Largest size with that ratio that fits inside; the longer side lies along the
                // width, e.g. an aspect of 3/2 in 300x300 gives 300x200.
                double w = Math.Min(size.Width / da, size.Height);

                return new Size(w * da, w);
            }
            else
            {
                double h = Math.Min(size.Width, size.Height / da);

                return new Size(h, h * da);
            }
        }

        /// <summary>
        /// Like Constrain but takes the maximum, so the result covers the whole of size instead of
        /// fitting inside it.
        /// </summary>
        public static Size ConstrainUniformToFill(this Rational Aspect, Size size)
        {
            double da = Aspect.ToDouble();

            if (da < 1.0)
            {
                da = 1.0 / da;
            }

            if (size.Width >= size.Height)
            {
                double w = Math.Max(size.Width / da, size.Height);

                return new Size(w * da, w);
            }
            else
            {
                double h = Math.Max(size.Width, size.Height / da);

                return new Size(h, h * da);
            }
        }

        public static Frustum GetCropFrustum(int pixelWidth, int pixelHeight, double angle)
        {
            var imageFrustum = new Frustum(new Rect(0, 0, pixelWidth, pixelHeight));
            var imageTx = Matrix.Identity;
            // Rotates about the image centre; the angle is in degrees, as Matrix.RotateAt takes.
            imageTx.RotateAt(angle, pixelWidth * 0.5, pixelHeight * 0.5);
            imageFrustum.Transform(imageTx);

            return imageFrustum;
        }

        /// <summary>
        /// Returns the size of the image clipping region that both fits inside the given image,
        /// supports rotation, and has the given aspect ratio.
        /// </summary>
        public static Size GetMaxCropSize(double angle, int pixelWidth, int pixelHeight, Rational aspect)
        {
            var coords = GetCropCoordinates(angle, pixelWidth, pixelHeight, aspect);
            return coords.Size;
        }

        /// <summary>
        /// Returns a rectangle that represents the image clipping region that both fits inside the
        /// given image, supports rotation, and has the given aspect ratio.
        ///
        /// The rectangle is guaranteed to be a rectangle with no skewing. Its origin may be negative.
        /// </summary>
        public static Rect GetCropCoordinates(double angle, int pixelWidth, int pixelHeight, Rational aspect)
        {
            // Starts from the largest rectangle with the aspect ratio, centred in the unrotated
            // image; with no rotation this is the answer.
            var innerSize = Constrain(aspect, new Size(pixelWidth, pixelHeight));
            var imageRect = new Rect(0, 0, pixelWidth, pixelHeight);
            var innerRect = new Rect((pixelWidth - innerSize.Width) * 0.5, (pixelHeight - innerSize.Height) * 0.5, innerSize.Width, innerSize.Height);

            if (angle == 0)
            {
                return innerRect;
            }

            var matrix = new RotateTransform(angle, pixelWidth * 0.5, pixelHeight * 0.5);
            var outerRect = matrix.TransformBounds(imageRect);
            // Rectangle with the aspect ratio that covers the rotated image's bounding box,
            // centred on the same point; its diagonal is used below.
            var outerSize = ConstrainUniformToFill(aspect, outerRect.Size);
            outerRect = new Rect(outerRect.Center().X - outerSize.Width * 0.5, outerRect.Center().Y - outerSize.Height * 0.5, outerSize.Width, outerSize.Height);
            Segment line1;
            Segment line2;
            Segment line3;

            // Which diagonal of the outer rectangle, and which edges of the rotated inner
            // rectangle, to cross depends on whether the image is wide or tall and on the
            // direction of the angle.
            if (pixelWidth > pixelHeight)
            {
                if (angle > 0)
                {
                    line1 = new Segment(outerRect.TopRight, outerRect.BottomLeft);
                    line2 = new Segment(matrix.Transform(innerRect.TopLeft), matrix.Transform(innerRect.TopRight));
                    line3 = new Segment(matrix.Transform(innerRect.BottomLeft), matrix.Transform(innerRect.BottomRight));
                }
                else
                {
                    line1 = new Segment(outerRect.TopLeft, outerRect.BottomRight);
                    line2 = new Segment(matrix.Transform(innerRect.TopLeft), matrix.Transform(innerRect.TopRight));
                    line3 = new Segment(matrix.Transform(innerRect.BottomLeft), matrix.Transform(innerRect.BottomRight));
                }
            }
            else
            {
                if (angle > 0)
                {
                    line1 = new Segment(outerRect.TopLeft, outerRect.BottomRight);
                    line2 = new Segment(matrix.Transform(innerRect.TopLeft), matrix.Transform(innerRect.BottomLeft));
                    line3 = new Segment(matrix.Transform(innerRect.TopRight), matrix.Transform(innerRect.BottomRight));
                }
                else
                {
                    line1 = new Segment(outerRect.TopRight, outerRect.BottomLeft);
                    line2 = new Segment(matrix.Transform(innerRect.TopLeft), matrix.Transform(innerRect.BottomLeft));
                    line3 = new Segment(matrix.Transform(innerRect.TopRight), matrix.Transform(innerRect.BottomRight));
                }
            }

            // The two crossing points are taken as opposite corners of the crop, so the result
            // stays axis-aligned and centred on the image.
            var pIntersection1 = line1.IntersectWithSegment(line2);
            var pIntersection2 = line1.IntersectWithSegment(line3);

            if (pIntersection1 != null && pIntersection2 != null)
            {
                return new Rect(pIntersection1.GetValueOrDefault(), pIntersection2.GetValueOrDefault());
            }
            else
            {
                // If either crossing is missing, the result falls back to the unrotated inner
                // rectangle.
                return innerRect;
            }
        }
    }
}
