using System;
using System.Windows;
using System.Xaml;
using Calretec.Imaging.Helpers;
using Newtonsoft.Json;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Gradient mask model. Evaluate returns a weight in [0,1] for a point, measured by its signed
    /// distance along the start-to-end direction.
    /// </summary>
    public class GraduatedFilterModel : AdjustmentsLayerModel
    {
        public GraduatedFilterModel(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            // These radii reflect the points at construction time. Every branch of Evaluate,
            // including the linear one, works from the live points.
            _fullEffectRadius = (float)StartPoint.Distance(EndPoint);
            _falloffRadius = _fullEffectRadius * (float)_midPoint;
        }

        public Point StartPoint
        {
            get
            {
                return _startPoint;
            }
            set
            {
                _startPoint = value;
            }
        }
        public Point EndPoint
        {
            get
            {
                return _endPoint;
            }
            set
            {
                _endPoint = value;
            }
        }
        public double MidPoint
        {
            get
            {
                return _midPoint;
            }
            set
            {
                _midPoint = value;
            }
        }
        public GraduatedFilterType FilterType
        {
            get
            {
                return _filterType;
            }
            set
            {
                _filterType = value;
            }
        }

        /// <summary>
        /// If the start and end points coincide, dir has zero length and the mask has no effect.
        /// </summary>
        public new double Evaluate(Point point)
        {
            var dir = EndPoint - StartPoint;
            if (dir.LengthSquared == 0)
            {
                return !_invertMask ? 0d : 1d;
            }
            dir.Normalize();

            // Vector parameters, naturally from zero to one,
            // define location to start and stop this effect.
            //                _falloffRadious
            //    |                          |
            // 0---------------|------------------------1
            //                                         _fullEffectRadious
            var maskValue = 0d;
            switch (FilterType)
            {
                case GraduatedFilterType.Reversed:
                    {
                        // Reversed peaks at 1 on the line through mid and falls linearly to 0 at
                        // the start point on one side and at the end point on the other. For
                        // example, with a length of 100 and a midpoint of 0.5, a point 25 units
                        // toward the end gets 0.5.
                        var mid = StartPoint.Lerp(EndPoint, _midPoint);

                        // Between mid and end point
                        var ru = mid.Distance(EndPoint);

                        // Between mid and start point
                        var rd = mid.Distance(StartPoint);

                        // An outward of the line ray
                        var initial = new Plane(dir, mid).GetSignedDistanceFromPoint(point);
                        if (initial < 0)
                        {
                            // rd is zero when _midPoint is 0: the mask then steps straight to 0.
                            maskValue = initial < -rd || rd == 0 ? 0 : 1 - (-initial / rd);
                        }
                        else
                        {
                            maskValue = initial > ru ? 0 : 1 - (initial / ru);
                        }
                        break;
                    }
                case GraduatedFilterType.Dual:
                    {
                        // Dual is symmetric about the centre of the segment. It holds 1 within r2
                        // of the centre and fades to 0 at half the segment length. For example,
                        // with a length of 100 and a midpoint of 0.5, r2 is 25, so a distance of
                        // 37.5 gives 0.5.
                        var mid = StartPoint.Midpoint(EndPoint);

                        // Half width of the full effect band
                        var r2 = StartPoint.Lerp(mid, 1 - _midPoint).Distance(mid);

                        // Between mid and start point
                        var ru = mid.Distance(StartPoint);

                        // An outward of the line ray
                        var initial = Math.Abs(new Plane(dir, mid).GetSignedDistanceFromPoint(point));

                        if (initial <= r2)
                        {
                            maskValue = 1;
                        }
                        else
                        {
                            maskValue = initial >= ru ? 0 : 1 - (initial - r2) / (ru - r2);
                        }
                        break;
                    }
                default:
                    {
                        // In the linear case the weight is 0 behind the start point, reaches 0.5
                        // at the falloff radius and reaches 1 at the full-effect radius. Both
                        // pieces are linear. For example, with rmax of 100 and rmin of 50, a
                        // distance of 75 gives 0.75.
                        var rmax = (float)StartPoint.Distance(EndPoint);
                        var rmin = rmax * (float)_midPoint;

                        // An outward of the line ray
                        var initial = new Plane(dir, StartPoint).GetSignedDistanceFromPoint(point);

                        // From 0.5 to 0
                        if (initial <= 0)
                        {
                            maskValue = 0;
                        }
                        // From 0.5 to 1 
                        else if (initial >= rmax)
                        {
                            maskValue = 1;
                        }
                        // From .5+ to 0.5
                        else if (initial >= rmin)
                        {
                            maskValue = (initial - rmin) / (rmax - rmin) * 0.5 + 0.5;
                        }
                        // From 0 to .5-
                        else
                        {
                            maskValue = initial / rmin * 0.5;
                        }
                        break;
                    }
            }

            return !_invertMask ? maskValue : 1 - maskValue;
        }
        /// <summary>
        /// Reversed and Dual are never culled. Unless inverted, the linear mask affects a rect only
        /// when some corner lies on the positive side of the start plane, because the weight is 0
        /// everywhere behind it.
        /// </summary>
        public bool IntersectsWith(Rect bounds)
        {
            var dir = EndPoint - StartPoint;
            dir.Normalize();
            switch (FilterType)
            {
                case GraduatedFilterType.Reversed:
                case GraduatedFilterType.Dual:
                    return true;
                default:
                    if (_invertMask)
                        return true;
                    var plane = new Plane(dir, StartPoint);
                    // Exists higher than zero
                    return plane.GetSignedDistanceFromPoint(bounds.TopLeft) > 0 ||
                           plane.GetSignedDistanceFromPoint(bounds.TopRight) > 0 ||
                           plane.GetSignedDistanceFromPoint(bounds.BottomLeft) > 0 ||
                           plane.GetSignedDistanceFromPoint(bounds.BottomRight) > 0;
            }
        }

        private Point _startPoint;
        private Point _endPoint;
        private double _midPoint = 0.5;
        private GraduatedFilterType _filterType;
        private float _fullEffectRadius;
        private float _falloffRadius;
    }
}
