/*
 * Holds a parametric mask input together with a dng_1d_table curve, both set only in the
 * constructor and exposed through read-only properties.
 */
namespace Calretec.Imaging.BitmapSources
{
    public class CurveMaskModel : AdjustmentsLayerModel
    {
        private dng_1d_table _curveTable;
        private ParametricMaskInput _input;

        public CurveMaskModel(ParametricMaskInput input, dng_1d_table table)
        {
            _input = input;
            _curveTable = table;
        }

        public ParametricMaskInput Input => _input;

        public dng_1d_table Table => _curveTable;
    }
}
