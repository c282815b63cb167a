/*
 * Checks tone-curve pieces: a 1-D lookup table filled from a function, an ICC parametric curve
 * compared with the sRGB decode, and one cubic spline segment.
 */
using Calretec.Imaging;
using Xunit;

namespace Editor.Imaging.Tests;

public class ToneCurveTests
{
    [Fact]
    public void TableInterpolatesTheFunctionItWasBuiltFrom()
    {
        using var table = new dng_1d_table(1024);
        table.Initialize(new dng_parametric_curve_type_0(2.0f));

        // The type 0 curve with parameter 2 is x², so 0.5 gives 0.25.
        Assert.Equal(0.25f, table.Interpolate(0.5f), 3);
        Assert.Equal(1.0f, table.Interpolate(1.0f), 3);
    }

    [Fact]
    public void ParametricCurveType3MatchesTheSrgbDecodeCurve()
    {
        // ICC parametric type 3 with the sRGB parameters.
        var curve = new dng_parametric_curve_type_3(new[] { 2.4f, 1f / 1.055f, 0.055f / 1.055f, 1f / 12.92f, 0.04045f });
        var srgb = dng_function_GammaEncode_sRGB.Instance;

        foreach (double x in new[] { 0.01, 0.2, 0.5, 0.9 })
            Assert.Equal(srgb.EvaluateInverse(x), curve.Evaluate(x), 4);
    }

    [Fact]
    public void SplineSegmentHitsItsKnots()
    {
        Assert.Equal(0.0, dng_spline_solver.EvaluateSplineSegment(0.0, 0.0, 0.0, 1.0, 1.0, 1.0, 1.0), 9);
        Assert.Equal(1.0, dng_spline_solver.EvaluateSplineSegment(1.0, 0.0, 0.0, 1.0, 1.0, 1.0, 1.0), 9);
        // Both knots lie on y = x with a slope of 1 at each, so the segment is that line and 0.5
        // maps to 0.5.
        Assert.Equal(0.5, dng_spline_solver.EvaluateSplineSegment(0.5, 0.0, 0.0, 1.0, 1.0, 1.0, 1.0), 9);
    }
}
