/*
 * Abstract base for resampling kernels: each subclass sets filterRadius and implements GetValue.
 * Default holds one shared DefaultResamplingFilter, and WeightList and Weight group per-pixel
 * weights with their sum.
 */
namespace Calretec.Core.Imaging.Codecs;

internal abstract class ResamplingFilter
{
	protected double filterRadius;

	protected abstract double GetValue(double x);

	protected ResamplingFilter()
	{
	}

	public static readonly ResamplingFilter Default = new DefaultResamplingFilter();

	private struct WeightList
	{
		public int Count;

		public Weight[] Weights;

		public double WeightSum;
	}

	private struct Weight
	{
		public int Pixel;

		public double Value;
	}
}
