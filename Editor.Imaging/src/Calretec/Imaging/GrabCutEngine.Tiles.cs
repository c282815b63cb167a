namespace Calretec.Imaging
{
	public partial class GrabCutEngine
	{
		/// <summary>
		/// Margin by which tiles of the given size are grown so neighbouring tiles overlap: an
		/// eighth of the tile, at least 8 pixels.
		/// </summary>
		internal static int EdgeInflation(int tileSize) => Math.Max(8, tileSize / 8);

		/// <summary>
		/// Gap in pixels between a tile and the mask rectangle along both axes (0 when they touch
		/// or overlap), used to order tiles nearest first.
		/// </summary>
		private static int ReductionTargetDistanceFromMask(Int32Rect rect, Int32Rect mask)
		{
			int dx = Math.Max(0, Math.Max(mask.X - (rect.X + rect.Width), rect.X - (mask.X + mask.Width)));
			int dy = Math.Max(0, Math.Max(mask.Y - (rect.Y + rect.Height), rect.Y - (mask.Y + mask.Height)));
			return dx + dy;
		}
	}
}
