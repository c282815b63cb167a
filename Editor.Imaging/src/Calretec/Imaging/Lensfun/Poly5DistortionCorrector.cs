/*
 * Undistorts a point by scaling both coordinates by 1 + k1·r² + k2·r⁴, with r² = x² + y², which
 * leaves the origin unmoved.
 */
namespace Calretec.Imaging.Lensfun
{
    public sealed class Poly5DistortionCorrector : DistortionCorrector
    {
        private readonly float _k1;
        private readonly float _k2;

        public Poly5DistortionCorrector(float k1, float k2)
        {
            _k1 = k1;
            _k2 = k2;
        }

        public override void Undistort(ref float x, ref float y)
        {
            float r2 = x * x + y * y;
            // Example: k1 = 0.1 and k2 = 0.01 at r² = 1 give a factor of 1.11.
            float factor = (float)(1 + _k1 * r2 + _k2 * r2 * r2);
            x = x * factor;
            y = y * factor;
        }

        public override DistortionModel Model
        {
            get { return DistortionModel.Poly5; }
        }

        public override float[] Params
        {
            get { return new[] { _k1, _k2 }; }
        }
    }
}
