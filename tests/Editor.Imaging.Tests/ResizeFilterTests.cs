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
        Assert.Equal(1.0, filter.GetValue(0.0), 6);
        Assert.Equal(0.0, filter.GetValue(1.0), 6);
        Assert.Equal(0.0, filter.GetValue(2.0), 6);
    }

    [Fact]
    public void DownscalingKeepsAFlatImageFlat()
    {
        // Shrinking needs the intermediate image to be as tall as the source.
        var pixels = new Float3[6 * 4];
        for (int i = 0; i < pixels.Length; i++)
            pixels[i] = new Float3(0.2f, 0.4f, 0.6f);
        var source = new BitmapData(pixels, 6, 4);

        BitmapData result = new LanczosResizeFilter(3f).Resize(source, 0.5);

        Assert.Equal(3, result.Width);
        Assert.Equal(2, result.Height);
        foreach (Float3 p in result.Pixels)
        {
            Assert.InRange(p.B, 0.19f, 0.21f);
            Assert.InRange(p.G, 0.39f, 0.41f);
            Assert.InRange(p.R, 0.59f, 0.61f);
        }
    }

    [Fact]
    public void UpscalingInterpolatesBetweenColumns()
    {
        var pixels = new Float3[] { new Float3(0f, 0f, 0f), new Float3(1f, 1f, 1f) };
        var source = new BitmapData(pixels, 2, 1);

        BitmapData result = new LanczosResizeFilter(3f).Resize(source, 2.0);

        Assert.Equal(4, result.Width);
        Assert.True(result.Pixels[0].B < result.Pixels[3].B);
        Assert.True(result.Pixels[1].B <= result.Pixels[2].B);
    }
}
