/*
 * Presents its source at a larger size, computing pixels by bilinear interpolation only when
 * CopyPixels asks for them. CopyPixelsCore maps each requested output pixel centre to a fractional
 * source position. It fetches the whole span of source rows it needs in one CopyPixels call, then
 * blends the four neighbouring pixels channel by channel. The four float formats are blended as
 * 32-bit floats and every other format byte by byte. CopyCore carries the target size over to
 * clones.
 */
namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// The source stretched to a larger size with bilinear interpolation (pixel centres aligned).
/// Float formats (32-bit channels) and 8-bit channel formats are supported.
/// </summary>
public class UpsampledBitmap : ChainedBitmap
{
    /// <summary>
    /// Target size in pixels; CopyPixelsCore divides the source size by these to get its scale
    /// factors.
    /// </summary>
    private int _pixelWidth;
    private int _pixelHeight;

    protected UpsampledBitmap() : base() { }

    public UpsampledBitmap(BitmapSource source, int pixelWidth, int pixelHeight) : base(source)
    {
        _pixelWidth = pixelWidth;
        _pixelHeight = pixelHeight;
    }

    public override int PixelWidth => _pixelWidth;

    public override int PixelHeight => _pixelHeight;

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        var source = Source;
        int bpp = Format.BytesPerPixel();
        // Only these four formats count as float. Any other format is interpolated per byte, so
        // each byte is treated as one channel and channels equals bpp.
        bool isFloat = Format == PixelFormats.Gray32Float || Format == PixelFormats.Rgb128Float || Format == PixelFormats.Rgba128Float || Format == PixelFormats.Prgba128Float;
        int channels = isFloat ? bpp / 4 : bpp;
        // The scale maps output coordinates to source coordinates: stretching 100 pixels to 400
        // gives 0.25.
        double scaleX = (double)source.PixelWidth / _pixelWidth;
        double scaleY = (double)source.PixelHeight / _pixelHeight;

        // The whole source rows needed for the requested rows are read once.
        int y0 = Math.Clamp((int)Math.Floor((sourceRect.Y + 0.5) * scaleY - 0.5), 0, source.PixelHeight - 1);
        // y1 is one row past the lower neighbour of the last requested row's top sample, so every
        // bilinear pair lies inside the fetch, and both ends are clamped into the source. Example:
        // scaleY 0.25 and rows 0..7 give y0 = floor(-0.375) = -1, clamped to 0, and y1 =
        // floor(1.375) + 1 = 2.
        int y1 = Math.Clamp((int)Math.Floor((sourceRect.Y + sourceRect.Height - 0.5) * scaleY - 0.5) + 1, 0, source.PixelHeight - 1);
        int sourceStride = source.PixelWidth * bpp;
        // The fetched rows are packed with a stride of source width times bpp, whatever stride the
        // caller uses.
        var rows = new byte[sourceStride * (y1 - y0 + 1)];
        source.CopyPixels(new Int32Rect(0, y0, source.PixelWidth, y1 - y0 + 1), rows, sourceStride, 0);

        fixed (byte* src = rows)
        {
            for (int y = 0; y < sourceRect.Height; y++)
            {
                // Centre alignment maps output row y to (y + 0.5) * scaleY - 0.5. Clamping at 0
                // makes the top edge repeat the first row. Example: scaleY 0.25 and y = 2 give
                // 0.125, so sy0 = 0, sy1 = 1 and ty = 0.125.
                double fy = Math.Clamp((sourceRect.Y + y + 0.5) * scaleY - 0.5, 0, source.PixelHeight - 1);
                int sy0 = (int)fy;
                // On the last source row sy1 equals sy0, so the edge row is repeated instead of
                // reading past the end.
                int sy1 = Math.Min(sy0 + 1, source.PixelHeight - 1);
                double ty = fy - sy0;
                // Row offsets are taken relative to y0 because rows holds only the fetched span,
                // not the whole source.
                byte* row0 = src + (sy0 - y0) * sourceStride;
                byte* row1 = src + (sy1 - y0) * sourceStride;
                byte* dst = (byte*)buffer + y * stride;
                for (int x = 0; x < sourceRect.Width; x++)
                {
                    double fx = Math.Clamp((sourceRect.X + x + 0.5) * scaleX - 0.5, 0, source.PixelWidth - 1);
                    int sx0 = (int)fx;
                    int sx1 = Math.Min(sx0 + 1, source.PixelWidth - 1);
                    double tx = fx - sx0;
                    for (int c = 0; c < channels; c++)
                    {
                        if (isFloat)
                        {
                            double a = ((float*)(row0 + sx0 * bpp))[c] * (1 - tx) + ((float*)(row0 + sx1 * bpp))[c] * tx;
                            double b = ((float*)(row1 + sx0 * bpp))[c] * (1 - tx) + ((float*)(row1 + sx1 * bpp))[c] * tx;
                            ((float*)(dst + x * bpp))[c] = (float)(a * (1 - ty) + b * ty);
                        }
                        else
                        {
                            double a = row0[sx0 * bpp + c] * (1 - tx) + row0[sx1 * bpp + c] * tx;
                            double b = row1[sx0 * bpp + c] * (1 - tx) + row1[sx1 * bpp + c] * tx;
                            // Byte results are rounded to the nearest value and clamped to 0..255
                            // before they are stored.
                            dst[x * bpp + c] = (byte)Math.Clamp(Math.Round(a * (1 - ty) + b * ty), 0, 255);
                        }
                    }
                }
            }
        }
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // The clone takes the target size from the original; base.CopyCore has already taken over
        // the source.
        var bitmap = (UpsampledBitmap)sourceBitmap;
        _pixelWidth = bitmap._pixelWidth;
        _pixelHeight = bitmap._pixelHeight;
    }
}
