/*
 * A mask evaluator that returns the same value at every point, narrowed once from double to float
 * at construction.
 */
namespace Calretec.Imaging.BitmapSources
{
    public sealed class ConstantMask : MaskEvaluator
    {
        private float _value;

        public ConstantMask(double value)
        {
            _value = (float)value;
        }

        public override float Evaluate(double x, double y)
        {
            return _value;
        }
    }
}
