using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace System;

public static class CollisionHelper
{
    /// <summary>
    /// True when the two points lie on the same side of the line through the knots, or either lies
    /// on it. The &gt;= 0 makes points on an edge count as inside.
    /// </summary>
    private static bool ProductSign(Point point1, Point point2, Point knotPoint1, Point knotPoint2) =>
        Vector.CrossProduct(knotPoint2 - knotPoint1, point1 - knotPoint1) * Vector.CrossProduct(knotPoint2 - knotPoint1, point2 - knotPoint1) >= 0;

    /// <summary>
    /// The point must share a side with each vertex across the opposite edge. Edge and vertex
    /// points count as inside.
    /// </summary>
    public static bool PointInTriangle(Point point, Point a, Point b, Point c) =>
        ProductSign(point, a, b, c) && ProductSign(point, b, a, c) && ProductSign(point, c, a, b);

    /// <summary>
    /// Splits the quad along the a–c diagonal and tests both triangles, so the corners must be
    /// given in order around the outline.
    /// </summary>
    public static bool PointInPoly(Point point, Point a, Point b, Point c, Point d) =>
        PointInTriangle(point, a, b, c) || PointInTriangle(point, a, c, d);

    #region Segment

    /// <summary>
    /// Calculates how far along the line segment the closest point to the point lies.
    /// </summary>
    /// <param name="point">Point whos closest point on the line segment is to be computed.</param>
    /// <param name="lineStart">Starting point of the line segment.</param>
    /// <param name="lineEnd">End point of the line segment.</param>
    /// <returns>Fraction describing distance along the line segment the closest point is, or NaN for a zero length segment.</returns>
    public static double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
    {
        var lineVector = (lineEnd - lineStart);
        var lengthSquared = lineVector.LengthSquared;

        // The fraction is unclamped: below 0 is before lineStart and above 1 is past lineEnd. A
        // degenerate segment gives NaN rather than dividing by zero.
        return lengthSquared.IsZero() ? Double.NaN : lineVector.Dot(point - lineStart) / lengthSquared;
    }

    public static Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
    {
        var fractionLength = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);

        // NaN fails every comparison, so it is checked first and a zero-length segment resolves to
        // lineStart.
        return Double.IsNaN(fractionLength) ?
            lineStart :
            fractionLength <= 0 ? lineStart :
            fractionLength >= 1 ? lineEnd :
            lineStart.Lerp(lineEnd, fractionLength);
    }

    /// <summary>
    /// Calculates the distance from the closest point on the segment defined by the two end points to the point
    /// </summary>
    /// <param name="point">Point whos closest point on the line segment is to be computed.</param>
    /// <param name="lineStart">Starting point of the line segment.</param>
    /// <param name="lineEnd">End point of the line segment.</param>
    /// <returns>Distance from the point to the closest point on the line segment.</returns>
    public static double ClosestPointDistanceOnLineSegment(Point point, Point lineStart, Point lineEnd) =>
        ClosestPointOnLineSegment(point, lineStart, lineEnd).Distance(point);

    /// <summary>
    /// Calculates the squared distance from the point to the closest point on the segment defined by the two end points
    /// </summary>
    /// <param name="point">Point to test with</param>
    /// <param name="lineStart">Starting point of the line segment.</param>
    /// <param name="lineEnd">End point of the line segment.</param>
    /// <returns>Squared distance from the point to the closest point on the line segment.</returns>
    public static double ClosestPointDistanceSquaredOnLineSegment(Point point, Point lineStart, Point lineEnd) =>
        ClosestPointOnLineSegment(point, lineStart, lineEnd).DistanceSquared(point);

    /// <summary>
    /// find the closest point on a line segment and it's distance
    /// returns whether the result is within the specified tolerance square
    /// </summary>
    /// <param name="point">Point to test with</param>
    /// <param name="a">Starting point of the line segment.</param>
    /// <param name="b">End point of the line segment.</param>
    /// <param name="toleranceSquared">Squared distance within which the closest point counts as a hit</param>
    /// <param name="resultParameter">parameter within the line segment closest to the point</param>
    /// <param name="resultPoint">Resultant closest point</param>
    /// <param name="resultDistanceSquared">Squared distance between point and the closest point on the line</param>
    /// <returns>Whether the closest point lies within the tolerance.</returns>
    public static bool GetClosestPointOnLineSegment(Point point, Point a, Point b, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared) =>
        GetClosestPointOnTransformedLineSegment(point, a, b, Matrix.Identity, toleranceSquared, out resultParameter, out resultPoint, out resultDistanceSquared);

    /// <summary>
    /// find the closest point on a line segment and it's distance
    /// returns whether the result is within the specified tolerance square
    /// </summary>
    /// <param name="point">Point to test with</param>
    /// <param name="a">Starting point of the line segment.</param>
    /// <param name="b">End point of the line segment.</param>
    /// <param name="matrix">Matrix to transform a and b with</param>
    /// <param name="toleranceSquared">Squared distance within which the closest point counts as a hit</param>
    /// <param name="resultParameter">parameter within the line segment closest to the point</param>
    /// <param name="resultPoint">Resultant closest point</param>
    /// <param name="resultDistanceSquared">Squared distance between point and the closest point on the line</param>
    /// <returns>Whether the closest point lies within the tolerance.</returns>
    public static bool GetClosestPointOnTransformedLineSegment(Point point, Point a, Point b, Matrix matrix, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
    {
        // Transforming a Vector ignores the matrix translation, while transforming the point a
        // includes it. The direction and the offset to the point are therefore both in transformed
        // space.
        var transformedLine = matrix.Transform(b - a);
        var transformedPoint = point - matrix.Transform(a);
        var lengthSquared = transformedLine.LengthSquared;

        // Segments shorter than the squared tolerance are treated as the single point a, which
        // avoids dividing by a near-zero length.
        resultParameter = lengthSquared < Tolerances.SquaredDistanceTolerance ? 0 : transformedLine.Dot(transformedPoint) / lengthSquared;

        // Clamps the projection to the segment so the result never lies beyond an end point.
        if (resultParameter <= 0) {
            resultParameter = 0;
            resultPoint = a;
        }
        else if (resultParameter >= 1) {
            resultParameter = 1;
            resultPoint = b;
        }
        else
            resultPoint = a.Lerp(b, resultParameter);

        // The distance is measured after transforming the closest point back into the same space
        // as point.
        var pointVector = matrix.Transform(resultPoint) - point;
        resultDistanceSquared = pointVector.LengthSquared;

        // The comparison is inclusive, so a distance exactly equal to the tolerance counts as a
        // hit.
        return resultDistanceSquared <= toleranceSquared;
    }

    #endregion

    #region path

    /// <summary>
    /// Returns points of intersection between a path (geometry) and a line segment
    /// </summary>
    /// <param name="path">PathGeometry to test the segment with</param>
    /// <param name="flatten">Flatten the path</param>
    /// <param name="start">Starting point of the line segment</param>
    /// <param name="end">Ending point of the line segment</param>
    /// <returns>List of points of intersection</returns>
    public static List<Point> PathSegmentIntersect(PathGeometry path, bool flatten, Point start, Point end)
    {
        var segment2 = new Segment(start, end);
        var points = new List<Point>();

        // The rectangle spanning both end points is a cheap rejection test. When the bounds do not
        // overlap, the result is an empty list.
        if (path!.Bounds!.IntersectsWith(new Rect(start, end))) {
            if (flatten)
                path = path.GetFlattenedPathGeometry();

            foreach (var figure in path.Figures) {
                var point1 = figure.StartPoint;

                foreach (var segment in figure.Segments) {
                    // Exact type checks are used, so only line and polyline segments are handled.
                    // Curves and arcs throw unless the path is flattened first.
                    if (segment.GetType() == typeof(PolyLineSegment)) {
                        foreach (var point2 in ((PolyLineSegment)segment).Points) {
                            var segment1 = new Segment(point1, point2);
                            var result = segment1.IntersectWithSegment(segment2);

                            if (result.HasValue)
                                points.Add(result.Value);

                            // Each polyline vertex becomes the start of the next edge, so the
                            // edges chain without gaps.
                            point1 = point2;
                        }
                    }
                    else if (segment.GetType() == typeof(LineSegment)) {
                        var lineSegment = (LineSegment)segment;
                        var segment1 = new Segment(point1, lineSegment.Point);
                        var result = segment1.IntersectWithSegment(segment2);

                        if (result.HasValue)
                            points.Add(result.Value);

                        point1 = lineSegment.Point;
                    }
                    else
                        throw new ArgumentException("Unsupported path segment type.");
                }
            }
        }

        return points;
    }

    /// <summary>
    /// Returns points of intersection between a path (geometry) and a path
    /// </summary>
    /// <param name="path1">Firset PathGeometry to test with</param>
    /// <param name="flatten1">Flatten the first path</param>
    /// <param name="path2">Second PathGeometry to test with</param>
    /// <param name="flatten2">Flatten the second path</param>
    /// <returns>List of points of intersection</returns>
    public static List<Point> PathPathIntersect(PathGeometry path1, bool flatten1, PathGeometry path2, bool flatten2)
    {
        var points = new List<Point>();

        // If the bounds are disjoint there can be no intersections, and flattening is skipped
        // entirely.
        if (path1.Bounds.IntersectsWith(path2.Bounds)) {
            if (flatten1)
                path1 = path1.GetFlattenedPathGeometry();

            if (flatten2)
                path2 = path2.GetFlattenedPathGeometry();

            foreach (var figure in path1.Figures) {
                var point1 = figure.StartPoint;

                foreach (var segment in figure.Segments) {
                    if (segment.GetType() == typeof(PolyLineSegment)) {
                        foreach (var point2 in ((PolyLineSegment)segment).Points) {
                            // path2 has already been flattened here if requested, so false stops
                            // it being flattened again for every edge.
                            points.AddRange(PathSegmentIntersect(path2, false, point1, point2));
                            point1 = point2;
                        }
                    }
                    else if (segment.GetType() == typeof(LineSegment)) {
                        var lineSegment = (LineSegment)segment;
                        points.AddRange(PathSegmentIntersect(path2, false, point1, lineSegment.Point));
                        point1 = lineSegment.Point;
                    }
                    else
                        throw new ArgumentException("Unsupported path segment type.");
                }
            }
        }

        return points;
    }

    #endregion

    //
    // double DistancePointEllipseSpecial(double[2] e, double[2] point, double[2]& closest);
    //
    // Purpose:
    //     Compute the distance to the ellipse (x/e[0])^2 + (y/e[1])^2 = 1
    //     from a point with nonnegative coordinates.
    // 
    // Parameters:
    //     e        - The radii of the axes of the ellipse.
    //     point    - The specified point.
    //     closest  - An output array containing the closest point.
    // 
    // Return value:
    //
    //     The distance to the closest point on the ellipse.
    //

    private static double DistancePointEllipseSpecial(double[] e, double[] point, out double[] closest)
    {
        var result = new double[2];
        double distance;

        // Expects a point in the first quadrant with e[0] >= e[1]; the sorted wrapper ensures
        // both. The general case needs both coordinates strictly positive.
        if (point[1] > 0) {
            if (point[0] > 0) {
                var axesSquared = new double[] { e[0] * e[0], e[1] * e[1] };
                var pointMulAxes = new double[] { e[0] * point[0], e[1] * point[1] };

                // t0 and t1 bracket the root of the function in s. It is positive at t0 and not
                // positive at t1, and it decreases as s grows.
                var t0 = -axesSquared[1] + pointMulAxes[1];
                var t1 = -axesSquared[1] + Math.Sqrt(pointMulAxes[0] * pointMulAxes[0] + pointMulAxes[1] * pointMulAxes[1]);
                const int imax = 2048;

                double s = t0;

                // This is bisection. It stops when the midpoint can no longer be told apart from
                // an end in double precision, when the root is hit exactly, or after 2048
                // halvings.
                for (var i = 0; i < imax; ++i) {
                    s = 1/2d * (t0 + t1);

                    if ((s == t0) || (s == t1))
                        break;

                    var ratio0 = pointMulAxes[0] / (s + axesSquared[0]);
                    var ratio1 = pointMulAxes[1] / (s + axesSquared[1]);
                    var root = ratio0 * ratio0 + ratio1 * ratio1 - 1;
                    if (root > 0)
                        t0 = s;
                    else if (root < 0)
                        t1 = s;
                    else
                        break;
                }

                // Each coordinate of the closest point is the point scaled by axis² / (s + axis²).
                // At the root, this point lies on the ellipse.
                result[0] = axesSquared[0] * point[0] / (s + axesSquared[0]);
                result[1] = axesSquared[1] * point[1] / (s + axesSquared[1]);
                var xVectorLength = result[0] - point[0];
                var yVectorLength = result[1] - point[1];
                distance = Math.Sqrt(xVectorLength * xVectorLength + yVectorLength * yVectorLength);
            }
            else {
                // On the minor axis (x == 0), the nearest point is the vertex (0, e[1]).
                result[0] = 0;
                result[1] = e[1];
                distance = Math.Abs(point[1] - e[1]);
            }
        }
        else {
            // On the major axis, an interior point lies close enough to the centre only when e0·x
            // < e0² − e1². In that case the nearest point lies off the axis. Example: e = (2, 1)
            // and point (1, 0) give 2 < 3 and ratio 2/3, so the closest point is (1.333, 0.745).
            var abaSqared = e[0] * e[0] - e[1] * e[1];
            var pointAmulA = e[0] * point[0];

            if (pointAmulA < abaSqared) {
                var ratio = pointAmulA / abaSqared;
                var ratioSquared = ratio * ratio;
                result[0] = e[0] * ratio;
                // The Abs guards against 1 − ratio² going slightly negative from rounding.
                result[1] = e[1] * Math.Sqrt(Math.Abs(1 - ratioSquared));
                var xVectorLength = result[0] - point[0];
                distance = Math.Sqrt(xVectorLength * xVectorLength + result[1] * result[1]);
            }
            else {
                // Farther out along the major axis, the vertex (e[0], 0) is nearest.
                result[0] = e[0];
                result[1] = 0;
                distance = Math.Abs(point[0] - e[0]);
            }
        }

        closest = new double[] { result[0], result[1] };
        return distance;
    }

    //
    // double DistancePointEllipseSorted(double[2] e, double[2] Point, double[2]& closest);
    //
    // Purpose:
    //     Given a two-dimensional ellipse (x/e[0])^2 + (y/e[1])^2 = 1
    //     and a specified point, compute the distance
    //     to the ellipse from the point. If (x0,y0) is the specified point,
    //     the distance computed is the minimum of sqrt((x-x0)^2+(y-y0)^2)
    //     for (x,y) on the ellipse.
    // 
    // Parameters:
    //     e       - The radii of the axes of the ellipse.
    //     Point - The specified point.
    //     closest - An output array containing the closest point.
    // 
    // Return value:
    //
    //     Distance from the point to the closest point on the ellipse.
    //

    private static double DistancePointEllipseSorted(double[] e, double[] Point, out double[] closest)
    {
        // Remember which coordinates are negative so they can be reflected
        var reflect = new bool[2];
        // Negative coordinates are mirrored into the first quadrant, because the special-case
        // solver only accepts nonnegative input. The ellipse is symmetric, so the distance is
        // unchanged.
        for (var i = 0; i < 2; ++i)
            reflect[i] = Point[i] < 0;

        // Sort the ellipse axes and remember how the sorting occurred
        var permute = new int[2];
        // Orders the axes so the larger radius comes first, as the special-case solver requires.
        // The point coordinates are permuted the same way.
        if (e[0] < e[1]) {
            permute[0] = 1;
            permute[1] = 0;
        }
        else {
            permute[0] = 0;
            permute[1] = 1;
        }

        var invPermute = new int[2];
        for (var i = 0; i < 2; ++i)
            invPermute[permute[i]] = i;

        var e0 = new double[2];
        var point0 = new double[2];
        for (var i = 0; i < 2; ++i) {
            var p = permute[i];
            e0[i] = e[p];
            point0[i] = Point[p];
            if (reflect[p])
                point0[i] = -point0[i];
        }

        var closest0 = new double[2];
        // The distance is unaffected by reflection and permutation. Only the closest point has to
        // be mapped back.
        var distance = DistancePointEllipseSpecial(e0, point0, out closest0);

        // Undo the reflections applied previously
        for (var i = 0; i < 2; ++i) {
            var p = invPermute[i];
            if (reflect[i])
                closest0[p] = -closest0[p];
        }

        closest = new double[] { closest0[0], closest0[1] };
        return distance;
    }

    public static double DistancePointEllipse(Point point, Point center, double radiusX, double radiusY, double angle = 0)
    {
        //
        // Rotate the ellipse to the x and y axes and translate point Q'=R.(Q - C) where C = (h, k) represents the location of the ellipse's center. 
        // Compute the distance between R.(Q-C) and R.(P-C), which is the equivalent of computing it for Q and P.
        //

        return DistancePointEllipse(point, center, radiusX, radiusY, angle, out var closest);
    }

    private static double DistancePointEllipse(Point point, Point center, double radiusX, double radiusY, double angle, out Point closest)
    {
        var pointForAngle = point - center;
        var xAxisRadiansCosine = pointForAngle.X;
        var yAxisRadiansSine = pointForAngle.Y;

        // The angle is in degrees and is negated so the point rotates into the ellipse's own
        // axis-aligned frame.
        angle = -angle;
        angle = angle.ToRadians();
        var angleCosine = Math.Cos(angle);
        var angleSine = Math.Sin(angle);

        var result = new double[2];
        // Standard 2D rotation of the centred point by the negated angle.
        var xAxisDistance = xAxisRadiansCosine * angleCosine + yAxisRadiansSine * -angleSine;
        var yAxisDistance = xAxisRadiansCosine * angleSine + yAxisRadiansSine * angleCosine;

        var a = new double[] { radiusX, radiusY };
        var b = new double[] { xAxisDistance, yAxisDistance };

        result = new double[2];
        var distance = DistancePointEllipseSorted(a, b, out result);
        // closest is expressed in the centred, rotated frame of the ellipse, not in the caller's
        // coordinates.
        closest = new Point(result[0], result[1]);

        return distance;
    }

    /// <summary>
    /// Returns the region code of the point relative to the rectangle:
    /// 1 left, 2 right, 4 above, 8 below, 0 inside.
    /// </summary>
    /// <param name="rect">Rectangle to test with</param>
    /// <param name="point">Point to classify</param>
    /// <returns>Combination of the region bits</returns>
    private static int Clip(Rect rect, Point point)
    {
        var result = 0;

        // The else-if branches are needed because a point cannot be both left and right, or both
        // above and below. The codes combine, so 5 means left and above.
        if (point.X < rect.X)
            result |= 1;
        else if (point.X > rect.Right)
            result |= 2;

        if (point.Y < rect.Y)
            result |= 4;
        else if (point.Y > rect.Bottom)
            result |= 8;

        return result;
    }

    /// <summary>
    /// Clips the line segment defined by the two points to the rectangle.
    /// </summary>
    /// <param name="rectangle">Rectangle to clip with</param>
    /// <param name="p1">Starting point of the line segment, replaced by the clipped point.</param>
    /// <param name="p2">End point of the line segment, replaced by the clipped point.</param>
    /// <returns>Whether any part of the line segment lies within the rectangle.</returns>
    public static bool RectLineIntersect(this Rect rectangle, ref Point p1, ref Point p2)
    {
        var clip1 = Clip(rectangle, p1);
        var clip2 = Clip(rectangle, p2);
        var result = false;

        // This loop clips the segment against one rectangle edge at a time. It ends when both end
        // points are inside, that is, when both codes are 0.
        while ((clip1 | clip2) != 0) {
            // A region bit shared by both ends means the whole segment lies outside that edge. It
            // is rejected, and false is returned with p1 and p2 possibly already partly clipped.
            if ((clip1 & clip2) != 0)
                return result;

            var pointIntersection = default(Point);
            // The end that is still outside is the one that gets moved.
            var clip = clip1 != 0 ? clip1 : clip2;

            // Edges are tried in the order bottom, top, right, left. The shared-bit check above
            // guarantees the other end is not beyond the same edge, so the divisor is never zero.
            if ((clip & 8) != 0) {
                pointIntersection.X = p1.X + (p2.X - p1.X) * (rectangle.Bottom - p1.Y) / (p2.Y - p1.Y);
                pointIntersection.Y = rectangle.Bottom;
            }
            else if ((clip & 4) != 0) {
                pointIntersection.X = p1.X + (p2.X - p1.X) * (rectangle.Y - p1.Y) / (p2.Y - p1.Y);
                pointIntersection.Y = rectangle.Y;
            }
            else if ((clip & 2) != 0) {
                pointIntersection.Y = p1.Y + (p2.Y - p1.Y) * (rectangle.Right - p1.X) / (p2.X - p1.X);
                pointIntersection.X = rectangle.Right;
            }
            else if ((clip & 1) != 0) {
                pointIntersection.Y = p1.Y + (p2.Y - p1.Y) * (rectangle.X - p1.X) / (p2.X - p1.X);
                pointIntersection.X = rectangle.X;
            }

            // Only the moved end is reclassified, since the new point may still be outside a
            // different edge.
            if (clip == clip1) {
                p1 = pointIntersection;
                clip1 = Clip(rectangle, p1);
            }
            else {
                p2 = pointIntersection;
                clip2 = Clip(rectangle, p2);
            }
        }
        result = true;
        return result;
    }

    /// <summary>
    /// Returns points of intersection between two lines each defines by two points.
    /// </summary>
    /// <param name="start1">Starting point of the first line.</param>
    /// <param name="end1">Ending point of the first line.</param>
    /// <param name="start2">Starting point of the second line.</param>
    /// <param name="end2">Ending point of the second line.</param>
    /// <param name="intersection">Resultant point intersection.</param> 
    /// <returns>Whether lines intersect.</returns>
    public static bool LineLineIntersect(Point start1, Point end1, Point start2, Point end2, out Point intersection)
    {
        var deltaYFirst = end1.Y - start1.Y;
        var deltaYSecond = end2.Y - start2.Y;
        var deltaXFirst = start1.X - end1.X;
        var deltaXSecond = start2.X - end2.X;
        // These are infinite lines, not segments, so the intersection may lie outside both point
        // pairs. A zero determinant means the lines are parallel or coincident.
        var determinant = deltaYFirst * deltaXSecond - deltaYSecond * deltaXFirst;

        if (determinant == 0) {
            intersection = default;
            return false;
        }

        var deltaFirst = deltaYFirst * start1.X + deltaXFirst * start1.Y;
        var deltaSecond = deltaYSecond * start2.X + deltaXSecond * start2.Y;

        // Cramer's rule. Example: the lines (0,0)–(2,2) and (0,2)–(2,0) give determinant −8 and
        // intersect at (1, 1).
        var px = (deltaXSecond * deltaFirst - deltaXFirst * deltaSecond) / determinant;
        var py = (deltaYFirst * deltaSecond - deltaYSecond * deltaFirst) / determinant;
        intersection = new Point(px, py);

        return true;
    }

    /// <summary>
    /// Returns points of intersection between two lines each defines by two points.
    /// </summary>
    /// <param name="start1">Starting point of the first line.</param>
    /// <param name="end1">Ending point of the first line.</param>
    /// <param name="start2">Starting point of the second line.</param>
    /// <param name="end2">Ending point of the second line.</param>
    /// <returns>Point of intersection, or null if the lines are parallel.</returns>
    public static Point? LineLineIntersect(Point start1, Point end1, Point start2, Point end2)
    {
        var deltaYFirst = end1.Y - start1.Y;
        var deltaYSecond = end2.Y - start2.Y;
        var deltaXFirst = start1.X - end1.X;
        var deltaXSecond = start2.X - end2.X;
        var determinant = deltaYFirst * deltaXSecond - deltaYSecond * deltaXFirst;

        Point? intersection = null;

        // Same calculation as the out overload. Parallel or coincident lines give null instead of
        // false.
        if (determinant != 0) {
            var deltaFirst = deltaYFirst * start1.X + deltaXFirst * start1.Y;
            var deltaSecond = deltaYSecond * start2.X + deltaXSecond * start2.Y;

            var x = (deltaXSecond * deltaFirst - deltaXFirst * deltaSecond) / determinant;
            var y = (deltaYFirst * deltaSecond - deltaYSecond * deltaFirst) / determinant;
            intersection = new Point(x, y);
        }

        return intersection;
    }
}
