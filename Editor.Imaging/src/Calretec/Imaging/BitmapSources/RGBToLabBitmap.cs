/*
 * Turns the base class's four-channel float pixels into three-channel Lab values in place. Each
 * row is first packed down to three channels, and then IPP converts the rectangle with the same
 * stride.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class RGBToLabBitmap : ChainedBitmap
    {
        protected RGBToLabBitmap() { }

        public RGBToLabBitmap(BitmapSource source) : base(source) { }

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            for (int y = 0; y < sourceRect.Height; y++)
            {
                float4* pel = (float4*)(buffer + y * stride);
                // Both pointers walk the same row. The write moves 12 bytes per pixel and the read
                // 16, so the write never overtakes unread pixels. The fourth channel is dropped.
                float3* pel3 = (float3*)(buffer + y * stride);
                for (int x = 0; x < sourceRect.Width; x++)
                {
                    *pel3++ = (*pel++).XYZ;
                }
            }

            IPP.RGBToLab_32f_C3R(buffer, stride, buffer, stride, sourceRect);
        }

        public new RGBToLabBitmap Clone()
        {
            return (RGBToLabBitmap)base.Clone();
        }

        public new RGBToLabBitmap CloneCurrentValue()
        {
            return (RGBToLabBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
    }
}
