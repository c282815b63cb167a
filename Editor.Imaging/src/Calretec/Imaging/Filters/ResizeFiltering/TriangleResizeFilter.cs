/*
 * Tent kernel 1 − |x| with support 1; x = 0.25 gives weight 0.75.
 */
namespace Calretec.Imaging.Filters.ResizeFiltering;

public sealed class TriangleResizeFilter : ResizeFilterBase
{
	public override double GetValue(double x)
	{
		if (x < 0.0)
		{
			x = 0.0 - x;
		}
		if (x >= 1.0)
		{
			return 0.0;
		}
		return 1.0 - x;
	}

	public override double DefaultRadius => 1.0;
}
