namespace Calretec.Imaging.Filters.ResizeFiltering
{
    /// <summary>
    /// Defines B-spline filtering methods.
    /// </summary>
    public sealed class BSplineResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Initialize the BSplineResizeFilter class.
        /// </summary>
        public BSplineResizeFilter()
        {
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>The value.</returns>
        public override double GetValue(double x)
        {
            // The kernel is symmetric, so only |x| is evaluated.
            if (x < 0)
            {
                x = -x;
            }

            // Both pieces give 1/6 at x = 1, so the curve is continuous. The peak at 0 is 2/3.
            if (x < 1)
            {
                var xx = x * x;
                return 0.5 * xx * x - xx + 2.0 / 3.0;
            }

            if (x >= 2)
            {
                return 0;
            }
            // This piece reaches 0 at x = 2, which matches DefaultRadius.
            x = 2 - x;
            return 1.0 / 6.0 * x * x * x;
        }

        /// <summary>
        /// Gets the default radius.
        /// </summary>
        public override double DefaultRadius
        {
            get
            {
                return 2;
            }
        }
    }
}
