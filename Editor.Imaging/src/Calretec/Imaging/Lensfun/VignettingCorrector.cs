/*
 * Base type whose GetBrightness returns a model's brightness factor at a point.
 */
namespace Calretec.Imaging.Lensfun
{
    public abstract class VignettingCorrector
    {
        public abstract float GetBrightness(float x, float y);
    }
}
