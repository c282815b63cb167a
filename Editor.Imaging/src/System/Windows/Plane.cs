using System.Collections.Generic;
using System.Globalization;

namespace System.Windows;

    /// <summary>
    /// This is the WPF version of a plane structure.  It simply consists of a normal and distance.
    ///
    /// A plane is a structure defined by a normal vector and a distance.  The following
    /// function describes how to get a distance between a point and a plane using these values:
    ///
    ///     distance = ax + by + d;
    ///
    /// This value may be either positive or negative indicating the location of the point with respect
    /// to the plane.
    /// </summary>
    public partial struct Plane : IFormattable
    {
        /// <summary>
        /// Structure Constructor
        /// </summary>
        /// <param name="normal">normal component of the plane</param>
        /// <param name="distance">distance component of the plane</param>
        public Plane(Vector normal, double distance)
        {
            _normal = normal;
            _distance = distance;
        }

        /// <summary>
        /// Structure Constructor
        /// </summary>
        /// <param name="normal">normal component of the plane</param>
        /// <param name="pointOnPlane">distance component of the plane</param>
        public Plane(Vector normal, Point pointOnPlane)
        {
            _normal = normal;
            // Picks d so that the signed distance of pointOnPlane is 0: n·p + d = 0. The normal is
            // not normalized here, so distances scale with its length.
            _distance = -(normal.X * pointOnPlane.X + normal.Y * pointOnPlane.Y);
        }

        /// <summary>
        /// The normal of this plane.
        /// </summary>
        public Vector Normal
        {
            get
            {
                return _normal;
            }
            set
            {
                _normal = value;
            }
        }

        /// <summary>
        /// The distance of this plane from the origin.
        /// </summary>
        public double Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
            }
        }

        /// <summary>
        /// Compares two plane instances for exact equality.
        /// Note that doubles have a small amount of precision error so use this with care.
        /// </summary>
        /// <returns>bool - true if the two instances are the same; false otherwise</returns>
        public static bool operator == (Plane plane1, Plane plane2)
        {
            // Exact double comparison. A plane and the same plane scaled by any factor compare
            // unequal here, though they describe the same line.
            return plane1.Normal == plane2.Normal &&
                   plane1.Distance == plane2.Distance;
        }

        /// <summary>
        /// Compares two plane instances for exact inequality.
        /// Note that doubles have a small amount of precision error so use this with care.
        /// </summary>
        /// <returns>bool - true if the two instances are different; false if they are the same</returns>
        public static bool operator != (Plane plane1, Plane plane2)
        {
            return !(plane1 == plane2);
        }

        /// <summary>
        /// Equals - compares two Planes for semantic equality
        /// </summary>
        /// <param name="plane1"> Plane - the first Plane to compare </param>
        /// <param name="plane2"> Plane - the second Plane to compare </param>
        /// <returns> bool - true if the Planes are equal; false otherwise </returns>
        public static bool Equals(Plane plane1, Plane plane2)
        {
            // Equals uses double.Equals, so two NaN distances count as equal, unlike operator ==.
            if (plane1.Normal.Equals(plane2.Normal))
            {
                return plane1.Distance.Equals(plane2.Distance);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Equals - object version of the static method
        /// <see cref="Plane.Equals(Plane, Plane)"/>.
        /// Compares two Plane instances for semantic equality
        /// </summary>
        /// <param name="o">object - the object to compare to "this"</param>
        /// <returns>bool - true if "o" is a Plane and the two points are equal; false otherwise</returns>
        public override bool Equals (object o)
        {
            if ((null == o) || !(o is Plane))
            {
                return false;
            }

            return Equals(this, (Plane)o);
        }

        /// <summary>
        /// Equals - typesafe version
        /// <see cref="Plane.Equals(Plane, Plane)"/>.
        /// Compares two Plane instances for semantic equality
        /// </summary>
        /// <param name="value">Plane - the instance to compare to "this"</param>
        /// <returns>bool - true if the two Plane instances are equal; false otherwise</returns>
        public bool Equals(Plane value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// GetHashCode
        /// overrides Object.GetHashCode()
        /// Returns a hash code for this object
        /// </summary>
        public override Int32 GetHashCode()
        {
            // Perform field-by-field XOR of HashCodes
            return Normal.GetHashCode() ^
                   Distance.GetHashCode();
        }

        /// <summary>
        /// Parse - returns an instance converted from the provided string using
        /// the invariant culture.
        /// </summary>
        /// <param name="source">string with Plane data (normal X, normal Y, distance)</param>
        public static Plane Parse(string source)
        {
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;
            // Exactly three tokens are required: normal X, normal Y, distance. Extra or missing
            // tokens make the tokenizer throw.
            TokenizerHelper th = new TokenizerHelper(source, formatProvider);
            Plane value = new Plane(
                new Vector(
                    Convert.ToDouble(th.NextTokenRequired(), formatProvider),
                    Convert.ToDouble(th.NextTokenRequired(), formatProvider)),
                Convert.ToDouble(th.NextTokenRequired(), formatProvider));
            th.LastTokenRequired();
            return value;
        }

        /// <summary>
        /// Creates a string representation of this object based on the current culture.
        /// </summary>
        public override string ToString()
        {
            return ConvertToString(null, null);
        }

        /// <summary>
        /// Creates a string representation of this object based on the IFormatProvider
        /// passed in.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        /// <summary>
        /// Returns the signed distance between the point and the plane.
        /// </summary>
        public double GetSignedDistanceFromPoint(Point point)
        {
            // Returns the true Euclidean distance only when the normal has unit length. Otherwise
            // the result is scaled by the normal's length.
            return point.AsVector().Dot(_normal) + _distance;
        }

        /// <summary>
        /// Transform - transforms this plane by the given matrix.
        /// </summary>
        /// <param name="transform">The transform to apply to the plane</param>
        public void Transform(Media.Matrix transform)
        {
            // -d*n lies on the plane only when n has unit length. The point and the normal are
            // moved separately, and d is rebuilt from the transformed point.
            Point pointOnPlane = transform.Transform((Point)(_normal * -_distance));
            // Matrix.Transform on a Vector ignores translation, which is what a direction needs.
            // Under non-uniform scale or skew, the transformed normal is generally no longer
            // perpendicular to the transformed line.
            _normal = transform.Transform(_normal);
            _normal.Normalize();
            _distance = -(_normal.X * pointOnPlane.X + _normal.Y * pointOnPlane.Y);
        }

        /// <summary>
        /// Offset - moves this plane by the given offset.
        /// </summary>
        /// <param name="offset">The offset to apply to the plane</param>
        public void Offset(double offset)
        {
            // Lowering d raises every point's signed distance by offset, which moves the plane
            // toward the negative side of the normal.
            _distance -= offset;
        }

        /// <summary>
        /// TransformPlane - Creates a new transformed plane from a plane and a transform.
        /// </summary>
        /// <param name="plane">The start plane</param>
        /// <param name="matrix">The transform to apply to the plane</param>
        /// <returns> The transformed plane</returns>
        public static Plane Transform(Plane plane, Media.Matrix matrix)
        {
            plane.Transform(matrix);
            return plane;
        }

        /// <summary>
        /// Offset - Creates a new offset plane from a plane and a offset.
        /// </summary>
        /// <param name="plane">The start plane</param>
        /// <param name="offset">The offset to apply to the plane</param>
        /// <returns> The offsetted plane</returns>
        public static Plane Offset(Plane plane, double offset)
        {
            plane.Offset(offset);
            return plane;
        }

        /// <summary>
        /// IntersectWithLine - computes the intersection point between the plane and a line denoted by
        /// two points
        /// </summary>
        /// <param name="start">start point of the line</param>
        /// <param name="end">end point of the line</param>
        /// <param name="result">result if intersection found</param>
        /// <returns>true if an intersection point was found, false otherwise</returns>
        public bool IntersectWithLine(
            Point start,
            Point end,
            out Point result)
        {
            // The result is on the infinite line through start and end, not clamped to the
            // segment, so it can fall outside the endpoints.
            Vector vector = end.Subtract(start);

            // check if the line and plane are parallel.
            double f;
            if (!IntersectWithRay(start, vector, out f))
            {
                // When parallel, this returns (0,0) together with false. Callers must check the
                // return value.
                result = new Point(0.0, 0.0);
                return false;
            }

            // if the line is not parallel to plane then one intersection point exists.
            result = new Point(start.X + vector.X*f, start.Y + vector.Y*f);
            return true;
        }

        /// <summary>
        /// IntersectsWith - computes the intersection point between the plane and a ray
        /// </summary>
        /// <param name="ray">start the ray to intersect the plane</param>
        /// <param name="t">output value for t the value of the directional 
        ///         vector from ray origin on intersection</param>
        /// <returns>true if an intersection point was found, false otherwise
        /// </returns>
        public bool IntersectWithRay(
            Ray ray,
            out double t)
        {
            return IntersectWithRay(ray.Origin, ray.Direction, out t);
        }

        private bool IntersectWithRay(
            Point start,
            Vector vector,
            out double f)
        {
            // check if the ray and plane are parallel.
            f = _normal.Dot(vector);
            // The double.Epsilon test treats only exact zero (or subnormal) dot products as
            // parallel. Nearly parallel inputs give very large f.
            if (Math.Abs(f) < double.Epsilon) // = 0.0
            {
                // if the line and plane are parallel no intersection exists.
                f = double.NaN;
                return false;
            }

            // if the ray is not parallel to plane then one intersection point exists.
            f = -(_normal.Dot(start.AsVector()) + _distance)/f;
            return true;
        }

        internal Vector _normal;
        internal double _distance;
    }

    public static class PointExtensions
    {
        /// <summary>
        /// Creates an Int32Point with the points in this Point rounded to the nearest Int32.
        /// </summary>
        /// <returns>
        /// Newly created Int32Point.
        /// </returns>
        public static Int32Point AsInt32Point(this Point point)
        {
            // Math.Round uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4. The int cast
            // has no overflow check, so out-of-range values give an undefined result.
            return new Int32Point((int)Math.Round(point.X), (int)Math.Round(point.Y));
        }

        /// <summary>
        /// Creates an Int32Point with the points in this Point truncated to the Int32 below them.
        /// </summary>
        /// <returns>
        /// Newly created Int32Point.
        /// </returns>
        public static Int32Point AsInt32PointTruncate(this Point point)
        {
            // Floor, not truncation: -1.5 becomes -2 despite the method name.
            return new Int32Point((int)Math.Floor(point.X), (int)Math.Floor(point.Y));
        }

        /// <summary>
        /// Creates an Int32Point with the points in this Point rounded to the Int32 above them.
        /// </summary>
        /// <returns>
        /// Newly created Int32Point.
        /// </returns>
        public static Int32Point AsInt32PointCeiling(this Point point)
        {
            return new Int32Point((int)Math.Ceiling(point.X), (int)Math.Ceiling(point.Y));
        }

        /// <summary>
        /// Creates an list of Int32Point from the list of points by calling AsInt32Point on each point.
        /// </summary>
        /// <returns>
        /// Newly created List of Int32Point.
        /// </returns>
        public static List<Int32Point> AsInt32Points(this IList<Point> points)
        {
            // Preallocated to the input count. A null list throws.
            List<Int32Point> res = new(points.Count);
            foreach (Point p in points)
            {
                res.Add(AsInt32Point(p));
            }
            return res;
        }

        /// <summary>
        /// Creates an list of Int32Point from the list of points by calling AsInt32PointTruncate on each point.
        /// </summary>
        /// <returns>
        /// Newly created List of Int32Point.
        /// </returns>
        public static List<Int32Point> AsInt32PointsTruncate(this IList<Point> points)
        {
            List<Int32Point> res = new(points.Count);
            foreach (Point p in points)
            {
                res.Add(AsInt32PointTruncate(p));
            }
            return res;
        }

        /// <summary>
        /// Creates an list of Int32Point from the list of points by calling AsInt32PointCeiling on each point.
        /// </summary>
        /// <returns>
        /// Newly created List of Int32Point.
        /// </returns>
        public static List<Int32Point> AsInt32PointsCeiling(this IList<Point> points)
        {
            List<Int32Point> res = new(points.Count);
            foreach (Point p in points)
            {
                res.Add(AsInt32PointCeiling(p));
            }
            return res;
        }

        /// <summary>
        /// <see cref="DoubleExtensions.IsClose(Double, Double)"/>
        /// </summary>
        /// <returns> true if the points are the same within system error margin </returns>
        public static bool IsClose(this Point point1, Point point2)
        {
            return point1.X.IsClose(point2.X) && point1.Y.IsClose(point2.Y);
        }

        /// <summary>
        /// Converts the point to a vector.
        /// </summary>
        /// <returns> Vector that represents the point </returns>
        public static Vector AsVector(this Point point)
        {
            return new Vector(point.X, point.Y);
        }

        /// <summary>
        /// Returns square distance between points point1 and point2.
        /// Faster then Distance() method.
        /// </summary>
        /// <returns> 
        /// Distance squared between point1 and point2.
        /// </returns>
        public static double DistanceSquared(this Point point1, Point point2)
        {
            double xDiff = point1.X - point2.X;
            double yDiff = point1.Y - point2.Y;
            return xDiff * xDiff + yDiff * yDiff;
        }

        /// <summary>
        /// Adds the vector to the point.
        /// </summary>
        /// <returns> Point that represents the result of operation </returns>
        public static Point Add(this Point point, Vector vector)
        {
            return new Point(point.X + vector.X, point.Y + vector.Y);
        }

        /// <summary>
        /// Subtracts point2 from point1.
        /// </summary>
        /// <returns> Vector that represents the result of operation </returns>
        public static Vector Subtract(this Point point1, Point point2)
        {
            return new Vector(point1.X - point2.X, point1.Y - point2.Y);
        }

        /// <summary>
        /// Returns distance between points point1 and point2.
        /// </summary>
        /// <returns> 
        /// Distance between point1 and point2.
        /// </returns>
        public static double Distance(this Point point1, Point point2)
        {
            double xDiff = point1.X - point2.X;
            double yDiff = point1.Y - point2.Y;
            return Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
        }

        /// <summary>
        /// Transforms the point 
        /// </summary>
        /// <param name="angle">angle in degrees</param>
        /// <param name="centerX">X center to rotate about</param>
        /// <param name="centerY">Y center to rotate about</param>
        /// <remarks>
        /// 
        /// This rotates along a circle with center at centerX/centerY. For point (x,y) where (x,y) are relative to the center,
        /// this equation represents the multiplication of the matrix in the rotation matrix by the vector defining a
        /// point/vector coordinate space:
        /// 
        /// x' = cos(angle) * x - sin(angle) * y
        /// y' = sin(angle) * x + cos(angle) * y
        /// 
        /// </remarks>
    public static Point RotateAt(this Point point, double angle, double centerX, double centerY)
    {
        // A default Matrix is identity, so m holds only the rotation about the given center.
        // Positive angles run clockwise in WPF's y-down space.
        var m = new System.Windows.Media.Matrix();
        m.RotateAt(angle, centerX, centerY);
        return m.Transform(point);
    }

        /// <summary>
        /// Scales the point by the given amount along a coordinate space. The space is defined as the point (0, 0) with X and Y axes orthogonal
        /// to each other.
        /// </summary>
        /// <param name="scaleX">Amount to scale along the X-axis.</param>
        /// <param name="scaleY">Amount to scale along the Y-axis.</param>
        /// <remarks>
        /// The transform is applied as a multiplication of the matrix used to scale by the vector that defines a point
        /// 
        /// x' = scaleX * x + 0 * y
        /// y' = 0 * x + scaleY * y
        /// </remarks>
        public static Point Scale(this Point point, double scaleX, double scaleY)
        {
            return new Point(point.X * scaleX, point.Y * scaleY);
        }

        /// <summary>
        /// Translates the point by the given amounts along the X and Y axes.
        /// </summary>
        /// <param name="x">Amount to translate along the X-axis.</param>
        /// <param name="y">Amount to translate along the Y-axis.</param>
        /// <remarks>
        /// Derived from the standard equation for translating a vector:
        /// x' = x + offsetX
        /// y' = y + offsetY
        /// </remarks>
        public static Point Translate(this Point point, double x, double y)
        {
            return new Point(point.X + x, point.Y + y);
        }

        /// <summary>
        /// Linearly interpolate from point1 to point2 based on the parameter t.
        /// </summary>
        /// <param name="point1">First point to lerp from.</param>
        /// <param name="point2">Second point to lerp to.</param>
        /// <param name="t">Interpolation control parameter between 0 and 1 where 0 is point1 and 1 is point2.</param>
        /// <remarks>
        /// For the two points passed in we create a vector that defines the line between them.  This vector
        /// is defined in parametric form as such:
        ///
        /// v = (1-t) * point1 + t * point2
        ///
        /// As t changes from 0 to 1, v will be defined to be every point along the line defined by point1 and point2.
        /// </remarks>
        public static Point Lerp(this Point point1, Point point2, double t)
        {
            // t is not clamped, so values outside 0-1 extrapolate past either end.
            double oneMinusT = 1.0 - t;
            return new Point(
                oneMinusT * point1.X + t * point2.X,
                oneMinusT * point1.Y + t * point2.Y);
        }

        /// <summary>
        /// Return the middle point between 2 input points.
        /// </summary>
        public static Point Midpoint(this Point a, Point b)
        {
            return new Point((a.X + b.X) * 0.5, (a.Y + b.Y) * 0.5);
        }

        /// <summary>
        /// If point doesn't have any closest point on line return NaN
        /// If point's closest point on line is equal to lineStart return 0
        /// If point's closest point on line is equal to lineEnd return 1
        /// If point's closest point on line is between lineStart and lineEnd
        /// linearly map it over the range of 0-1 and return.
        /// </summary>
        public static double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            // The projection is onto the infinite line, so the fraction can fall outside 0-1. A
            // zero-length segment gives NaN.
            var lineSegment = lineEnd.Subtract(lineStart);
            double length = lineSegment.LengthSquared;

            if (!length.IsZero())
            {
                // For example, start (0,0), end (10,0) and point (5,3) give 50/100 = 0.5.
                return (point.Subtract(lineStart)).Dot(lineSegment) / length;
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Returns the closest point on line.
        /// If there is no closest point on a line (ex. perpendicular to starting and ending point)
        /// it returns a starting point of the line.
        /// </summary>
        public static Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            double fraction = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
            // A NaN fraction (zero-length segment) and values below 0 both clamp to lineStart.
            if ((double.IsNaN(fraction)) || (fraction <= 0.0))
            {
                return lineStart;
            }
            else if (fraction >= 1.0)
            {
                return lineEnd;
            }

            return lineStart.Lerp(lineEnd, fraction);
        }

        /// <summary>
        /// Returns the closest point on line. Even if your point is not even 
        /// perpendicular to the end/start point this method returns the closest
        /// point on the line if beyond starting or ending point it extrapolates 
        /// the point.
        /// </summary>
        public static Point ClosestPointOnLine(Point point, Point lineStart, Point lineEnd)
        {
            // A zero-length line gives a NaN fraction, so the result is (NaN, NaN).
            double fraction = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
            return lineStart.Lerp(lineEnd, fraction);
        }

        /// <summary>
        /// Returns the closest distance between point and ClosestPointOnLineSegment.
        /// </summary>
        public static double ClosestPointDistanceOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            return point.Distance(ClosestPointOnLineSegment(point, lineStart, lineEnd));
        }

        /// <summary>
        /// Returns the closest square distance (faster then ClosestPointDistanceOnLineSegment)
        /// between point and ClosestPointOnLineSegment.
        /// </summary>
        public static double ClosestPointDistanceSquaredOnLineSegment(this Point point, Point lineStart, Point lineEnd)
        {
            return DistanceSquared(point, ClosestPointOnLineSegment(point, lineStart, lineEnd));
        }
    }
