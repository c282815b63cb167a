using Calretec.Engine.Models;

namespace Calretec.Engine.Tools
{
    /// <summary>
    /// Snap lines are either horizontal or vertical.
    /// </summary>
    public enum SnapLineOrientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Each value names an edge or centre, read per orientation (left or top, right or bottom).
    /// </summary>
    public enum SnapLineLocation
    {
        LeftOrTop,
        CenterOrMiddle,
        RightOrBottom
    }
}
