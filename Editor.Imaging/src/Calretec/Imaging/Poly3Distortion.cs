/*
 * Moves a point radially away from or toward _center by the factor 1 + a * r², where r is the
 * point's distance from _center scaled by _normScale.
 */
using System.Windows;

namespace Calretec.Imaging
{
    public class Poly3Distortion : Distortion
    {
        public Poly3Distortion(Size imageSize, double a)
            : base(imageSize, a, 0, 0)
        {
        }

        /// <summary>
        /// 座標変換
        /// </summary>
        /// <param name="point">idealの座標</param>
        /// <returns>distortedの座標</returns>
        public override Point Transform(Point point)
        {
            var v = (point - _center);
            var r = v.Length * _normScale; // normalized radius
            if (r == 0)
            {
                return point;
            }

            var rr = r * r;

            // factor / r equals 1 + _a * rr, so _a = 0.1 and r = 0.5 scale the offset by 1.025
            // before _unnormScale.
            var factor = r * (1 + _a * rr);
            return _center + v * (factor / r * _unnormScale);
        }
    }
}
