namespace Calretec.Imaging.Filters.ResizeFiltering
{
    /// <summary>
    /// Defines a CatmullRom Resize Filter.
    /// </summary>
    public sealed class CatmullRomResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Initialize the CatmullRomResizeFilter class.
        /// </summary>
        public CatmullRomResizeFilter()
        {
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>The value.</returns>
        public override double GetValue(double x)
        {
            // xx is taken before the sign flip; squaring makes that harmless, while the cubic
            // terms use |x|.
            var xx = x * x;
            if (x < 0)
            {
                x = -x;
            }

            if (x <= 1)
            {
                // 1 at x = 0 and 0 at x = 1, so the kernel passes through the original samples.
                return 1.5 * xx * x - 2.5 * xx + 1;
            }
            if (x > 2)
            {
                return 0;
            }

            // At x = 2 this gives -4 + 10 - 8 + 2 = 0, which matches DefaultRadius.
            return -0.5 * xx * x + 2.5 * xx - 4 * x + 2;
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
