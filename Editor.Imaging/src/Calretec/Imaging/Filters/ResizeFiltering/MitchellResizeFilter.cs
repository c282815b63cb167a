/*
 * Mitchell–Netravali piecewise cubic with parameters B and C, both stored as float; the two pieces
 * cover |x| < 1 and 1 ≤ |x| < 2, and the kernel is zero from 2 on, matching DefaultRadius.
 */
namespace Calretec.Imaging.Filters.ResizeFiltering;

public sealed class MitchellResizeFilter : ResizeFilterBase
{
	private float b;
	private float c;

	public MitchellResizeFilter(float bProperty, float cProperty)
	{
		b = bProperty;
		c = cProperty;
	}

	public override double GetValue(double x)
	{
		// Squaring before the sign flip gives the same value because x² ignores sign.
		double xSquared = x * x;
		if (x < 0.0)
		{
			x = 0.0 - x;
		}
		if (x < 1.0)
		{
			// At x = 0 this is (6 − 2B)/6, so B = C = 1/3 gives 8/9.
			return ((12.0 - 9.0 * B - 6.0 * C) * x * xSquared + (12.0 * B - 18.0 + 6.0 * C) * xSquared + (6.0 - 2.0 * B)) / 6.0;
		}
		if (x < 2.0)
		{
			return ((0.0 - B - 6.0 * C) * x * xSquared + (6.0 * B + 30.0 * C) * xSquared + (-12.0 * B - 48.0 * C) * x + (8.0 * B + 24.0 * C)) / 6.0;
		}
		return 0.0;
	}

	public double B
	{
		get
		{
			return b;
		}
		set
		{
			b = (float)value;
		}
	}

	public double C
	{
		get
		{
			return c;
		}
		set
		{
			c = (float)value;
		}
	}

	public override double DefaultRadius => 2.0;
}
