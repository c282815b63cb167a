/*
 * Attenuates fine detail in the pixels of a chained bitmap. The base class first fills the
 * caller's buffer with the region's pixels. A second copy of that region goes into a MemoryBitmap,
 * and SubtractLowPass turns it into a detail layer by removing a 2×2-averaged, smoothly upsampled
 * version of itself. Each output pixel, read as four floats, then loses part of its detail value,
 * more where the detail is weak. The threshold scales the detail strength, and CopyCore carries it
 * into clones.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;
public class WaveletDenoisedBitmap : ChainedBitmap
{
    private float threshold;

    protected WaveletDenoisedBitmap()
    {
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="T:Calretec.Imaging.BitmapSources.WaveletDenoisedBitmap" /> class.</summary>
    /// <param name="source">Der Eingabe-<see cref="T:System.Windows.Media.Imaging.BitmapSource" />.</param>
    public WaveletDenoisedBitmap(BitmapSource source, double threshold)
        : base(source)
    {
        this.threshold = (float)threshold;
    }

    /// <summary>
    /// Mean absolute value of the first three channels; the fourth is ignored. Example: (0.3, -0.6,
    /// 0, w) gives 0.3.
    /// </summary>
    public float Norm1(float4 p)
    {
        return (float)((Math.Abs(p.X) + (double)Math.Abs(p.Y) + Math.Abs(p.Z)) / 3.0);
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        int overlap = 0;
        MemoryBitmap memoryBitmap = new MemoryBitmap(Source, sourceRect, 16, new Int32Size(1, 1), new Int32Size(overlap, overlap));
        int left = 0;
        int top = 0;
        int right = 0;
        int bottom = 0;
        Int32RectExtensions.Intersect(Int32RectExtensions.Inflate(sourceRect, overlap), new Int32Rect(0, 0, PixelWidth, PixelHeight), out left, out top, out right, out bottom);
        new XMThickness(overlap - left, overlap - top, overlap - right, overlap - bottom);
        // From here on the MemoryBitmap holds only detail, each pixel minus its local low-pass
        // value, not image values.
        SubtractLowPass(memoryBitmap);
        float4* detail = (float4*)memoryBitmap.Buffer;
        for (int y = 0; y < sourceRect.Height; ++y)
        {
            float4* line = (float4*)(buffer + y * stride);
            for (int x = 0; x < sourceRect.Width; ++x)
            {
                float4 value = detail[y * sourceRect.Width + x];
                // Detail strength scaled by 5 × threshold. Norms of 1 or more leave the pixel
                // unchanged, so a larger threshold leaves more pixels untouched.
                float norm = Norm1(value) * 5f * threshold;
                if (norm < 1.0)
                {
                    float t = norm;
                    // Three rounds of t(2 − t) keep [0,1) in [0,1) but rise steeply, so only very
                    // small norms keep a small weight. Example: norm 0.1 gives 0.19, then 0.3439,
                    // then weight 0.5695.
                    float t1 = t * (2f - t);
                    float t2 = t1 * (2f - t1);
                    float weight = t2 * (2f - t2);
                    // Small weights are remapped to 0.1 + 0.1·(5w)², which stays in [0.1, 0.2).
                    // Example: weight 0.149 becomes 0.1555.
                    if (weight < 0.2)
                    {
                        float scaled = weight * 5f;
                        weight = (float)(0.10000000149011612 * scaled * (double)scaled + 0.10000000149011612);
                    }
                    // 1 − factor equals 1.1·(1 − weight), the share of detail removed. Weight
                    // 0.5695 removes 0.47 of it, and the floor weight 0.1 removes 0.99.
                    float factor = (float)(1.1000000238418579 * (weight - 1.0) + 1.0);
                    float4* pixel = line + x;
                    *pixel -= value * (1f - factor);
                }
            }
        }
        memoryBitmap.Dispose();
    }

    private static unsafe void SubtractLowPass(MemoryBitmap bitmap)
    {
        int width = bitmap.PixelWidth;
        int height = bitmap.PixelHeight;
        // Number of 2×2 cells, with a spare cell at the far edge when the size is even: width 4
        // and width 5 both give 3. UpsampleRow reads cell 1 of every row, so the width must be at
        // least 2.
        int halfWidth = width + 2 >> 1;
        int halfHeight = height + 2 >> 1;
        float4[][] lowPass = new float4[halfHeight][];
        for (int y = halfHeight - 1; y > -1; --y)
            lowPass[y] = new float4[halfWidth];
        for (int y = height - 1; y > -1; --y)
        {
            float4* line = (float4*)(bitmap.Buffer + bitmap.Stride * y);
            for (int x = width - 1; x > -1; --x)
                lowPass[y >> 1][x >> 1] += line[x];
        }
        // The loop runs from the last cell down, so a spare cell copies its source cell while that
        // cell still holds a raw sum. Going upward would divide the source first, and the copy
        // would then be divided twice.
        for (int y = halfHeight - 1; y > -1; --y)
        {
            for (int x = halfWidth - 1; x > -1; --x)
            {
                // Each cell is divided by the number of pixels it holds; cells past the image
                // repeat the nearest filled cell.
                int sy = Math.Min(y, height - 1 >> 1);
                int sx = Math.Min(x, width - 1 >> 1);
                // Example: width 5, height 4. Cell x = 2 covers only column 4, so it is divided by
                // 2 × 1 = 2.
                lowPass[y][x] = lowPass[sy][sx] * (1f / (Math.Min(2, height - 2 * sy) * Math.Min(2, width - 2 * sx)));
            }
        }
        float4[][] strip = Upsample(lowPass, halfWidth, halfHeight);
        for (int y = height - 1; y > -1; --y)
        {
            float4* line = (float4*)(bitmap.Buffer + bitmap.Stride * y);
            for (int x = width - 1; x > -1; --x)
            {
                float4* pixel = line + x;
                *pixel = *pixel - strip[y][x];
            }
        }
    }

    /// <summary>
    /// Doubles one row of cells, and each sample leans toward the neighbour on its own side. An
    /// edge cell stands in for its missing outer neighbour, so the first two samples are (15c +
    /// r)/16 and (11c + 5r)/16.
    /// </summary>
    private static void UpsampleRow(float4[][] rows, int width, int y, float4[] result)
    {
        int x = 0;
        float4 left;
        float4 center = left = rows[y][x];
        float4 right = rows[y][x + 1];
        int index = 0;
        result[index++] = Blend(left, center, right);
        result[index++] = Blend(right, center, left);
        for (int i = 1; i < width - 1; ++i)
        {
            float4 p1 = rows[y][x];
            float4 p2 = rows[y][x + 1];
            float4 p3 = rows[y][x + 2];
            result[index] = Blend(p1, p2, p3);
            result[index + 1] = Blend(p3, p2, p1);
            index += 2;
            ++x;
        }
        float4 p4 = rows[y][x];
        float4 p5 = rows[y][x + 1];
        float4 p6 = rows[y][x + 1];
        result[index] = Blend(p4, p5, p6);
        result[index + 1] = Blend(p6, p5, p4);
    }

    private static float4[][] Upsample(float4[][] rows, int width, int height)
    {
        float4[][] strip = new float4[height * 2][];
        float4[] previous = new float4[2 * width];
        float4[] current = new float4[2 * width];
        float4[] next = new float4[2 * width];
        UpsampleRow(rows, width, 0, current);
        // Both buffers start with row 0. The loop runs upward, so the first rotation puts row 0
        // in previous and current.
        UpsampleRow(rows, width, 0, next);
        for (int y = 0; y < height; ++y)
        {
            strip[2 * y] = new float4[width * 2];
            float4[] upperLine = strip[2 * y];
            strip[2 * y + 1] = new float4[width * 2];
            float4[] lowerLine = strip[2 * y + 1];
            // The oldest of the three buffers is recycled as next and overwritten. At the last
            // row, row y is repeated as its own lower neighbour.
            float4[] swap = previous;
            previous = current;
            current = next;
            next = swap;
            if (y < height - 1)
                UpsampleRow(rows, width, y + 1, next);
            else
                UpsampleRow(rows, width, y, next);
            for (int x = width * 2 - 1; x > -1; --x)
            {
                float4 p1 = previous[x];
                float4 p2 = current[x];
                float4 p3 = next[x];
                upperLine[x] = Blend(p1, p2, p3);
                lowerLine[x] = Blend(p3, p2, p1);
            }
        }
        return strip;
    }

    private static float4 Blend(float4 b, float4 c, float4 d)
    {
        // The weights 5, 10 and 1 sum to 16, so a flat area stays flat: b = c = d = 8 gives 8.
        return 0.0625f * (5f * b + 10f * c + d);
    }
    new public WaveletDenoisedBitmap Clone() => (WaveletDenoisedBitmap)base.Clone();

    new public WaveletDenoisedBitmap CloneCurrentValue() => (WaveletDenoisedBitmap)base.CloneCurrentValue();

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // The threshold is this class's only state, so copying it keeps a clone filtering like the
        // original.
        threshold = ((WaveletDenoisedBitmap)sourceBitmap).threshold;
    }
}
