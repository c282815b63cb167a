/*
 * Quadratic B-spline kernel: 0.75 − x² for |x| ≤ 0.5, then 0.5(|x| − 1.5)², reaching zero at 1.5.
 */
namespace Calretec.Imaging.Filters.ResizeFiltering;

public sealed class QuadraticBSplineResizeFilter : ResizeFilterBase
{
	public override double GetValue(double x)
	{
		if (x < 0.0)
		{
			x = 0.0 - x;
		}
		if (x <= 0.5)
		{
			return (0.0 - x) * x + 0.75;
		}
		if (x <= 1.5)
		{
			return 0.5 * x * x - 1.5 * x + 1.125;
		}
		return 0.0;
	}

	public override double DefaultRadius => 1.5;
}
