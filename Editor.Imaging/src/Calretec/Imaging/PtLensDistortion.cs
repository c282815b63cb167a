/*
 * Moves a point along its radial line from the center, by a cubic polynomial of its normalized
 * radius.
 */
using System.Windows;

namespace Calretec.Imaging
{
    /// <summary>
    /// PTLens style radial distortion correction.
    /// </summary>
    public class PtLensDistortion : Distortion
    {
        public PtLensDistortion(Size imageSize, double a, double b, double c) : base(imageSize, a, b, c)
        {
        }
        public override Point Transform(Point point)
        {
            Vector v = point - _center;
            double d = v.Length * _normScale;
            // A zero radius returns the point as is, which also keeps d2 / d from dividing by
            // zero.
            if (d == 0)
                return point;
            double dd = d * d;
            double ddd = dd * d;
            // With a = 0, b = 0, c = 0.1 and d = 0.5: d2 = 0.5 × 1.05 = 0.525, so the offset grows
            // by 1.05 before _unnormScale.
            double d2 = d * (_a * ddd + _b * dd + _c * d + 1);
            return _center + v * (d2 / d * _unnormScale);
        }
    }
}
