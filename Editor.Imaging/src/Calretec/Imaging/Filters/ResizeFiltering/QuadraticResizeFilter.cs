/*
 * Piecewise quadratic kernel whose support stays at 1.5 whatever Radius is; Radius only shapes the
 * curve, giving 0.5(Radius + 1) at x = 0 while both pieces meet at 0.5 when x = 0.5 and reach 0 at
 * 1.5.
 */
namespace Calretec.Imaging.Filters.ResizeFiltering;

public sealed class QuadraticResizeFilter : ResizeFilterBase
{
	private float radius;

	public QuadraticResizeFilter(float radiusProperty)
	{
		radius = radiusProperty;
	}

	public override double GetValue(double x)
	{
		if (x < 0.0)
		{
			x = 0.0 - x;
		}
		if (x >= 1.5)
		{
			return 0.0;
		}
		double xSquared = x * x;
		if (x > 0.5)
		{
			return Radius * xSquared + (-2.0 * Radius - 0.5) * x + 0.75 * (Radius + 1.0);
		}
		return -2.0 * Radius * xSquared + 0.5 * (Radius + 1.0);
	}

	public override double DefaultRadius => 1.5;

	public double Radius
	{
		get
		{
			return radius;
		}
		set
		{
			radius = (float)value;
		}
	}
}
