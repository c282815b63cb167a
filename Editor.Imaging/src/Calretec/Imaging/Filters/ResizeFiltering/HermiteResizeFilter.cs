namespace Calretec.Imaging.Filters.ResizeFiltering;

/// <summary>
/// A Hermite resizing filter.
/// </summary>
public sealed class HermiteResizeFilter : ResizeFilterBase
{
    /// <summary>
    /// Construcs a new <see cref="HermiteResizeFilter" />.
    /// </summary>
    public HermiteResizeFilter() { }

    public override double GetValue( double x )
    {
        if( x < 0 )
            x = -x;
        // The curve only reaches one pixel each way, matching DefaultRadius.
        if( x >= 1 )
            return 0;

        // Smoothstep form 2x³−3x²+1. For example, x=0 gives 1, x=0.5 gives 0.5, and x=1 gives 0.
        return ( 2.0 * x - 3.0 ) * x * x + 1.0;
    }

    /// <summary>Gets the default filter radius.</summary>
    public override double DefaultRadius => 1d;
}
