namespace Calretec.Imaging.ContentAware.Optimizer;

/// <summary>
/// A position in the nearest-neighbour field: the source patch a target patch points to.
/// </summary>
internal struct FieldPoint
{
	public int X;
	public int Y;

	public FieldPoint(int x, int y)
	{
		X = x;
		Y = y;
	}
}
