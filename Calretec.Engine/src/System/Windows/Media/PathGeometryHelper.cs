using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    /// <summary>
    /// Path geometry helpers of the pen tool and the deblur kernel.
    /// </summary>
    public static class PathGeometryHelper
    {
        /// <summary>
        /// An open polyline through the points, each taken through the matrix; no points give an
        /// empty geometry.
        /// </summary>
        public static PathGeometry GeometryFromPoints(List<Point> points, Matrix matrix)
        {
            var geometry = new PathGeometry();
            if (points == null || points.Count == 0)
                return geometry;

            var transformed = points.Select(matrix.Transform).ToList();
            var figure = new PathFigure { StartPoint = transformed[0], IsClosed = false, IsFilled = false };
            if (transformed.Count > 1)
                figure.Segments.Add(new PolyLineSegment(transformed.Skip(1), true));
            geometry.Figures.Add(figure);
            return geometry;
        }

        /// <summary>The start point of the first figure; (0,0) when there is none.</summary>
        public static Point GetFirstPoint(PathGeometry geometry)
        {
            return geometry.Figures.Count > 0 ? geometry.Figures[0].StartPoint : new Point();
        }

        /// <summary>The last figure; null when there is none.</summary>
        public static PathFigure GetLastFigure(PathGeometry geometry)
        {
            return geometry.Figures.Count > 0 ? geometry.Figures[geometry.Figures.Count - 1] : null;
        }

        /// <summary>
        /// Replaces every poly segment by one segment per point (or per three points for a poly
        /// Bézier, two for a poly quadratic), so that each point can be edited on its own.
        /// </summary>
        public static void SplitPolySegmentsToSingleSegments(PathGeometry geometry)
        {
            foreach (var figure in geometry.Figures)
            {
                var segments = new List<PathSegment>();
                foreach (var segment in figure.Segments)
                {
                    switch (segment)
                    {
                        case PolyLineSegment poly:
                            segments.AddRange(poly.Points.Select(p => (PathSegment)new LineSegment(p, poly.IsStroked)));
                            break;
                        case PolyBezierSegment poly:
                            for (int i = 0; i + 2 < poly.Points.Count; i += 3)
                                segments.Add(new BezierSegment(poly.Points[i], poly.Points[i + 1], poly.Points[i + 2], poly.IsStroked));
                            break;
                        case PolyQuadraticBezierSegment poly:
                            for (int i = 0; i + 1 < poly.Points.Count; i += 2)
                                segments.Add(new QuadraticBezierSegment(poly.Points[i], poly.Points[i + 1], poly.IsStroked));
                            break;
                        default:
                            segments.Add(segment);
                            break;
                    }
                }
                figure.Segments = new PathSegmentCollection(segments);
            }
        }

        /// <summary>
        /// The reverse of SplitPolySegmentsToSingleSegments: runs of two or more line segments
        /// (or Bézier segments) in a row become one poly segment.
        /// </summary>
        public static void CollapseSingleSegmentsToPolySegments(PathGeometry geometry)
        {
            foreach (var figure in geometry.Figures)
            {
                var segments = new List<PathSegment>();
                int i = 0;
                var source = figure.Segments.ToList();
                while (i < source.Count)
                {
                    int j = i;
                    if (source[i] is LineSegment)
                    {
                        while (j < source.Count && source[j] is LineSegment) j++;
                        if (j - i > 1)
                            segments.Add(new PolyLineSegment(source.Skip(i).Take(j - i).Cast<LineSegment>().Select(s => s.Point), source[i].IsStroked));
                        else
                            segments.Add(source[i]);
                    }
                    else if (source[i] is BezierSegment)
                    {
                        while (j < source.Count && source[j] is BezierSegment) j++;
                        if (j - i > 1)
                            segments.Add(new PolyBezierSegment(source.Skip(i).Take(j - i).Cast<BezierSegment>().SelectMany(s => new[] { s.Point1, s.Point2, s.Point3 }), source[i].IsStroked));
                        else
                            segments.Add(source[i]);
                    }
                    else
                    {
                        segments.Add(source[i]);
                        j = i + 1;
                    }
                    i = j;
                }
                figure.Segments = new PathSegmentCollection(segments);
            }
        }
    }
}
