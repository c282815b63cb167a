/*
 * Trapezoid-shaped weight: 0 below a, rising linearly to 1 at b, staying at 1 until c, then
 * falling linearly to 0 at d. An optional flip returns 1 minus that weight.
 */
namespace Calretec.Imaging;

public class dng_trapezoidal_curve : dng_1d_function
{
    public double fA;
    public double fB;
    public double fC;
    public double fD;
    public double fSlopeAB;
    public double fSlopeCD;
    public bool _invert;
    
    public dng_trapezoidal_curve(double a, double b, double c, double d, bool invert = false)
    {
        _invert = invert;
        fA = a;
        fB = b;
        fC = c;
        fD = d;
        fSlopeAB = 1d / (b - a);
        fSlopeCD = 1d / (d - c);
    }

    public override double Evaluate(double x)
    {
        // Example: a=0, b=1, c=2, d=4 and x=3 give (4−3) × 0.5 = 0.5.
        double val = ((x < fA) ? 0d : ((x < fB) ? ((x - fA) * fSlopeAB) : ((x < fC) ? 1d : ((!(x < fD)) ? 0d : ((fD - x) * fSlopeCD)))));
        double result = ((val < 0) ? 0.0 : ((val > 1) ? 1.0 : val));
        if (!_invert)
        {
            return result;
        }
        return 1d - result;
    }
}
