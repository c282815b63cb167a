/*
 * Applies a native SSE2 noise-reduction routine to the chained source, but only when the bitmap's
 * format is Rgba128Float. The pixels are loaded into an IppImage with a one-pixel border, filtered
 * in place with reduceNoise as strength, and copied row by row into the caller's buffer.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    public class DenoisedBitmapDebug : ChainedBitmap
    {
        private float reduceNoise;

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures"), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected DenoisedBitmapDebug()
            : base()
        {
        }

        public DenoisedBitmapDebug(BitmapSource source, double reduceNoise)
            : base(source)
        {
            this.reduceNoise = (float)reduceNoise;
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Any other format returns without writing, so the buffer keeps whatever it held.
            if (this.Format != PixelFormats.Rgba128Float)
            {
                return;
            }

            // One pixel of border gives the filter neighbors at the region's edges.
            using (var image = new IppImage(this.Source, sourceRect, 1))
            {
                SSE.XMImageReduceNoise_Rgba128F_SSE2(image.Width, image.Height, image.Buffer, image.Stride, this.reduceNoise, image.BorderInMem.AsUInt());
                
                for (int h = 0; h < sourceRect.Height; h++)
                {
                    // Each row copies Width * 16 bytes, four 32-bit floats per Rgba128Float pixel.
                    // Rows are addressed through GetBuffer(0, h) because the image's stride and
                    // border differ from the caller's layout.
                    MemoryUtil.CopyUnmanagedMemory(image.GetBuffer(0, h), buffer + h * stride, sourceRect.Width * 16);
                }
            }
        }

        public DenoisedBitmapDebug Clone()
        {
            return (DenoisedBitmapDebug)base.Clone();
        }

        public DenoisedBitmapDebug CloneCurrentValue()
        {
            return (DenoisedBitmapDebug)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies the strength after the base copy.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            this.reduceNoise = ((DenoisedBitmapDebug)sourceBitmap).reduceNoise;
        }
    }
}
