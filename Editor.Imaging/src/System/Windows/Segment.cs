/*
 * Represents a 2D line segment between two points, with value equality, invariant-culture parsing
 * and a test for where it meets another segment. IntersectWithSegment uses IsIntersecting, which
 * returns the intersection parameter along each segment, and rebuilds the point from this
 * segment's start and direction. Touching at an endpoint counts as an intersection. Parallel or
 * near-parallel segments never intersect here, even when they are collinear and overlap.
 */
using System;
using System.Globalization;

namespace System.Windows
{
    public partial struct Segment : IFormattable
    {
        internal Point   _start;
        internal Point   _end;

        public Segment(Point start, Point end)
        {
            _start = start;
            _end = end;
        }

        public Segment(double startX, double startY, double endX, double endY):
            this (new Point(startX, startY), new Point(endX, endY))
        {
            
        }

        public Point Start
        {
            get => _start;
            set => _start = value;
        }

        public Point End
        {
            get => _end;
            set => _end = value;
        }
        
        public static bool operator == (Segment segment1, Segment segment2) => 
            segment1.Start == segment2.Start && segment1.End == segment2.End;
        public static bool operator != (Segment segment1, Segment segment2) => !(segment1 == segment2);

        public static bool Equals(Segment segment1, Segment segment2) => segment1.Start.Equals(segment2.Start) ? 
            segment1.End.Equals(segment2.End) : false;

        public override bool Equals(object? o) => !(o == null || !(o is Segment)) && Equals(this, (Segment)o);

        public bool Equals(Segment value) => Equals(this, value);

        public override int GetHashCode() => Start.GetHashCode() ^ End.GetHashCode();

        /// <summary>
        /// Reads start X, start Y, end X and end Y, in that order, with the invariant culture.
        /// </summary>
        public static Segment Parse (string source)
        {
            IFormatProvider cultureInfo = CultureInfo.InvariantCulture;
            TokenizerHelper helper = new (source, cultureInfo);
            Segment result = new (Convert.ToDouble(helper.NextTokenRequired(), cultureInfo),
                Convert.ToDouble(helper.NextTokenRequired(), cultureInfo),
                Convert.ToDouble(helper.NextTokenRequired(), cultureInfo),
                Convert.ToDouble(helper.NextTokenRequired(), cultureInfo));
            helper.LastTokenRequired();
            return result;
        }

        public override string ToString() => ConvertToString (null, null);

        public string ToString(IFormatProvider provider) => ConvertToString (null, provider);

        string IFormattable.ToString(string format, IFormatProvider provider) => ConvertToString (format, provider);

        /// <summary>
        /// Returns null when the segments miss; otherwise returns Start + (End − Start) × lambda1,
        /// where lambda1 is the fraction in [0, 1] along this segment.
        /// </summary>
        public Point? IntersectWithSegment(Segment segment)
        {
            Point? result = null;

            if (IsIntersecting(segment.Start, segment.End, out double lambda1, out _))
                result = Start + (End - Start) * lambda1;

            return result;
        }
        
        // Determines whether the two segments intersect
        private bool IsIntersecting (Point first, Point second, out double lambda1, out double lambda2)
        {
            // This value is the negation of PerpDot(P, Q). When IsClose judges it zero the
            // directions are parallel, and the method returns before the divisions below.
            double Determinant = (End.Y - Start.Y) * (second.X - first.X) - (second.Y - first.Y) * (End.X -
                Start.X);

            lambda1 = lambda2 = 0.0;

            if (Determinant.IsClose(0.0))
                return false;

            Vector P = second - first;
            Vector Q = End - Start;
            Vector V = Start - first;

            // PerpDot is the negated cross product. The sign branches check that each ratio lies
            // in [0, 1] without dividing first. Example: this segment (0,0)–(2,2) against
            // (0,2)–(2,0) gives V = (0, −2), perpDotQV = −4, perpDotPQ = −8 and perpDotVP = −4, so
            // both lambdas are 0.5 and the point is (1, 1).
            double perpDotQV = VectorExtensions.PerpDot(V, P);
            double perpDotPQ = VectorExtensions.PerpDot(P, Q);

            // Check whether the intersection point is on Segment Q
            if (perpDotPQ > 0)
            {
                if (perpDotQV < 0 || perpDotQV > perpDotPQ)
                    return false;
            } 
            else if (perpDotQV > 0 || perpDotQV < perpDotPQ)
                return false;

            double perpDotVP = VectorExtensions.PerpDot(V, Q);

            // Check whether the intersection point is on Segment P
            if (perpDotPQ > 0)
            {
                if (perpDotVP < 0 || perpDotVP > perpDotPQ)
                    return false;
            } 
            else if (perpDotVP > 0 || perpDotVP < perpDotPQ)
                return false;

            // lambda1 is measured along this segment and lambda2 along the argument segment.
            lambda1 = perpDotQV / perpDotPQ;
            lambda2 = perpDotVP / perpDotPQ;
            return true;
        }

        public static explicit operator Line(Segment segment) => new (segment._start, segment._end);
    }
}
