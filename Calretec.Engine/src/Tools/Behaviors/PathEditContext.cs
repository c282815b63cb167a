/*
 * Holds an immutable set of indices that locate one point in a path geometry: figure, part,
 * segment, and point within the segment.
 */
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors;

public class PathEditContext
{
    readonly int _FigureIndex;
    readonly int _PartIndex;
    readonly int _SegmentIndex;
    readonly int _SegmentPointIndex;

    public PathEditContext(int figureIndex, int partIndex, int segmentIndex, int segmentPointIndex)
    {
        _FigureIndex = figureIndex;
        _PartIndex = partIndex;
        _SegmentIndex = segmentIndex;
        _SegmentPointIndex = segmentPointIndex;
    }

    /// <summary>
    /// Returns the figure at the stored index, or null when the geometry has no more figures than
    /// that index.
    /// </summary>
    public PathFigure GetPathFigure(PathGeometry pathGeometry)
    {
        var figures = pathGeometry.Figures;

        if (_FigureIndex < figures.Count)
            return figures[_FigureIndex];

        return null;
    }

    public int FigureIndex => _FigureIndex;
    public int PartIndex => _PartIndex;
    public int SegmentIndex => _SegmentIndex;
    public int SegmentPointIndex => _SegmentPointIndex;
}
