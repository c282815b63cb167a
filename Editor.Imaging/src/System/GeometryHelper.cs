using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace System;

/// <summary>
/// Utility methods for working with <see cref="Geometry"/>.
/// </summary>
public static class GeometryHelper
{
    /// <summary>
    /// Creates a <see cref="Geometry"/> given a start and an ordered collection of connecting points.
    /// </summary>
    public static Geometry CreateGeometry(Point startPoint, IList<Point> points, bool isFilled, bool isClosed)
    {
        // Each point becomes a stroked straight segment with no smooth join; the figure closes
        // only when isClosed is set.
        var geometry = new StreamGeometry();

        using (var context = geometry.Open())
        {
            context.BeginFigure(startPoint, isFilled, isClosed);
            context.PolyLineTo(points, true, false);
        }

        return geometry;
    }

    /// <summary>
    /// Creates a <see cref="Geometry"/> given mulitple start points and their
    /// connecting points.
    /// </summary>
    public static Geometry CreateGeometry(IList<Point> startPoints, IList<IList<Point>> pointSets, bool isFilled, bool isClosed)
    {
        var geometry = new StreamGeometry();

        using (var context = geometry.Open())
        {
            // pointSets must hold at least as many entries as startPoints, or indexing throws.
            for (var i = 0; i < startPoints.Count; ++i)
            {
                context.BeginFigure(startPoints[i], isFilled, isClosed);
                context.PolyLineTo(pointSets[i], true, false);
            }
        }

        return geometry;
    }

    /// <summary>
    /// Creates a <see cref="Geometry"/> given a collection of ordered connecting points.
    /// </summary>
    public static Geometry CreateGeometry(IList<Point> points, bool isFilled, bool isClosed)
    {
        // Requires at least one point; an empty list throws on points[0].
        return CreateGeometry(points[0], points.Skip(1).ToList(), isFilled, isClosed);
    }

    /// <summary>
    /// Creates a <see cref="Geometry"/> given a collection of ordered connecting points.
    /// </summary>
    public static Geometry CreateGeometry(IList<IList<Point>> pointSets, bool isFilled, bool isClosed)
    {
        var geometry = new StreamGeometry();

        using (var context = geometry.Open())
        {
            for (var i = 0; i < pointSets.Count; ++i)
            {
                // Every inner set must hold at least one point to act as the figure start.
                context.BeginFigure(pointSets[i][0], isFilled, isClosed);
                context.PolyLineTo(pointSets[i].Skip(1).ToList(), true, false);
            }
        }

        return geometry;
    }

    /// <summary>
    /// Gets a collection of ordered points for the Geometry.
    /// </summary>
    public static List<List<Point>> GetPoints(Geometry g)
    {
        // Non-path geometry is flattened first, so curves and shapes come back as line segments.
        PathGeometry path = g as PathGeometry ?? g.GetFlattenedPathGeometry();

        if (path.MayHaveCurves())
        {
            // A path with arcs or Béziers is flattened so only line and polyline segments remain
            // for the loop below.
            path = path.GetFlattenedPathGeometry();
        }

        var pointSets = new List<List<Point>>(path.Figures.Count);

        foreach (var figure in path.Figures)
        {
            var points = new List<Point>();

            // Each list starts with the figure start, so a figure of n segments yields n + 1
            // points for single line segments.
            points.Add(figure.StartPoint);

            foreach (var segment in figure.Segments)
            {
                if (segment is PolyLineSegment polySegment)
                {
                    points.AddRange(polySegment.Points);
                }
                else
                {
                    if (segment is not LineSegment lineSegment)
                    {
                        // Only line and polyline segments are handled; anything else that survives
                        // flattening throws.
                        throw new NotImplementedException("UNIMPLEMENTEDSEGMENT");
                    }

                    points.Add(lineSegment.Point);
                }
            }

            pointSets.Add(points);
        }

        return pointSets;
    }

    /// <summary>
    /// Gets the outline maximum thickness wanted.
    /// </summary>
    public static Geometry GetOutline(this Geometry g, double thickness)
    {
        // The pen width is twice the thickness because widening puts half the width on each side
        // of the edge. Example: thickness 3 gives a 6-wide pen and 3 units either side.
        var pen = new Pen(Brushes.Black, Math.Abs(thickness * 2));

        return g.GetWidenedPathGeometry(pen).GetOutlinedPathGeometry();
    }

    /// <summary>
    /// Grows the geometry by the thickness, or shrinks it when the thickness is not positive.
    /// </summary>
    public static Geometry Inflate(this Geometry g, double thickness)
    {
        var sneaky = new Pen(Brushes.Black, Math.Abs(thickness * 2));

        var widened = g.GetWidenedPathGeometry(sneaky);

        // Union with the widened band grows the shape by the thickness; Exclude cuts the band
        // away, shrinking it by the same amount.
        if (thickness > 0)
        {
            return Geometry.Combine(g, widened, GeometryCombineMode.Union, null);
        }

        return Geometry.Combine(g, widened, GeometryCombineMode.Exclude, null);
    }

    /// <summary>
    /// Converts an abbreviated geometry string to a PathGeometry.
    /// </summary>
    public static PathGeometry? ToGeometry(this string abbreviatedGeometry)
    {
        // Null or empty text yields null rather than an empty geometry.
        if (string.IsNullOrEmpty(abbreviatedGeometry))
        {
            return null;
        }

        return new PathGeometry
        {
            Figures = (PathFigureCollection)new PathFigureCollectionConverter()
            .ConvertFromInvariantString(abbreviatedGeometry)!
        };
    }

    /// <summary>
    /// Converts a geometry to its abbreviated geometry string.
    /// </summary>
    public static string ToAbbreviatedGeometry(this Geometry geometry)
    {
        if (geometry is StreamGeometry sg)
        {
            // StreamGeometry is written through XamlWriter and the reference tag and semicolons
            // are stripped so only the path text remains.
            return XamlWriter.Save(geometry).Replace("<!XamlReference Markup.Serialization.Include Version=\"4.1.15.0\" />", string.Empty).Replace(";", string.Empty);
        }

        // Non-path geometry is flattened before conversion, so curves are written as line
        // segments.
        var pg = geometry as PathGeometry ?? geometry.GetFlattenedPathGeometry();
        return new PathFigureCollectionConverter()
        .ConvertToInvariantString(pg.Figures)!;
    }

    /// <summary>
    /// Finds the midpoint of two points.
    /// </summary>
    public static Point Midpoint(Point lhs, Point rhs)
    {
        return new Point((lhs.X + rhs.X) * 0.5, (lhs.Y + rhs.Y) * 0.5);
    }

    /// <summary>
    /// Performs linear interpolation between <paramref name="x"/> and <paramref name="y"/> by a specified ratio <paramref name="s"/>.
    /// </summary>
    public static double Lerp(double x, double y, double s)
    {
        return x + ((y - x) * s);
    }

    /// <summary>
    /// Performs linear interpolation between <paramref name="pointA"/> and <paramref name="pointB"/> by a specified ratio <paramref name="alpha"/>.
    /// </summary>
    public static Point Lerp(Point pointA, Point pointB, double alpha)
    {
        return new Point(Lerp(pointA.X, pointB.X, alpha), Lerp(pointA.Y, pointB.Y, alpha));
    }

    /// <summary>
    /// Performs linear interpolation between <paramref name="vectorA"/> and <paramref name="vectorB"/> by a specified ratio <paramref name="alpha"/>.
    /// </summary>
    public static Vector Lerp(Vector vectorA, Vector vectorB, double alpha)
    {
        return new Vector(Lerp(vectorA.X, vectorB.X, alpha), Lerp(vectorA.Y, vectorB.Y, alpha));
    }

    /// <summary>
    /// Finds the closest point fraction length on the line segment defined by
    /// <paramref name="lineStart"/> and <paramref name="lineEnd"/>.
    /// </summary>
    /// <returns>
    /// Returns the scalar parameter of the closest point along the line, or <see langword="NaN"/> if <paramref name="lineStart"/>
    /// and <paramref name="lineEnd"/> are the same.
    /// </returns>
    public static double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
    {
        var lineDirection = lineEnd - lineStart;
        var sqLength = lineDirection.LengthSquared;

        // if the length of the line is zero, return NaN
        if (DoubleExtensions.IsZero(sqLength))
        {
            return double.NaN;
        }

        // The result is unclamped: below 0 lies before lineStart, above 1 past lineEnd. Example:
        // start (0,0), end (10,0), point (5,3) gives 0.5.
        return System.Windows.VectorExtensions.Dot(point - lineStart, lineDirection) / sqLength;
    }

    /// <summary>
    /// Finds the closest point on the line segment defined by <paramref name="lineStart"/> and <paramref name="lineEnd"/>.
    /// </summary>
    public static Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
    {
        var fraction = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);

        // if the length of the line is zero, return the start point
        if (double.IsNaN(fraction) || fraction <= 0.0)
        {
            return lineStart;
        }

        // if the closest parameter falls past the end point of the line, return the end point
        if (fraction >= 1.0)
        {
            return lineEnd;
        }

        return Lerp(lineStart, lineEnd, fraction);
    }

    /// <summary>
    /// Finds the closest distance to the specified line segment.
    /// </summary>
    public static double ClosestPointDistanceOnLineSegment(Point point, Point lineStart, Point lineEnd)
    {
        return System.Windows.PointExtensions.Distance(point, GeometryHelper.ClosestPointOnLineSegment(point, lineStart, lineEnd));
    }

    /// <summary>
    /// Finds the closest square distance to the specified line segment.
    /// </summary>
    public static double ClosestPointDistanceSquaredOnLineSegment(Point point, Point lineStart, Point lineEnd)
    {
        return System.Windows.PointExtensions.DistanceSquared(point, GeometryHelper.ClosestPointOnLineSegment(point, lineStart, lineEnd));
    }

    public static bool GetClosestPointOnLineSegment(Point point, Point a, Point b, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
    {
        return GetClosestPointOnTransformedLineSegment(point, a, b, Matrix.Identity, toleranceSquared, out resultParameter, out resultPoint, out resultDistanceSquared);
    }

    public static bool GetClosestPointOnTransformedLineSegment(Point point, Point a, Point b, Matrix matrix, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
    {
        // Only the direction b - a is transformed, so translation in the matrix does not affect
        // ab, while a itself is fully transformed for ap.
        var ab = matrix.Transform(b - a);
        var ap = point - matrix.Transform(a);
        var squaredLength = ab.LengthSquared;

        // A near-zero-length segment is treated as the single point a.
        if (squaredLength < Tolerances.SquaredDistanceTolerance)
        {
            resultParameter = 0.0;
        }
        else
        {
            resultParameter = System.Windows.VectorExtensions.Dot(ab, ap) / squaredLength;
        }

        if (resultParameter <= 0)
        {
            resultParameter = 0;
            // resultPoint is reported in untransformed coordinates; only the distance is measured
            // after the transform.
            resultPoint = a;
        }
        else if (resultParameter >= 1)
        {
            resultParameter = 1;
            resultPoint = b;
        }
        else
        {
            resultPoint = System.Windows.PointExtensions.Lerp(a, b, resultParameter);
        }

        var diff = matrix.Transform(resultPoint) - point;
        resultDistanceSquared = diff.LengthSquared;
        // Returns true when the transformed point lies within the tolerance; all out values are
        // set either way.
        return resultDistanceSquared <= toleranceSquared;
    }

    /// <summary>
    /// Creates a <see cref="PathGeometry"/> given a collection of ordered points and the smoothness factor.
    /// </summary>
    public static PathGeometry GetPathGeometryFromCatmullRomSpline(IList<Point> points, double k, bool isClosed)
    {
        var pathGeometry = new PathGeometry();
        var pathFigure = new PathFigure();

        pathGeometry.Figures.Add(pathFigure);

        if (points.Count > 2)
        {
            // With isClosed the last point is swapped for the first while building, then restored
            // below, so the caller's list is mutated during the call.
            var startPoint = points[^1];

            if (isClosed)
            {
                points[^1] = points[0];
            }

            var polyBezierSegment = new PolyBezierSegment();

            pathFigure.Segments.Add(polyBezierSegment);

            pathFigure.StartPoint = points[0];

            // count is the index of the second-to-last point; each pass adds two control points
            // and an end point, one cubic per span.
            var count = points.Count - 2;

            // For an open curve the previous point is taken as points[0] itself, which halves the
            // tangent at the start.
            polyBezierSegment.Points.Add(points[0] + ((points[1] - points[isClosed ? count : 0]) * k));
            polyBezierSegment.Points.Add(points[1] - ((points[2] - points[0]) * k));
            polyBezierSegment.Points.Add(points[1]);

            for (var i = 1; i < count; ++i)
            {
                polyBezierSegment.Points.Add(points[i] + ((points[i + 1] - points[i - 1]) * k));
                polyBezierSegment.Points.Add(points[i + 1] + ((points[i] - points[i + 2]) * k));
                polyBezierSegment.Points.Add(points[i + 1]);
            }

            polyBezierSegment.Points.Add(points[count] + ((points[count + 1] - points[count - 1]) * k));
            // For an open curve the next point is points[count + 1] itself, matching the start's
            // shortened tangent.
            polyBezierSegment.Points.Add(points[count + 1] - ((points[(isClosed ? 0 : count) + 1] - points[count]) * k));
            polyBezierSegment.Points.Add(points[count + 1]);

            if (isClosed)
            {
                points[^1] = startPoint;
            }
        }
        else if (points.Count > 0)
        {
            pathFigure.StartPoint = points[0];

            // One point gives a figure with a start and no segments; two points give a straight
            // line.
            if (points.Count == 2)
            {
                pathFigure.Segments.Add(new LineSegment
                {
                    Point = points[1]
                });
            }
        }

        return pathGeometry;
    }

    public static PointCollection Simplify(this PointCollection points, double tolerance, int lookAhead)
    {
        try
        {
            var sqrTolerance = tolerance * tolerance;
            // A look-ahead of 1 or less returns the same collection, not a copy.
            if (lookAhead <= 1)
            {
                return points;
            }
            else
            {
                var newPoints = new PointCollection();
                var pointsCount = points.Count;
                // Capped so the first window never indexes past the last point.
                if (lookAhead > pointsCount - 1)
                {
                    lookAhead = pointsCount - 1;
                }
                // The first point is always kept; later points are added only when a shift is
                // found.
                newPoints.Add(points[0]);
                for (var i = 0; i < pointsCount; ++i)
                {
                    if (i + lookAhead > pointsCount - 1)
                    {
                        lookAhead = pointsCount - i - 1;
                    }
                    var shift = GetSimplifyShift(points, i, lookAhead, sqrTolerance);
                    if (shift > 0)
                    {
                        newPoints.Add(points[i + shift]);
                        // The loop's own increment adds the last step, so i lands on the kept
                        // point.
                        i += shift - 1;
                    }
                }
                return newPoints;
            }
        }
        catch (Exception)
        {
        }
        // Any exception, such as from an empty collection, returns null instead of throwing.
        return null!;
    }

    private static int GetSimplifyShift(PointCollection points, int startIndex, int shiftPoints, double toleranceSquared)
    {
        // Tries the span startIndex to startIndex + shiftPoints and shrinks it by one each time an
        // inner point strays from the straight line.
        var endIndex = startIndex + shiftPoints;
        var rayDirection = points[endIndex] - points[startIndex];
        var squaredRayLength = rayDirection.LengthSquared;
        for (var i = startIndex + 1; i < endIndex; ++i)
        {
            var rayToPointDirection = points[i] - points[startIndex];
            // Projection onto the infinite line through the ends, not clamped to the span.
            var scalarProjection = (rayToPointDirection.X * rayDirection.X + rayToPointDirection.Y * rayDirection.Y) / squaredRayLength;
            var projectedPosition = points[startIndex] + scalarProjection * rayDirection;
            // An inner point at or beyond the tolerance rejects this span length.
            if (System.Windows.PointExtensions.DistanceSquared(points[i], projectedPosition) >= toleranceSquared)
            {
                if (--shiftPoints <= 0)
                {
                    return 0;
                }
                else
                {
                    return GetSimplifyShift(points, startIndex, shiftPoints, toleranceSquared);
                }
            }
        }
        // Returns how many points can be skipped; 0 means none, and the caller keeps nothing for
        // this start.
        return shiftPoints;
    }
}
