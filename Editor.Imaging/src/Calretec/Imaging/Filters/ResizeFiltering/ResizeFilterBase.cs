/*
 * Resamples a bitmap in two separable passes with the kernel a subclass supplies through GetValue
 * and DefaultRadius. Resize converts the source to byte pixels, builds contributor lists per
 * target column, filters every source row into an intermediate buffer TargetWidth wide and
 * SourceHeight tall, then rebuilds the lists per target row, filters each column into the result
 * and converts back to Float3. One ResizeState is shared by all four Parallel.For passes; its
 * Contributors, FilterScale, FilterWidth and Density describe whichever axis is current.
 */
using System;
using System.Threading.Tasks;

using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.Filters.ResizeFiltering;

public abstract partial class ResizeFilterBase
{
	protected ResizeFilterBase()
	{
	}

	public abstract double GetValue(double x);

	/// <summary>
	/// For example, DefaultRadius 1.5 gives 3 and 2 gives 4.
	/// </summary>
	public int KernelRadius => (int)Math.Ceiling(DefaultRadius * 2.0);

	public BitmapData Resize(BitmapData source, double scaleFactor)
	{
		ResizeState state = new ResizeState();
		state.Filter = this;
		state.SourceWidth = source.Width;
		state.SourceHeight = source.Height;
		// Sizes round up, so 100 pixels at scale 0.333 give ceil(33.3) = 34.
		state.TargetWidth = (int)Math.Ceiling(state.SourceWidth * scaleFactor);
		state.TargetHeight = (int)Math.Ceiling(state.SourceHeight * scaleFactor);
		// A zero or negative scale, or a source with no width or height, ends here with an empty
		// bitmap.
		if (state.TargetWidth < 1 || state.TargetHeight < 1)
		{
			return new BitmapData(null, 0, 0);
		}
		state.SourcePixels = new Pixel[source.Pixels.Length];
		for (int i = source.Pixels.Length - 1; i > -1; i--)
		{
			state.SourcePixels[i] = new Pixel(source.Pixels[i]);
		}
		state.IntermediatePixels = new Pixel[state.SourceHeight * state.TargetWidth];
		state.ResultPixels = new Pixel[state.TargetHeight * state.TargetWidth];
		// Scales come from the rounded sizes, so 34/100 gives 0.34 rather than 0.333.
		state.HorizontalScale = state.TargetWidth / (double)state.SourceWidth;
		state.VerticalScale = state.TargetHeight / (double)state.SourceHeight;
		state.Contributors = new ContributorList[state.TargetWidth];
		// When shrinking, the kernel is stretched: radius 2 at scale 0.5 gives FilterScale 4,
		// FilterWidth floor(9) = 9 and Density 0.5; when enlarging it keeps its radius and Density
		// 1.
		state.FilterScale = (state.HorizontalScale < 1.0) ? (DefaultRadius / state.HorizontalScale) : DefaultRadius;
		state.FilterWidth = (int)Math.Floor(2.0 * state.FilterScale + 1.0);
		state.Density = (state.HorizontalScale < 1.0) ? state.HorizontalScale : 1.0;
		Parallel.For(0, state.TargetWidth, state.ComputeHorizontalContributors);
		Parallel.For(0, state.SourceHeight, state.ResampleRow);
		// Replaced only after Parallel.For has returned, so the row pass has finished with the
		// horizontal lists.
		state.Contributors = new ContributorList[state.TargetHeight];
		state.FilterScale = (state.VerticalScale < 1.0) ? (DefaultRadius / state.VerticalScale) : DefaultRadius;
		state.FilterWidth = (int)Math.Floor(2.0 * state.FilterScale + 1.0);
		state.Density = (state.VerticalScale < 1.0) ? state.VerticalScale : 1.0;
		Parallel.For(0, state.TargetHeight, state.ComputeVerticalContributors);
		Parallel.For(0, state.TargetWidth, state.ResampleColumn);
		Float3[] pixels = new Float3[state.ResultPixels.Length];
		for (int j = state.ResultPixels.Length - 1; j > -1; j--)
		{
			pixels[j] = state.ResultPixels[j].ToFloat3();
		}
		return new BitmapData(pixels, state.TargetWidth, state.TargetHeight);
	}

	protected static double BlackmanExactWindow(double x)
	{
		return 0.42659071 + 0.49656062 * Math.Cos(Math.PI * x) + 0.07684867 * Math.Cos(Math.PI * 2.0 * x);
	}

	public abstract double DefaultRadius { get; }

	/// <summary>
	/// Zeroes values whose magnitude is below 1.25e-5 and keeps larger ones with their sign.
	/// </summary>
	protected static double Clean(double x)
	{
		double magnitude = x;
		if (magnitude < 0.0)
		{
			magnitude = 0.0 - magnitude;
		}
		if (magnitude >= 1.25E-05)
		{
			return x;
		}
		return 0.0;
	}

	/// <summary>
	/// Normalized sinc sin(πx)/(πx); when |πx| &lt; 0.01 a Taylor polynomial replaces the division,
	/// which avoids 0/0 at x = 0 and gives 1 there.
	/// </summary>
	protected static double Sinc(double x)
	{
		x *= Math.PI;
		if (x >= 0.01 || x <= -0.01)
		{
			return Math.Sin(x) / x;
		}
		double xSquared = x * x;
		return 1.0 + xSquared * (xSquared / 120.0 - 1.0 / 6.0);
	}

	private partial struct Pixel
	{
		public byte B;

		public byte G;

		public byte R;

		/// <summary>
		/// Scales 0..1 channels to bytes by truncation, so 0.999 becomes 254.
		/// </summary>
		public Pixel(Float3 color)
		{
			B = (byte)(color.B * 255.0);
			G = (byte)(color.G * 255.0);
			R = (byte)(color.R * 255.0);
		}
	}

	private sealed partial class ResizeState
	{
		public ContributorList[] Contributors;

		public int FilterWidth;

		public double HorizontalScale;

		public double FilterScale;

		public int SourceWidth;

		public ResizeFilterBase Filter;

		public double Density;

		public int TargetWidth;

		public Pixel[] SourcePixels;

		public Pixel[] IntermediatePixels;

		public double VerticalScale;

		public int SourceHeight;

		public int TargetHeight;

		public Pixel[] ResultPixels;
	}

	private struct Contribution
	{
		public int PixelIndex;

		public double Weight;
	}

	private struct ContributorList
	{
		public int Count;

		public Contribution[] Items;

		public double WeightSum;
	}
}
