/*
 * Wraps a source bitmap and, after the chained source has filled the requested region, applies a
 * forward gamma (RGB to sRGB) curve to that buffer in place, picking the routine by pixel format.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    public class RGBToSRGBBitmap : ChainedBitmap
    {
        public RGBToSRGBBitmap(BitmapSource source) : base(source)
        {
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            if (Format == PixelFormats.Rgba64)
            {
                // The buffer holds only the requested region, so the rectangle starts at 0,0 with
                // the request's size; the AC4 routine processes the colour channels and leaves
                // alpha as it is.
                IPP.GammaFwd_16u_AC4IR(buffer, stride, new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height));
            }
            else
            {
                // Every format other than Rgba64 goes to the SSE curve routine, which gets only
                // the region size and the stride.
                Int32Size size = sourceRect.Size();
                SSE.XMImageRGBToSRGB_Rgb128F_SSE2_Curve(buffer, stride, ref size);
            }
        }

        new public RGBToSRGBBitmap Clone()
        {
            return (RGBToSRGBBitmap)base.Clone();
        }

        new public RGBToSRGBBitmap CloneCurrentValue()
        {
            return (RGBToSRGBBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            // The class adds no fields, so copying needs only the base state.
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
    }
}
