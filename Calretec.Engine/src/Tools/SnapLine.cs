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
    /// <summary>
    /// A horizontal or vertical guide line that a dragged element can snap to.
    /// </summary>
    public class SnapLine
    {
        public SnapLine(Point start, Point end, SnapLineOrientation orientation, SnapLineLocation location, bool isContainer)
        {
            LineStart = start;
            LineEnd = end;
            Orientation = orientation;
            Location = location;
            IsContainerLine = isContainer;
        }

        public Point LineStart { get; }

        public Point LineEnd { get; }

        public SnapLineOrientation Orientation { get; }

        public SnapLineLocation Location { get; }

        public bool IsContainerLine { get; }

        /// <summary>The location of the target edge this line last matched.</summary>
        public SnapLineLocation LocationRelativeToTarget { get; set; }

        /// <summary>The gap kept between this line and the target edge it last matched.</summary>
        public double OffsetRelativeToTarget { get; set; }

        /// <summary>
        /// How far the point must move across the line to lie on it: line minus point, along X for
        /// a vertical line and along Y for a horizontal one.
        /// </summary>
        public double GetSignedDistance(Point point)
        {
            return Orientation == SnapLineOrientation.Vertical ? LineStart.X - point.X : LineStart.Y - point.Y;
        }

        /// <summary>
        /// Whether the span start..end overlaps the line's own span along the line.
        /// </summary>
        public bool RangeOverlaps(Point start, Point end)
        {
            double a0, a1, b0, b1;
            if (Orientation == SnapLineOrientation.Vertical)
            {
                a0 = Math.Min(LineStart.Y, LineEnd.Y); a1 = Math.Max(LineStart.Y, LineEnd.Y);
                b0 = Math.Min(start.Y, end.Y); b1 = Math.Max(start.Y, end.Y);
            }
            else
            {
                a0 = Math.Min(LineStart.X, LineEnd.X); a1 = Math.Max(LineStart.X, LineEnd.X);
                b0 = Math.Min(start.X, end.X); b1 = Math.Max(start.X, end.X);
            }
            return a0 <= b1 && b0 <= a1;
        }
    }
}
