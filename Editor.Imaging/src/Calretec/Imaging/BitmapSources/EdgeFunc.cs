/*
 * Tone curve that stretches contrast around 0.5, clamps to [0,1], raises the value to the power
 * 10^-edgeShift, and, when overlayOpacity is below 1, fades the value toward 1. Example:
 * edgeContrast 1 gives a factor of 2, so x 0.6 becomes 0.7; edgeShift 0 gives exponent 1. With
 * overlayOpacity 0.5 the fade weight is (1 - 0.7) * 0.5 = 0.15.
 */
namespace Calretec.Imaging.BitmapSources;

public class EdgeFunc : dng_1d_function
{
    public double _edgeContrast;
    public double _edgeShift;
    public double _overlayOpacity;

    public EdgeFunc(double edgeContrast, double edgeShift, double overlayOpacity)
    {
        _edgeContrast = 1 + edgeContrast;
        _edgeShift = Math.Pow(10, -edgeShift);
        _overlayOpacity = overlayOpacity;
    }

    public override double Evaluate(double x)
    {
        x -= 0.5;

        x *= _edgeContrast;

        x += 0.5;

        x = x.Clamp(0, 1);

        x = Math.Pow(x, _edgeShift);

        if (_overlayOpacity < 1.0)
        {
            var alpha = (1 - x) * _overlayOpacity;
            x = MathHelper.Lerp(1, x, alpha);
        }

        return x;
    }
}
