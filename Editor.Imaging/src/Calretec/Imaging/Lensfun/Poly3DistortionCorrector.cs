/*
 * Undistorts a point by scaling both coordinates by (1 − k1) + k1·r², where r² = x² + y², so
 * points at r² = 1 stay put.
 */
namespace Calretec.Imaging.Lensfun
{
    public sealed class Poly3DistortionCorrector : DistortionCorrector
    {
        private readonly float _k1;
        private readonly float _coeff;

        public Poly3DistortionCorrector(float k1)
        {
            _k1 = k1;
            _coeff = (1 - k1);
        }

        public override void Undistort(ref float x, ref float y)
        {
            // Example: k1 = 0.1 at (0.5, 0) gives a factor of 0.9 + 0.025 = 0.925, which moves x
            // to 0.4625.
            var factor = _coeff + (_k1 * ((x * x) + (y * y)));
            x = x * factor;
            y = y * factor;
        }

        public override DistortionModel Model
        {
            get { return DistortionModel.Poly3; }
        }

        public override float[] Params
        {
            get { return new[] {_k1}; }
        }
    }
}
