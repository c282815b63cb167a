/*
 * Maps x onto a ramp: 0 at or below a, 1 at or above b, and linear in between.
 */
namespace Calretec.Imaging
{
    public partial class dng_linear_curve : dng_1d_function
    {
        public double fA;
        public double fB;
        /// <summary>
        /// Reciprocal of the span, so Evaluate multiplies instead of dividing.
        /// </summary>
        public double fSlopeAB;

        public dng_linear_curve(double a, double b)
        {
            fA = a;
            fB = b;
            fSlopeAB = 1.0 / (b - a);
        }

        public override double Evaluate(double x)
        {
            if (x <= fA)
                return 0.0;
            else if (x < fB)
                return (x - fA) * fSlopeAB;
            return 1.0;
        }
    }
}
