/*
 * Gives a circular tilt-shift mask value: 0 within the inner radius, 1 at or beyond the outer
 * radius, and a linear ramp in between.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace Calretec.Imaging.BitmapSources
{
    public sealed class RadialTiltShiftMask : MaskEvaluator
    {
        private Point _center;
        private double _outerRadius;
        private double _innerRadius;
        private double _farInv;

        public RadialTiltShiftMask(Point center, double radius, double feather)
        {
            _center = center;
            _outerRadius = radius;
            _innerRadius = radius * (1.0 - feather);
            // For radius 100 and feather 0.2 the inner radius is 80, so r = 90 gives 0.5. With
            // feather 0 this value is infinite, but the two range checks then leave no case that
            // uses it.
            _farInv = 1.0 / (_outerRadius - _innerRadius);
        }

        public override float Evaluate(double x, double y)
        {
            var r = _center.Distance(new Point(x, y));
            if (r >= _outerRadius)
            {
                return 1f;
            }
            else if (r <= _innerRadius)
            {
                return 0f;
            }
            else
            {
                return (float)((r - _innerRadius) * _farInv);
            }
        }
    }
}
