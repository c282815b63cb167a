/*
 * Replaces each pixel's red, green and blue with the share of pixels in the same rect whose
 * lightness bin is at or below its own, giving a grey, histogram-equalized image; alpha is kept.
 * The histogram is built only from the requested rect, so separate rects are equalized
 * independently.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources
{
    public class HistogramEqualizedBitmap : ChainedBitmap
    {
        // This constructor is not actually used, but it satisfies XAML serialization.
        protected HistogramEqualizedBitmap()
        {
        }

        public HistogramEqualizedBitmap(
            BitmapSource source) : base(source)
        {
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            int i, j, yy;
            var hist = new int[1024];
            // L in [0, 1] maps to bins 0–1023: L 0.5 gives 0.5 × 1022.9999 + 0.5 ≈ 511.99995, bin
            // 511. Values outside that range are clamped to the end bins.
            for (j = 0; j < sourceRect.Height; j++)
            {
                var ac = (PixelRgba128F*) (buffer + j*stride);
                for (i = 0; i < sourceRect.Width; i++)
                {
                    // By 10bit L value
                    var val = System.Math.Clamp((int) (ac->L*1022.9999f + 0.5f), 0, 1023);
                    hist[val]++;
                    ac++;
                }
            }

            var area = sourceRect.Width * sourceRect.Height;
            var rgba = new float[1024];
            // Turns counts into a running total divided by the area, so rgba[i] is the fraction of
            // pixels in bins 0 to i. The last entry, set after the loop, is 1 for any non-empty
            // rect.
            for (i = 0; i < 1023; i++)
            {
                hist[i + 1] += hist[i];
                rgba[i] = hist[i] / (float) area;
            }
            rgba[1023] = hist[1023] / (float) area;

            for (j = 0; j < sourceRect.Height; j++)
            {
                var ac = (PixelRgba128F*) (buffer + j*stride);
                for (i = 0; i < sourceRect.Width; i++)
                {
                    // By 10bit L value
                    yy = System.Math.Clamp((int) (ac->L*1022.9999f + 0.5f), 0, 1023);

                    // The same bin formula as the first pass picks the output, so a pixel at the
                    // median lightness gets about 0.5.
                    var v = rgba[yy];
                    ac->R = v;
                    ac->G = v;
                    ac->B = v;
                    ac++;
                }
            }
        }

        public new HistogramEqualizedBitmap Clone()
        {
            return (HistogramEqualizedBitmap)base.Clone();
        }

        public new HistogramEqualizedBitmap CloneCurrentValue()
        {
            return (HistogramEqualizedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
    }
}
