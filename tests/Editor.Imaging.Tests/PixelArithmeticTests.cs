/*
 * Checks PixelRgba64 and PixelRgba128i arithmetic at the top of the 16-bit range, where channel
 * products pass int.MaxValue, and that a red Float3 keeps its channels both as a packed int and
 * when copied into a float4 buffer.
 */
using System;
using Calretec.Imaging.Primitives;
using Xunit;

namespace Editor.Imaging.Tests;

public class PixelArithmeticTests
{
    [Fact]
    public void MultiplyingBrightRgba64PixelsDoesNotWrapNegative()
    {
        PixelRgba64 white = PixelRgba64.White;
        var bright = new PixelRgba64(50000, 47000, 65535);

        // 50000 × 65535 = 3,276,750,000, above int.MaxValue, would turn negative in a 32-bit
        // signed product.
        PixelRgba128i product = white * bright;

        Assert.True(product.R > 0 && product.G > 0 && product.B > 0);
        Assert.Equal(white, (PixelRgba64)(white * white));
        Assert.Equal(white, (PixelRgba64)PixelRgba64.Multiply(white, white));
        Assert.Equal(60000, (new PixelRgba64(300) * new PixelRgba64(200)).R);
    }

    [Fact]
    public void ScalingBrightPixelsKeepsTheirValue()
    {
        PixelRgba64 white = PixelRgba64.White;

        Assert.Equal(white, (PixelRgba64)PixelRgba64.MulDiv(white, 65535, 65535));
        // 60000 × 40000 = 2,400,000,000 passes int.MaxValue before the division by 60000 gives
        // 40000.
        Assert.Equal(40000, PixelRgba64.MulDiv(new PixelRgba64(60000), 40000, 60000).R);
        Assert.Equal(white, (PixelRgba64)PixelRgba64.Multiply(white, (ushort)65535));
        Assert.Equal(white, (PixelRgba64)(PixelRgba128i.White * PixelRgba128i.White));
        Assert.True(PixelRgba128i.Multiply(PixelRgba128i.White, PixelRgba128i.White).R > 0);
    }

    [Fact]
    public unsafe void RedFloat3StaysRedInIntAndInFloatRgbaPixels()
    {
        // Float3(r, g, b) is how CreateFromBitmapSource takes a float RGBA pixel.
        var red = new Float3(1f, 0f, 0f);

        // unchecked is needed because 0xFFFF0000 does not fit a positive int.
        Assert.Equal(unchecked((int)0xFFFF0000), red.ToInt());
        Assert.Equal(1f, red.R);

        var buffer = new float4[1];
        fixed (float4* p = buffer)
        {
            new BitmapData(new[] { red }, 1, 1).CopyTo((IntPtr)p, sizeof(float4), sizeof(float4));
        }
        // Red lands in X while Z stays zero, so the copy does not swap red and blue.
        Assert.Equal(1f, buffer[0].X);
        Assert.Equal(0f, buffer[0].Z);
    }
}
