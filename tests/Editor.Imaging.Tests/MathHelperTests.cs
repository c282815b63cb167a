/*
 * Checks Rational.Parse with both separators and the precise Gaussian kernel.
 */
using System;
using Calretec.Imaging;
using Xunit;

namespace Editor.Imaging.Tests;

public class MathHelperTests
{
    [Fact]
    public void RationalParsesBothSeparators()
    {
        Assert.Equal(new Rational(3, 2), Rational.Parse("3/2"));
        Assert.Equal(new Rational(16, 9), Rational.Parse("16'9"));
    }

    [Fact]
    public void PreciseGaussianKernelSumsToOne()
    {
        float[] kernel = new Gaussian(1.5).KernelFloatPrecise(9);
        float sum = 0;
        foreach (float k in kernel)
            sum += k;
        Assert.Equal(1f, sum, 5);
        // The nine taps are symmetric about index 4, which holds the largest weight.
        Assert.Equal(kernel[0], kernel[8], 6);
        Assert.True(kernel[4] > kernel[3]);
    }
}
