/*
 * Halves a Gray32Float image in each dimension. The reported size rounds up, and pixels are
 * produced on demand in CopyPixelsCore, which copies a padded block of the source and applies a
 * separable 1-4-6-4-1 filter centred on every second source pixel. For other formats
 * CopyPixelsCore returns without writing the buffer. Clone and CopyCore carry the size and
 * CodePath over to copies.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Imaging
{
    /// <summary>
    /// Defines a bitmap that converts an image to a lower resolution.
    /// </summary>
    public class DownsampledBitmap : ChainedBitmap
    {
        int _pixelWidth;
        int _pixelHeight;

        CodePath _codePath;

        /// <summary>
        /// 다운 샘플 변환을 수행할 BitmapSource의 새 인스턴스를 초기화합니다. 
        /// </summary>
        /// <param name="source">다운 샘플에 포함할 원본 이미지</param>
        public DownsampledBitmap(BitmapSource source)
            : base(source)
        {
            // Rounding up keeps a final odd row and column: a source 7 pixels wide gives (7 + 1) /
            // 2 = 4 output pixels.
            _pixelWidth = (source.PixelWidth + 1) / 2;
            _pixelHeight = (source.PixelHeight + 1) / 2;
        }

        public CodePath CodePath
        {
            get { return _codePath; }
            set { _codePath = value; }
        }

        public override int PixelWidth
        {
            get
            {
                return _pixelWidth;
            }
        }

        public override int PixelHeight
        {
            get
            {
                return _pixelHeight;
            }
        }

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            if (Format != PixelFormats.Gray32Float)
                return;

            MemoryBitmap temp;

            // Source rect scaled to the source image, with a margin.
            var rect = new Int32Rect(sourceRect.X * 2, sourceRect.Y * 2, sourceRect.Width * 2, sourceRect.Height * 2).Inflate(10);

            // The padded rect is clipped to the source bounds; destX and destY are the offset
            // inside the padded block where the clipped pixels are written.
            var source = rect.Intersect(new Int32Rect(0, 0, Source.PixelWidth, Source.PixelHeight), out var destX, out var destY, out _, out _);

            // The block has the padded size, so the filter's two-pixel reach around each output
            // pixel stays inside it.
            temp = new MemoryBitmap(rect.Width, rect.Height, 96, 96, Format, null, 16);

            temp.WritePixels(source, Source, destX, destY);

            // Skips the 10-pixel margin from Inflate in both x and y, so erased corresponds to
            // source pixel (2·X, 2·Y) of the requested rect.
            IntPtr erased = temp.Buffer + 10 * (temp.Stride + temp.BytesPerPixel);
            for (int v = 0; v < sourceRect.Height; v++)
            {
                // Move destination pointer
                float* dest = (float*)((byte*)buffer + v * stride);

                // Five rows centred on padded row 2v feed output row v; at the top and bottom,
                // rows 2v-2 and 2v+2 fall in the margin.
                float* src0 = (float*)((byte*)erased + ((v * 2) - 2) * temp.Stride);
                float* src1 = (float*)((byte*)erased + ((v * 2) - 1) * temp.Stride);
                float* src2 = (float*)((byte*)erased + ((v * 2) + 0) * temp.Stride);
                float* src3 = (float*)((byte*)erased + ((v * 2) + 1) * temp.Stride);
                float* src4 = (float*)((byte*)erased + ((v * 2) + 2) * temp.Stride);

                for (int u = 0; u < sourceRect.Width; u++)
                {
                    // Each aN is the horizontal 1-4-6-4-1 sum of one row around source column 2u.
                    double a0 = (src0[-2]) + ((double)(src0[-1]) + (src0[1])) * 4.0 + (src0[0]) * 6.0 + (src0[2]);
                    float a1 = (float)((src1[-2]) + ((double)(src1[-1]) + (src1[1])) * 4.0 + (src1[0]) * 6.0) + (src1[2]);
                    float a2 = (float)((src2[-2]) + ((double)(src2[-1]) + (src2[1])) * 4.0 + (src2[0]) * 6.0) + (src2[2]);
                    float a3 = (float)((src3[-2]) + ((double)(src3[-1]) + (src3[1])) * 4.0 + (src3[0]) * 6.0) + (src3[2]);
                    float a4 = (float)((src4[-2]) + ((double)(src4[-1]) + (src4[1])) * 4.0 + (src4[0]) * 6.0) + (src4[2]);

                    double b = (4.0 * ((double)a1 + a3));

                    // The vertical pass uses the same weights, and dividing by 256 = 16 × 16
                    // normalises: a flat area of 1.0 gives 16 per row and 16 × 16 in total, so 1.0
                    // again.
                    float s = ((float)(a0 + b + 6.0 * a2) + a4) / 256f;

                    *dest = s;

                    // Advancing two source columns per output pixel is what halves the width.
                    src0 += 2;
                    src1 += 2;
                    src2 += 2;
                    src3 += 2;
                    src4 += 2;
                    dest++;
                }
            }

            temp.Dispose();
        }

        /// <summary>
        /// Creates a modifiable clone of this bitmap.
        /// </summary>
        public new DownsampledBitmap Clone()
        {
            return (DownsampledBitmap)base.Clone();
        }

        /// <summary>
        /// Creates a modifiable clone of this bitmap using its current values.
        /// </summary>
        public new DownsampledBitmap CloneCurrentValue()
        {
            return (DownsampledBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// The clone gets the cached output size and CodePath from the source bitmap, so it reports
        /// the same dimensions as the original.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var value = (DownsampledBitmap)sourceBitmap;
            _codePath = value._codePath;
            _pixelWidth = value._pixelWidth;
            _pixelHeight = value._pixelHeight;
        }
    }
}
