/*
 * Chains onto a source bitmap and, after each pixel copy, runs the filled region through an SSE
 * RGB-to-sRGB curve routine in place.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    public class RGBToSRGBBitmap2 : ChainedBitmap
    {
        public RGBToSRGBBitmap2(BitmapSource source) : base(source)
        {
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            Int32Size size = sourceRect.Size();
            // There is no Rgba64 branch here: whatever the format, the filled buffer goes to the
            // _2 routine with the request's size.
            SSE.XMImageRGBToSRGB_Rgb128F_SSE2_Curve_2(buffer, stride, ref size);
        }

        new public RGBToSRGBBitmap2 Clone()
        {
            return (RGBToSRGBBitmap2)base.Clone();
        }

        new public RGBToSRGBBitmap2 CloneCurrentValue()
        {
            return (RGBToSRGBBitmap2)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
    }
}
