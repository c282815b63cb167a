namespace System.Windows.Media;

public static partial class TransformExtensions
{
    /// <summary>
    /// The axis-aligned bounds of the rectangle after the matrix is applied.
    /// </summary>
    public static Rect Transform(this Matrix matrix, Rect rect) => Rect.Transform(rect, matrix);
}
