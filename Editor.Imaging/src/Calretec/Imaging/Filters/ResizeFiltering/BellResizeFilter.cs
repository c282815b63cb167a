namespace Calretec.Imaging.Filters.ResizeFiltering
{
    /// <summary>
    /// Defines a Bell Resize Filter.
    /// </summary>
    public sealed class BellResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Initialize the BellResizeFilter class.
        /// </summary>
        public BellResizeFilter()
        {
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>The value.</returns>
        public override double GetValue(double x)
        {
            // Symmetric kernel: only |x| matters.
            if (x < 0)
            {
                x = -x;
            }

            // 0.75 at the center. At x = 0.5 both pieces give 0.5.
            if (x < 0.5)
            {
                return 3d/4d - x * x;
            }

            if (x >= 1.5)
            {
                return 0;
            }

            // Shifted so the outer piece is 0 at 1.5, which matches DefaultRadius.
            x = x - 1.5;
            return 0.5 * x * x;
        }

        /// <summary>
        /// Gets the default radius.
        /// </summary>
        public override double DefaultRadius
        {
            get
            {
                return 1.5;
            }
        }
    }
}
