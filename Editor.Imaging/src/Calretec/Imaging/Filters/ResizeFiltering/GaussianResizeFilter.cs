namespace Calretec.Imaging.Filters.ResizeFiltering;

/// <summary>
/// A Gaussian resizing filter.
/// </summary>
public sealed class GaussianResizeFilter : ResizeFilterBase
{
    /// <summary>
    /// Construcs a new <see cref="GaussianResizeFilter" />.
    /// </summary>
    public GaussianResizeFilter() { }

    public override double GetValue( double x )
    {
        if( x < 0 )
            x = -x;
        // Distances at or beyond the radius get zero weight. This keeps the window argument below
        // within [0, 1).
        if( x >= DefaultRadius )
            return 0.0;

        // A bell curve scaled by a constant and tapered by a window stretched over 1.25. At x=0
        // the weight is SqrtOneOverPi.
        return ResizeFilterBase.Clean(
            Math.Exp( -2d * x * x )
            * GaussianResizeFilter.SqrtOneOverPi
            * ResizeFilterBase.BlackmanExactWindow( x / DefaultRadius ) );
    }

    private static readonly double SqrtOneOverPi = Math.Sqrt( 0.3183098861837907 );

    public override double DefaultRadius => 1.25;
}
