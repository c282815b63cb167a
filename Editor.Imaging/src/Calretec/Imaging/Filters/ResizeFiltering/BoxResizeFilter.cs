namespace Calretec.Imaging.Filters.ResizeFiltering
{
    /// <summary>
    /// Defines a Box Resize Filter.
    /// </summary>
    public sealed class BoxResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Initialize the BoxResizeFilter class.
        /// </summary>
        public BoxResizeFilter()
        {
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>The value.</returns>
        public override double GetValue(double x)
        {
            // The half-open interval gives a point exactly between two samples to only one of
            // them. The total weight is 1.
            if (x >= -0.5 && x < 0.5)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Gets the default radius.
        /// </summary>
        public override double DefaultRadius
        {
            get
            {
                return 0.5;
            }
        }
    }
}
