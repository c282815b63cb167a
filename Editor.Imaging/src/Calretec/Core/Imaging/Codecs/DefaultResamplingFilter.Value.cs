namespace Calretec.Core.Imaging.Codecs;

internal sealed partial class DefaultResamplingFilter
{
	/// <summary>
	/// Bicubic kernel (a = -0.5), zero beyond the filter radius of 2.
	/// </summary>
	protected override double GetValue(double x)
	{
		const double a = -0.5;
		x = Math.Abs(x);
		if (x < 1.0)
			return ((a + 2.0) * x - (a + 3.0)) * x * x + 1.0;
		if (x < filterRadius)
			return ((a * x - 5.0 * a) * x + 8.0 * a) * x - 4.0 * a;
		return 0.0;
	}
}
