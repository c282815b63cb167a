/*
 * Converts float linear RGB pixels from the chained source into 8-bit BGR or BGRA through a gamma
 * lookup table built once per type. CopyPixelsCore hands each request to ConvertPixels, which
 * pulls source rows in chunks via the base class into a temporary buffer, maps every channel to a
 * table index and writes one output pixel per source pixel with alpha set to the maximum byte.
 * Clones get their own line buffer of the same size.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Helpers;
using Calretec.Imaging.Memory;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources;
/// <summary>
/// Converts 128-bit float linear RGB to 8-bit BGR(A) through a 1024-step gamma table.
/// </summary>
public partial class sRBGBitmap : ChainedBitmap
{
    private static readonly byte[] gammaTable;
    private HGlobal lineBuffer;

    protected sRBGBitmap()
    {
    }

    static sRBGBitmap()
    {
        gammaTable = new byte[1024];
        // Index i stands for the linear value i / 1023, so index 0 maps 0 and index 1023 maps 1.0.
        for (int index = 0; index < 1024; ++index)
            gammaTable[index] = ColorHelper.ScRgbTosRgb(index / 1023f);
    }

    public sRBGBitmap(BitmapSource source)
        : base(source)
    {
        lineBuffer = new HGlobal(source.BufferStride(), 64);
        // Only float RGB formats work, because ConvertPixels reads PixelRgb128F.
        if (!(source.Format == PixelFormats.Rgba128Float) && !(source.Format == PixelFormats.Rgb128Float))
            throw new NotSupportedException();
    }

    public override PixelFormat Format
    {
        get
        {
            if (!Source.Format.HasAlpha())
                return PixelFormats.Bgr32;
            return PixelFormats.Bgra32;
        }
    }

    private unsafe void ConvertPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        // Both accepted formats use 16 bytes per pixel, so a 100-pixel-wide request gives a
        // 1600-byte shadow row.
        int shadowStride = sourceRect.Width * Source.Format.BytesPerPixel();
        // Reads the source in chunks of whole lines that fit MaxShadowBufferSize, at least one
        // line.
        int linesPerChunk = Math.Max(1, MaxShadowBufferSize / shadowStride);
        int cb = linesPerChunk * shadowStride;
        HGlobal hglobal = new HGlobal(cb, 64);
        IntPtr dangerousGetHandle = hglobal.DangerousGetHandle();
        int length = gammaTable.Length - 1;
        for (int y = 0; y < sourceRect.Height;)
        {
            // The last chunk can be shorter than linesPerChunk when the height is not a multiple
            // of it.
            int lines = Math.Min(linesPerChunk, sourceRect.Height - y);
            base.CopyPixelsCore(new Int32Rect(sourceRect.X, sourceRect.Y + y, sourceRect.Width, lines), dangerousGetHandle, cb, shadowStride);
            // y advances here rather than in the outer loop, so it counts output rows across
            // chunks while line restarts at 0 in each chunk.
            for (int line = 0; line < lines; ++line, ++y)
            {
                PixelRgb128F* pixel = (PixelRgb128F*)(dangerousGetHandle + line * shadowStride);
                PixelBgra32* target = (PixelBgra32*)(buffer + y * stride);
                for (int x = 0; x < sourceRect.Width; ++x)
                {
                    // Rounds to the nearest table step and clamps, so values outside 0 to 1
                    // saturate; for example 0.5 gives index 512.
                    int red = (int)((float)(pixel->ScR * (double)length + 0.5)).Clamp(0.0f, 1023f);
                    int green = (int)((float)(pixel->ScG * (double)length + 0.5)).Clamp(0.0f, 1023f);
                    int blue = (int)((float)(pixel->ScB * (double)length + 0.5)).Clamp(0.0f, 1023f);
                    *target++ = new PixelBgra32(gammaTable[red], gammaTable[green], gammaTable[blue], byte.MaxValue);
                    ++pixel;
                }
            }
        }
        hglobal.Dispose();
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        ConvertPixels(sourceRect, buffer, bufferSize, stride);
    }
    new public sRBGBitmap Clone() => (sRBGBitmap)base.Clone();

    new public sRBGBitmap CloneCurrentValue() => (sRBGBitmap)base.CloneCurrentValue();

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // A new native buffer is allocated with the source's byte length, so the clone and the
        // original never share the same memory.
        lineBuffer = new HGlobal(((sRBGBitmap)sourceBitmap).lineBuffer.ByteLength, 64);
    }
}
