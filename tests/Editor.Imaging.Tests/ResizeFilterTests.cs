/*
 * Checks LanczosResizeFilter. It tests the kernel's value at whole offsets, then runs Resize on
 * small greyscale ramps, shrinking by half and doubling, and checks the output pixels.
 */
using Calretec.Imaging.Filters.ResizeFiltering;
using Calretec.Imaging.Primitives;
using Xunit;

namespace Editor.Imaging.Tests;

public class ResizeFilterTests
{
    [Fact]
    public void LanczosKernelIsOneAtCentreAndZeroAtWholeOffsets()
    {
        var filter = new LanczosResizeFilter(3f);
        // With a = 3 the kernel is sinc(x)·sinc(x/3), which is 1 at 0 and 0 at every other
        // integer.
        Assert.Equal(1.0, filter.GetValue(0.0), 6);
        Assert.Equal(0.0, filter.GetValue(1.0), 6);
        Assert.Equal(0.0, filter.GetValue(2.0), 6);
    }

    [Fact]
    public void DownscalingARampAveragesNeighbouringColumnsInOrder()
    {
        // Shrinking needs the intermediate image to be as tall as the source.
        var pixels = new Float3[8 * 4];
        for (int i = 0; i < pixels.Length; i++)
        {
            // Every row holds the same ramp, column c holding c/7, from 0 on the left to 1 on the
            // right.
            float v = (i % 8) / 7f;
            pixels[i] = new Float3(v, v, v);
        }
        var source = new BitmapData(pixels, 8, 4);

        BitmapData result = new LanczosResizeFilter(3f).Resize(source, 0.5);

        Assert.Equal(4, result.Width);
        Assert.Equal(2, result.Height);
        for (int x = 0; x < 4; x++)
        {
            // Each output column stands over source columns 2x and 2x+1, whose mean is (4x+1)/14.
            Assert.InRange(result.Pixels[x].B, (4 * x + 1) / 14f - 0.06f, (4 * x + 1) / 14f + 0.06f);
            // Pixels are stored row by row with width 4, so index 4 + x is the same column one row
            // down; identical source rows must give identical output rows.
            Assert.Equal(result.Pixels[x].B, result.Pixels[4 + x].B, 4);
        }
    }

    [Fact]
    public void UpscalingInterpolatesBetweenColumns()
    {
        var pixels = new Float3[] { new Float3(0f, 0f, 0f), new Float3(1f, 1f, 1f) };
        var source = new BitmapData(pixels, 2, 1);

        BitmapData result = new LanczosResizeFilter(3f).Resize(source, 2.0);

        Assert.Equal(4, result.Width);
        // The ends stay in order and the middle pair does not fall, as expected of an
        // interpolation from black to white.
        Assert.True(result.Pixels[0].B < result.Pixels[3].B);
        Assert.True(result.Pixels[1].B <= result.Pixels[2].B);
    }
}
