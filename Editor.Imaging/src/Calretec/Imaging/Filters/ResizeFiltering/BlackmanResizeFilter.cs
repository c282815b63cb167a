namespace Calretec.Imaging.Filters.ResizeFiltering
{
    /// <summary>
    /// Defines a Blackman Resize Filter.
    /// </summary>
    public sealed class BlackmanResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Initialize the BlackmanResizeFilter class.
        /// </summary>
        public BlackmanResizeFilter()
        {
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>The value.</returns>
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            // Zero beyond the radius of 3, so the window argument below stays in 0..1.
            if (x >= 3)
            {
                return 0;
            }

            // Sinc tapered by a window spread over the full radius via x/3.
            return Clean(Sinc(x) * BlackmanExactWindow(x / 3));
        }

        /// <summary>
        /// Gets the default radius.
        /// </summary>
        public override double DefaultRadius
        {
            get
            {
                return 3;
            }
        }
    }
}
