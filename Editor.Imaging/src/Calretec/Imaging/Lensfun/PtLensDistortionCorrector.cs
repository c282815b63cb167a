/*
 * Undistorts a point by scaling both coordinates by a·r³ + b·r² + c·r + d, where r is the distance
 * from the origin and d = 1 − a − b − c.
 */
using System;

namespace Calretec.Imaging.Lensfun
{
    public sealed class PtLensDistortionCorrector : DistortionCorrector
    {
        private readonly float _a;
        private readonly float _b;
        private readonly float _c;
        private readonly float _d;

        public PtLensDistortionCorrector(float a, float b, float c) 
        {
            _a = a;
            _b = b;
            _c = c;
            // Choosing d this way makes the factor exactly 1 at r = 1. For example, a = 0.01, b =
            // −0.02 and c = 0 give d = 1.01 and a factor of 1.00625 at r = 0.5.
            _d = 1 - a - b - c;
        }

        public override void Undistort(ref float x, ref float y)
        {
            float r2 = x * x + y * y;
            float r = (float)Math.Sqrt(r2);
            float factor = (float)(_a * r2 * r + _b * r2 + _c * r) + _d;
            x = x * factor;
            y = y * factor;
        }

        public override DistortionModel Model
        {
            get { return DistortionModel.PtLens; }
        }

        public override float[] Params
        {
            get { return new[] { _a, _b, _c }; }
        }
    }
}
