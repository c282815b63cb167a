/*
 * Represents a 2D ray as an origin point and a direction vector, with value equality,
 * invariant-culture parsing, matrix transformation, point evaluation and line intersection. The
 * direction is not normalized, so Evaluate measures its parameter in multiples of the direction's
 * length, and the two-point constructor makes Evaluate(1) land on the end point. The XOR hash
 * combines the same two fields that equality compares.
 */
using System;
using System.Globalization;

namespace System.Windows
{
    public partial struct Ray : IFormattable
    {
        internal Point   _origin;
        internal Vector  _direction;

        public Ray(Point origin, Vector direction)
        {
            _origin = origin;
            _direction = direction;
        }

        public Ray(Point origin, Point end)
        {
            _origin = origin;
            _direction = end - origin;
        }

        public Point Origin
        {
            get => _origin;
            set => _origin = value;
        }

        public Vector Direction
        {
            get => _direction;
            set => _direction = value;
        }
        
        public static bool operator == (Ray ray1, Ray ray2) => ray1.Origin == ray2.Origin && ray1.Direction == ray2.Direction;
        public static bool operator != (Ray ray1, Ray ray2) => !(ray1 == ray2);

        public static bool Equals(Ray ray1, Ray ray2) => ray1.Origin.Equals(ray2.Origin) ? ray1.Direction.Equals(ray2.Direction) : false;

        public override bool Equals(object? o) => !(o == null || !(o is Ray)) && Equals(this, (Ray)o);

        public bool Equals(Ray value) => Equals(this, value);

        public override int GetHashCode() => Origin.GetHashCode() ^ Direction.GetHashCode();

        /// <summary>
        /// Reads four invariant-culture numbers in the order origin X, origin Y, direction X,
        /// direction Y, then calls LastTokenRequired before returning.
        /// </summary>
        public static Ray Parse (string source)
        {
            IFormatProvider cultureInfo = CultureInfo.InvariantCulture;
            TokenizerHelper helper = new TokenizerHelper(source, cultureInfo);
            Ray result = new Ray (new Point(Convert.ToDouble(helper.NextTokenRequired(), cultureInfo),
                Convert.ToDouble(helper.NextTokenRequired(), cultureInfo)),
                new Vector(Convert.ToDouble(helper.NextTokenRequired(), cultureInfo),
                Convert.ToDouble(helper.NextTokenRequired(), cultureInfo)));
            helper.LastTokenRequired();
            return result;
        }

        public override string ToString() => ConvertToString (null, null);

        public string ToString(IFormatProvider provider) => ConvertToString (null, provider);

        string IFormattable.ToString(string c, IFormatProvider provider) => ConvertToString (c, provider);

        /// <summary>
        /// Matrix.Transform on a Vector leaves out the matrix offset, so a translation moves only
        /// the origin, while the direction can still be rotated, scaled or skewed.
        /// </summary>
        public Ray Transform(System.Windows.Media.Matrix matrix) => new(matrix.Transform(_origin), matrix.Transform(_direction));

        public Point Evaluate(double t) => new(_origin.X + _direction.X * t, _origin.Y + _direction.Y * t);

        /// <summary>
        /// Writes each ray as the line d.Y·x − d.X·y = constant and solves both lines by Cramer's
        /// rule, with c11 as the determinant. The rays are treated as infinite lines, so the point
        /// may lie behind either origin. Example: origin (0,0) with direction (1,0) against origin
        /// (2,−1) with direction (0,1) gives c11 = 1, c2 = 0, ct2 = 2 and the point (2,0).
        /// </summary>
        public Point IntersectWithRay(Ray ray)
        {
            double c11 = ray.Direction.Y * _direction.X - _direction.Y * ray.Direction.X;
            double c2 = _direction.Y * _origin.X - _direction.X * _origin.Y;

            double detinv2 = 1.0 / c11;
            double ct2 = ray.Direction.Y * ray.Origin.X - ray.Direction.X * ray.Origin.Y;
            double x2 = (_direction.X * ct2 - ray.Direction.X * c2) * detinv2;
            double y2 = (_direction.Y * ct2 - ray.Direction.Y * c2) * detinv2;
            return new Point(x2, y2);
        }
    }
}
