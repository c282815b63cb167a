/*
 * Reduces noise with a bilateral filter on a grayscale copy of the source, then rescales each
 * color pixel by how much its gray value changed. The source is read with a margin sized from the
 * position sigma and converted to 32-bit float gray, margin included. The gray image is filtered
 * into a second one, and the ratio of filtered to original gray multiplies the padded source pixel
 * before it is written to the caller's buffer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class NoiseBitmap : ChainedBitmap
    {
        private float _posSigma;
        private float _valSigma;

        protected NoiseBitmap() { }

        public NoiseBitmap(BitmapSource source, double valSigma, double posSigma) : base(source)
        {
            this._posSigma = (float)posSigma;
            this._valSigma = (float)valSigma;
        }

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            var dstRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            // The source bitmap is larger than the current bitmap.
            // copy all fluctuation at boundaries from the source bitmap to this buffer.
            int border = (int)Math.Ceiling(_posSigma / 0.45f);
            // border = ceil(posSigma / 0.45); for posSigma 2 that is ceil(4.44) = 5 pixels. A side
            // can hold less margin than that, as the checks on BorderInMem below allow for.
            IppImage padding = new IppImage(this.Source, sourceRect, border);
            IppImage sIn = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, padding.BorderInMem, true);

            IPP.RGBToGray_32f_AC4C1R(padding.Buffer, padding.Stride, sIn.Buffer, sIn.Stride, dstRect.Inflate(padding.BorderInMem));

            IppImage sOut = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(), true);

            // Sides with the full margin in memory are read from there, and the filter replicates
            // edge pixels on the rest.
            IppiBorderType mask = IppiBorderType.ippBorderRepl;
            if (padding.BorderInMem.Left >= border) mask |= IppiBorderType.ippBorderInMemLeft;
            if (padding.BorderInMem.Top >= border) mask |= IppiBorderType.ippBorderInMemTop;
            if (padding.BorderInMem.Right >= border) mask |= IppiBorderType.ippBorderInMemRight;
            if (padding.BorderInMem.Bottom >= border) mask |= IppiBorderType.ippBorderInMemBottom;

            // Both sigmas are passed squared, since IPP's bilateral filter takes them as
            // variances.
            IPP.FilterBilateralBorder_32f_C1R(sIn.Buffer, sIn.Stride, sOut.Buffer, sOut.Stride, dstRect, border, _valSigma * _valSigma, _posSigma * _posSigma, false, mask);

            for (int y = 0; y < sourceRect.Height; y++)
            {
                float* pixelIn = (float*)sIn.GetBuffer(0, y);
                float* pixelOut = (float*)sOut.GetBuffer(0, y);
                float4* imageBuffer = (float4*)padding.GetBuffer(0, y);
                float4* pixelBuffer = (float4*)(buffer + y * stride);

                for (int x = 0; x < sourceRect.Width; x++)
                {
                    var ppIn = *pixelIn++;
                    // This is the ratio of filtered to original gray, and the 1e-6 keeps a black
                    // pixel from dividing by zero. For example, filtered 0.3 over original 0.6
                    // halves that pixel's color.
                    var ppOut = pixelOut++->Saturate() / (ppIn + 1.0e-6f);

                    *pixelBuffer++ = ((*imageBuffer++) * ppOut).Saturate();
                }
            }

            sOut.Dispose();
            sIn.Dispose();
            padding.Dispose();
        }

        public new NoiseBitmap Clone()
        {
            return (NoiseBitmap)base.Clone();
        }

        public new NoiseBitmap CloneCurrentValue()
        {
            return (NoiseBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
    }
}
