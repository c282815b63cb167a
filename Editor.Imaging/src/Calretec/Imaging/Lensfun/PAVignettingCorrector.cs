/*
 * Models vignetting as a brightness factor 1 + k1·r² + k2·r⁴ + k3·r⁶, with r² = x² + y² and the
 * coefficients fixed at construction.
 */
namespace Calretec.Imaging.Lensfun
{
    public sealed class PAVignettingCorrector : VignettingCorrector
    {
        private readonly float _k1;
        private readonly float _k2;
        private readonly float _k3;

        public PAVignettingCorrector(float k1, float k2, float k3)
        {
            _k1 = k1;
            _k2 = k2;
            _k3 = k3;
        }

        public float K1
        {
            get
            {
                return _k1;
            }
        }

        public float K2
        {
            get
            {
                return _k2;
            }
        }

        public float K3
        {
            get
            {
                return _k3;
            }
        }

        public override float GetBrightness(float x, float y)
        {
            // Example: k1 = −0.3 and k2 = k3 = 0 at (0.5, 0.5) give r² = 0.5 and a brightness of
            // 0.85; at the origin the factor is 1 for any coefficients.
            float rs = x * x + y * y;
            float rq = rs * rs; 
            float r6 = rq * rs;
            return (float)(1.0 + _k1 * rs + _k2 * rq + _k3 * r6);
        }
    }
}
