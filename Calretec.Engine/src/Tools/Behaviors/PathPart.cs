namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// One point of a path element: the figure it belongs to and its index among the figure's
    /// points (0 is the start point; a line segment adds one point, a Bézier three).
    /// </summary>
    public sealed record PathPart(IPathElement Element, int FigureIndex, int PointIndex);
}
