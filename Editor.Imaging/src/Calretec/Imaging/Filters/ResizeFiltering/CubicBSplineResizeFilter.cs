using System;

namespace Calretec.Imaging.Filters.ResizeFiltering
{
    /// <summary>
    /// Defines a CubicBSpline Resize Filter.
    /// </summary>
    public sealed class CubicBSplineResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Initialize the CubicBSplineResizeFilter class.
        /// </summary>
        public CubicBSplineResizeFilter()
        {
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>The value.</returns>
        public override double GetValue(double x)
        {
            // Only |x| is evaluated because the kernel is symmetric.
            if (x < 0)
            {
                x = -x;
            }

            if (x < 1)
            {
                var xx = x * x;
                // 2/3 at 0 and 1/6 at 1. The outer piece also gives 1/6 at 1.
                return 0.5 * xx * x - xx + 2.0 / 3.0;
            }
            // Zero from the radius of 2 outwards, which matches DefaultRadius.
            if (x >= 2)
            {
                return 0;
            }

            return Math.Pow(2 - x, 3) / 6;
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
