/*
 * Sharpen returns the input itself when radius is 0; otherwise it builds a new bitmap whose border
 * rows and columns are copied unchanged and whose interior rows 1 to Height − 2 are computed in
 * parallel by SharpenRow from the shared SharpenState.
 */
using System.Threading.Tasks;

using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.Filters.ResizeFiltering;

public partial class Sharper
{
	public Sharper()
	{
	}

	public static BitmapData Sharpen(BitmapData bitmapData, float radius)
	{
		SharpenState state = new SharpenState();
		state.Radius = radius;
		state.Source = bitmapData;
		if (radius == 0.0)
		{
			return bitmapData;
		}
		state.Pixels = bitmapData.Pixels;
		state.Result = new Float3[state.Pixels.Length];
		state.Width = bitmapData.Width;
		// Start of the bottom row; a 4×3 image gives 8.
		int lastRowStart = (bitmapData.Height - 1) * state.Width;
		for (int i = 0; i < bitmapData.Width; i++)
		{
			state.Result[i] = state.Pixels[i];
			state.Result[lastRowStart + i] = state.Pixels[lastRowStart + i];
		}
		for (int j = 0; j < bitmapData.Height; j++)
		{
			state.Result[j * state.Width] = state.Pixels[j * state.Width];
			state.Result[j * state.Width + bitmapData.Width - 1] = state.Pixels[j * state.Width + bitmapData.Width - 1];
		}
		Parallel.For(1, bitmapData.Height - 1, state.SharpenRow);
		return new BitmapData(state.Result, bitmapData.Width, bitmapData.Height);
	}

	private sealed partial class SharpenState
	{
		public Float3[] Pixels;

		public int Width;

		public float Radius;

		public Float3[] Result;

		public BitmapData Source;
	}
}
