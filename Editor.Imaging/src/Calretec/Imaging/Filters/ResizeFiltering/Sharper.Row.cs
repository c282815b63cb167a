using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.Filters.ResizeFiltering;

public partial class Sharper
{
	private sealed partial class SharpenState
	{
		/// <summary>
		/// Sharpens the inner pixels of row y with a Laplacian of strength Radius: each pixel moves
		/// away from the mean of its four neighbours.
		/// </summary>
		public void SharpenRow(int y)
		{
			int row = y * Width;
			for (int x = 1; x < Width - 1; x++)
			{
				int i = row + x;
				Float3 centre = Pixels[i];
				Float3 neighbours = Pixels[i - 1] + Pixels[i + 1] + Pixels[i - Width] + Pixels[i + Width];
				Result[i] = centre + (centre * 4f - neighbours) * Radius;
			}
		}
	}
}
