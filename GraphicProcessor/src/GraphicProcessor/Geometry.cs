using System.Drawing;

namespace GraphicProcessor;

/// <summary>
/// Plane geometry of picture regions.
/// </summary>
public static class Geometry
{
	/// <summary>
	/// The rectangle after turning the area bounds (with the rectangle in it) counter-clockwise by
	/// the rotation, in the turned area's coordinates (y down). Example: in the unit square,
	/// (0, 0, 0.2, 0.1) turned by Rotate270 (a quarter turn clockwise) is (0.9, 0, 0.1, 0.2).
	/// </summary>
	public static RectangleF RotateRectangle(RectangleF rectangle, RectangleF bounds, Rotation rotation)
	{
		float left = rectangle.X - bounds.X, top = rectangle.Y - bounds.Y;
		switch (rotation)
		{
			case Rotation.Rotate90:
				return new RectangleF(bounds.X + top, bounds.Y + bounds.Width - left - rectangle.Width, rectangle.Height, rectangle.Width);
			case Rotation.Rotate180:
				return new RectangleF(bounds.X + bounds.Width - left - rectangle.Width, bounds.Y + bounds.Height - top - rectangle.Height, rectangle.Width, rectangle.Height);
			case Rotation.Rotate270:
				return new RectangleF(bounds.X + bounds.Height - top - rectangle.Height, bounds.Y + left, rectangle.Height, rectangle.Width);
			default:
				return rectangle;
		}
	}
}
