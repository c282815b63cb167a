/*
 * Extends Vector with matrix basis extraction, dot and perp-dot products, normalization with a
 * fallback, rotation, snapping to evenly spaced axes, angles and normals. Segment's intersection
 * test depends on the sign convention of PerpDot. GetCorrespondingVector combines Snap with an
 * inverted matrix.
 */
using System.Windows.Media;

namespace System.Windows
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Under Matrix's row-vector convention, the first row is the image of the unit X vector,
        /// without the offset; BasisY reads the second row the same way.
        /// </summary>
        public static Vector BasisX(this Matrix matrix) => new Vector(matrix.M11, matrix.M12);

        public static bool IsZero(this Vector v) => v.X.IsZero() && v.Y.IsZero();

        public static Vector BasisY(this Matrix matrix) => new Vector(matrix.M21, matrix.M22);

        public static Vector Perpendicular(this Vector vector) => new Vector(-vector.Y, vector.X);

        public static double Dot(this Vector vector1, Vector vector2) => 
            vector1.X * vector2.X + vector1.Y * vector2.Y;

        public static bool IsClose (this Vector vector1, Vector vector2) => 
            vector1.X.IsClose(vector2.X) && vector1.Y.IsClose (vector2.Y);

        /// <summary>
        /// Vectors shorter than the tolerance are never opposite. Otherwise the cosine must be
        /// below −0.99999, which is within about a quarter of a degree of exactly opposite.
        /// </summary>
        public static bool IsOpposite (this Vector vector1, Vector vector2)
        {
            double len1 = vector1.LengthSquared;
            double len2 = vector2.LengthSquared;

            if (len1 < Tolerances.SquaredDistanceTolerance || len2 < Tolerances.SquaredDistanceTolerance)
                return false;

            // Cosine of angle between vectors
            double cos = vector1.Dot (vector2) / Math.Sqrt (len1 * len2);

            return cos < -0.99999;
        }

        /// <summary>
        /// A near-zero vector returns the unit Y vector (0, 1) instead of being divided by a tiny
        /// length.
        /// </summary>
        public static Vector Normalized(this Vector vector)
        {
            Vector normalVector = new Vector(vector.X, vector.Y);
            double length = normalVector.Length;

            if (length <= Tolerances.DistanceTolerance)
                return new Vector (0.0, 1.0);

            return normalVector / length;
        }

        public static Vector Rotated(this Vector vector, double angle)
        {
            // Returns the vector rotated angle degrees around the z-axis.
            angle = angle.ToRadians();
            double cosine = Math.Cos(angle), sine = Math.Sin(angle);
            return new Vector(vector.X * cosine + vector.Y * -sine, vector.X * sine + vector.Y * cosine);
        }

        /// <summary>
        /// Optionally snaps to axisConstraint axes, then maps the vector through the inverse of
        /// transform. Matrix is a struct, so inverting the copy leaves the caller's matrix
        /// unchanged.
        /// </summary>
        public static Vector GetCorrespondingVector(this Vector vector, Matrix transform, int axisConstraint)
        {
            Vector snapped = axisConstraint != 0 ? vector.Snap(axisConstraint) : vector;
            var inverse = transform;
            inverse.Invert();
            
            return snapped * inverse;
        }

        /// <summary>
        /// Tries axisCount unit axes spaced evenly from +X and projects the vector onto the axis
        /// with the largest positive dot product. Example: 4 axes and (3, 1) give dots 3, 1, −3 and
        /// −1, so the result is (3, 0). If no dot is positive, the vector is returned unchanged.
        /// </summary>
        public static Vector Snap (this Vector vector, int axisCount)
        {
            double bestDot = 0.0;
            var result = vector;

            for (int i = 0; i < axisCount; ++i)
            {
                double d = Math.Tau * i / axisCount;
                Vector axis = new Vector(Math.Cos(d), Math.Sin(d));
                double dot = vector * axis;
                
                if (dot > bestDot)
                {
                    bestDot = dot;
                    result = axis * dot;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the same search as Snap and also reports the winning axis index, or −1 when no axis
        /// had a positive dot product.
        /// </summary>
        public static Vector Snap(this Vector vector, int axisCount, out int axisIndex)
        {
            double bestDot = 0.0;
            var result = vector;
            axisIndex = -1;

            for (int i = 0; i < axisCount; ++i)
            {
                double d = Math.PI * 2 * i / axisCount;
                Vector axis = new Vector(Math.Cos(d), Math.Sin(d));
                double dot = vector * axis;
                
                if (dot > bestDot)
                {
                    bestDot = dot;
                    result = axis * dot;
                    axisIndex = i;
                }
            }

            return result;
        }

        public static Vector FromAngle(double angle)
        {
            angle = angle.ToRadians();
            return new Vector (Math.Cos(angle), Math.Sin(angle));
        }

        public static double AngleInDegrees(this Vector vector) => Math.Atan2(vector.Y, vector.X).ToDegrees();

        public static double AngleInRadians(this Vector vector) => Math.Atan2(vector.Y, vector.X);

        public static Vector Lerp (Vector vector1, Vector vector2, double alpha) =>
            vector1 + alpha * (vector2 - vector1);

        public static double DotProduct(Vector v1, Vector v2) => v1.X * v2.X + v1.Y * v2.Y;

        /// <summary>
        /// The clamp absorbs rounding that pushes the dot of two unit vectors just past ±1. A zero
        /// input normalizes to NaN, which passes through the clamp and raises ArgumentException.
        /// </summary>
        public static double GetAngle(Vector v1, Vector v2)
        {
            v1.Normalize();
            v2.Normalize();

            double x = Math.Acos(Math.Min(Math.Max(DotProduct(v1, v2), -1), 1));
            
            if (!double.IsNaN(x))
                return x;

            throw new ArgumentException("Invalid input values in GetAngle.");
        }

        public static Vector Perp (Vector vector) => new Vector(-vector.Y, vector.X);

        /// <summary>
        /// Returns the negated cross product: (1, 0) against (0, 1) gives −1.
        /// </summary>
        public static double PerpDot (this Vector vector1, Vector vector2) => 
            vector1.X * -vector2.Y + vector1.Y * vector2.X;

        /// <summary>
        /// Turns the direction from point1 to point2 a quarter turn, as Perpendicular does, then
        /// normalizes it.
        /// </summary>
        public static Vector Normal(Point point1, Point point2)
        {
            Vector v = new Vector(point1.Y - point2.Y, point2.X - point1.X);
            v.Normalize();
            return v;
        }

        /// <summary>
        /// Adds the unit directions of the two edges that meet at point2 and takes the
        /// perpendicular of the sum, which gives a normal that splits the corner evenly.
        /// </summary>
        public static Vector Normal(Point point1, Point point2, Point point3)
        {
            Vector v1 = point2 - point1;
            Vector v2 = point3 - point2;
            v1.Normalize();
            v2.Normalize();
            var v = v1 + v2;
            v.Normalize();
            return new Vector(-v.Y, v.X);
        }
    }
}
