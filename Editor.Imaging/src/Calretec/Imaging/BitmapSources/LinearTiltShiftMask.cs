/*
 * Gives a mask weight from how far a point lies along the start–end axis, measured from the
 * segment's midpoint. The weight is 0 within _topDistance, 1 beyond _bottomDistance, and ramps
 * linearly in between. For example, with start (0,0), end (0,100) and midPoint 0.5, the bounds are
 * 50 and 25; y = 90 lies 40 away, giving (40−25)/25 = 0.6.
 */
using System.Windows;

namespace Calretec.Imaging.BitmapSources;

public sealed class LinearTiltShiftMask : MaskEvaluator
{
  internal Point _startPoint, _endPoint;
  internal double _midPoint;

  internal Point _midPointLine;
  internal Vector _normalNormalized;

  internal double _bottomDistance;
  internal double _topDistance;
  internal double _widthInverse;

  public LinearTiltShiftMask(Point startPoint, Point endPoint, double midPoint)
  {
    _startPoint = startPoint;
    _endPoint = endPoint;
    _midPoint = midPoint;

    _midPointLine = startPoint.Midpoint(endPoint);
    _normalNormalized = startPoint - _midPointLine;
    _normalNormalized.Normalize();

    _bottomDistance = startPoint.Distance(_midPointLine);
    _topDistance = _bottomDistance * midPoint;
    // With midPoint 1 the divisor is zero and the result is infinite, but Evaluate then never
    // reaches the ramp, because every distance is either at least the bottom or at most the top.
    _widthInverse = 1 / (_bottomDistance - _topDistance);
  }

  public override float Evaluate(double x, double y)
  {
    double distance = (new Point(x, y) - _midPointLine).Dot(_normalNormalized).Abs();

    if (distance >= _bottomDistance)
    {
      return 1;
    }

    if (distance <= _topDistance)
    {
      return 0;
    }

    return (float)((distance - _topDistance) * _widthInverse);
  }
}
