namespace Calretec.Imaging.Filters.ResizeFiltering;

/// <summary>
/// The cubic convolution interpolation method determines the value of a
/// surface at a measure point using values of the surface around that measure
/// point. The cubic convolution method employs a cubic function to determine
/// the coefficient values.
/// </summary>
public sealed class CubicConvolutionResizeFilter : ResizeFilterBase
{
    /// <summary>
    /// Creates a new instance of the <see cref="CubicConvolutionResizeFilter" />.
    /// </summary>
    public CubicConvolutionResizeFilter() { }

    /// <summary>
    /// Gets the weight of the pixel at the specified point.
    /// </summary>
    /// <param name="x">
    /// The location at which this function should be evaulated.
    /// </param>
    /// <returns>The weight of the pixel at the specified point.</returns>
    public override double GetValue( double x )
    {
        // The curve is symmetric, so only the distance from the sample point matters.
        if( x < 0 )
            x = -x;

        var x2 = x * x;
        // Each piece meets its neighbour at zero on the integers: x=0 gives 1, while x=1, x=2 and
        // x=3 all give 0, so the curve has no jumps.
        if( x <= 1d )
            return 1.3333333333333333d * x2 * x - 2.3333333333333335d * x2 + 1d;
        if( x <= 2d )
            return -0.5833333333333334d * x2 * x + 3d * x2 - 4.916666666666667d * x + 2.5d;
        // Anything past 3 has no weight, which matches DefaultRadius. Exactly 3 falls through to
        // the last piece and still gives 0.
        if( x > 3 )
            return 0;

        return 0.08333333333333333d * x2 * x - 0.6666666666666666d * x2 + 1.75d * x - 1.5d;
    }

    public override double DefaultRadius => 3d;
}
