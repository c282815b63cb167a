using System;

namespace Calretec.Imaging.Filters.ResizeFiltering
{
    /// <summary>
    /// Defines a Cosine Resize Filter.
    /// </summary>
    public sealed class CosineResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Initialize the CosineResizeFilter class.
        /// </summary>
        public CosineResizeFilter()
        {
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>The value.</returns>
        public override double GetValue(double x)
        {
            // Zero outside [-1, 1], which matches DefaultRadius.
            if (x < -1 || x > 1)
            {
                return 0;
            }
            // 1 at the center, falling smoothly to 0 at ±1, with 0.5 at ±0.5.
            return (Math.Cos(x*Math.PI) + 1) / 2;
        }

        /// <summary>
        /// Gets the default radius.
        /// </summary>
        public override double DefaultRadius
        {
            get
            {
                return 1;
            }
        }
    }
}
