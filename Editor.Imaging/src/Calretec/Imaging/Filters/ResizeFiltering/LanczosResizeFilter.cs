/*
 * Lanczos kernel sinc(x)·sinc(x/Radius) for |x| < Radius and zero beyond; Radius, stored as float,
 * also serves as DefaultRadius, so it sets the resampling support.
 */
namespace Calretec.Imaging.Filters.ResizeFiltering;

public sealed class LanczosResizeFilter : ResizeFilterBase
{
	private float radius;

	public LanczosResizeFilter(float radiusProperty)
	{
		radius = radiusProperty;
	}

	public override double GetValue(double x)
	{
		if (x < 0.0)
		{
			x = 0.0 - x;
		}
		if (x >= Radius)
		{
			return 0.0;
		}
		return Clean(Sinc(x) * Sinc(x / Radius));
	}

	public override double DefaultRadius => Radius;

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
