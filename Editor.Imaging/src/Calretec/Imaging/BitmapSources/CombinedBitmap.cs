/*
 * Fills each requested rectangle by combining two sources element by element, with the operation
 * picked by ExpressionType. CopyPixelsCore gets a pointer into each source, either straight into
 * an existing MemoryBitmap buffer or into a new MemoryBitmap built for the rectangle. It then
 * walks the rows using each source's own stride and writes into the caller's buffer at the
 * caller's stride. Equal bit depths are treated as flat float arrays, while a 128-bit image paired
 * with a 32-bit plane is read as one float4 and one float per pixel. Cloning copies the two source
 * references and the operation, so a clone shares its sources.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Combines two sources pixel by pixel; size, format and DPI come from Source1, so Source2 must
    /// cover at least the same area.
    /// </summary>
    public class CombinedBitmap : CustomBitmap
    {
        private BitmapSource _source1;
        private BitmapSource _source2;
        /// <summary>
        /// Selects the branch in CopyPixelsCore; a value other than Add, Subtract, Multiply or
        /// Divide matches no branch and leaves the buffer unwritten.
        /// </summary>
        private ExpressionType _expressionType;


        public CombinedBitmap(BitmapSource source1, BitmapSource source2, ExpressionType expressionType)
        {
            this.Source1 = source1;
            this.Source2 = source2;
            this.ExpressionType = expressionType;
        }

        /// <summary>
        /// Leaves both sources null, so the size, format, DPI and palette properties fall back to
        /// the base values until Source1 is set.
        /// </summary>
        protected CombinedBitmap()
        {
        }

        public BitmapSource Source1 { get => _source1; set => _source1 = value; }
        public BitmapSource Source2 { get => _source2; set => _source2 = value; }

        /// <summary>
        /// Each of these properties forwards to Source1 whenever it is set, so the caller sizes its
        /// buffer and stride for Source1's format.
        /// </summary>
        public override double DpiX => Source1 == null ? base.DpiX : Source1.DpiX;
        public override double DpiY => Source1 == null ? base.DpiY : Source1.DpiY;
        public override PixelFormat Format => Source1 == null ? base.Format : Source1.Format;
        public override int PixelWidth => Source1 == null ? base.PixelWidth : Source1.PixelWidth;
        public override int PixelHeight => Source1 == null ? base.PixelHeight : Source1.PixelHeight;
        public override BitmapPalette Palette => Source1 == null ? base.Palette : Source1.Palette;

        /// <summary>
        /// Hides the base Clone only to return the derived type; the cast throws if the base
        /// returns any other type.
        /// </summary>
        public new CombinedBitmap Clone()
        {
            return (CombinedBitmap)base.Clone();
        }

        public new CombinedBitmap CloneCurrentValue()
        {
            return (CombinedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// BitmapSource is a reference type, so these assignments share the same source objects
        /// with the original rather than copying their pixels.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var source = (CombinedBitmap)sourceBitmap;
            _source1 = source._source1;
            _source2 = source._source2;
            _expressionType = source._expressionType;
        }

        /// <summary>
        /// Output is written in Source1's layout: in the equal-format case each float comes from
        /// Source1 and Source2 at the same position, and in the mixed case one float4 is written
        /// per pixel.
        /// </summary>
        protected unsafe override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The as casts yield null for any source that is not a MemoryBitmap, which sends it
            // down the copying path below.
            MemoryBitmap memorySource1 = _source1 as MemoryBitmap;
            MemoryBitmap memorySource2 = _source2 as MemoryBitmap;

            IntPtr source1Buffer = IntPtr.Zero;
            IntPtr source2Buffer = IntPtr.Zero;

            // Sources that are not already in memory are copied for just the requested rectangle,
            // so their buffer starts at the rectangle origin; in-memory sources need the offset
            // added.
            if (memorySource1 == null)
            {
                memorySource1 = new MemoryBitmap(_source1, sourceRect, 64);
                source1Buffer = memorySource1.Buffer;
            }
            else
            {
                // For example, with X = 10, Y = 3, 16 bytes per pixel and a stride of 1600, the
                // pointer starts 160 + 4800 = 4960 bytes into the buffer.
                source1Buffer = memorySource1.Buffer + sourceRect.X * memorySource1.BytesPerPixel + sourceRect.Y * memorySource1.Stride;
            }

            if (memorySource2 == null)
            {
                memorySource2 = new MemoryBitmap(_source2, sourceRect, 64);
                source2Buffer = memorySource2.Buffer;
            }
            else
            {
                source2Buffer = memorySource2.Buffer + sourceRect.X * memorySource2.BytesPerPixel + sourceRect.Y * memorySource2.Stride;
            }

            // With equal formats each 32-bit float is combined on its own, so a row holds Width
            // times the floats per pixel, e.g. four times Width for 128-bit pixels.
            if (memorySource1.Format.BitsPerPixel == memorySource2.Format.BitsPerPixel)
            {
                int count = sourceRect.Width * memorySource1.Format.BitsPerPixel / 32;
                if (ExpressionType == ExpressionType.Add)
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        // Each row pointer is rebuilt from its own stride, so row padding may
                        // differ between the two sources and the output.
                        float* p1 = (float*)(source1Buffer + j * memorySource1.Stride);
                        float* p2 = (float*)(source2Buffer + j * memorySource2.Stride);
                        float* resT = (float*)(buffer + j * stride);
                        for (int i = 0; i < count; i ++)
                        {
                            // The sum is not clamped, so two 0.7 inputs give 1.4.
                            var a = *p1++ + *p2++;
                            *resT++ = a;
                        }
                    }
                }
                else if(ExpressionType == ExpressionType.Subtract)
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        float* p1 = (float*)(source1Buffer + j * memorySource1.Stride);
                        float* p2 = (float*)(source2Buffer + j * memorySource2.Stride);
                        float* resT = (float*)(buffer + j * stride);
                        for (int i = 0; i < count; i ++)
                        {
                            // Source2 is subtracted from Source1 and negative results are kept;
                            // for example 0.2 - 0.7 gives -0.5.
                            var a = *p1++ - *p2++;
                            *resT++ = a;
                        }
                    }
                }
                else if (ExpressionType == ExpressionType.Multiply)
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        float* p1 = (float*)(source1Buffer + j * memorySource1.Stride);
                        float* p2 = (float*)(source2Buffer + j * memorySource2.Stride);
                        float* resT = (float*)(buffer + j * stride);
                        for (int i = 0; i < count; i ++)
                        {
                            // The product is left unclamped in the equal-format case, unlike the
                            // mixed-format multiply below.
                            var a = *p1++ * *p2++;
                            *resT++ = a;
                        }
                    }
                }
                else if (ExpressionType == ExpressionType.Divide)
                {
                    // The small epsilon on both operands avoids division by zero; for example 0 /
                    // 0 becomes 1, and 0.5 / 0 becomes about 5001.
                    float e = 0.0001f;
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        float* p1 = (float*)(source1Buffer + j * memorySource1.Stride);
                        float* p2 = (float*)(source2Buffer + j * memorySource2.Stride);
                        float* resT = (float*)(buffer + j * stride);
                        for (int i = 0; i < count; i ++)
                        {
                            // The epsilon also shifts ordinary quotients slightly; 1 / 0.5 becomes
                            // 1.0001 / 0.5001, about 1.9998.
                            var a = (*p1++ + e) / (*p2++ + e);
                            *resT++ = (float)a;
                        }
                    }
                }
            }
            else
            {
                // Mixed formats are handled only as a four-float image with a single-float mask;
                // any other pair leaves the output buffer unwritten.
                if (memorySource1.Format.BitsPerPixel != 128)
                    return;
                // Source2 must hold one 32-bit value per pixel, so p2 below advances 4 bytes while
                // p1 advances 16.
                if (memorySource2.Format.BitsPerPixel != 32)
                    return;

                if (ExpressionType == ExpressionType.Add)
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        // The loop runs for Width pixels, not count, because each step covers a
                        // whole float4.
                        float4* p1 = (float4*)(source1Buffer + j * memorySource1.Stride);
                        float* p2 = (float*)(source2Buffer + j * memorySource2.Stride);
                        float4* resT = (float4*)(buffer + j * stride);
                        for (int i = 0; i < sourceRect.Width; i ++)
                        {
                            // The single mask value is applied to all four channels of the pixel.
                            var a = *p1++ + *p2++;
                            *resT++ = a;
                        }
                    }
                }
                else if (ExpressionType == ExpressionType.Subtract)
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        float4* p1 = (float4*)(source1Buffer + j * memorySource1.Stride);
                        float* p2 = (float*)(source2Buffer + j * memorySource2.Stride);
                        float4* resT = (float4*)(buffer + j * stride);
                        for (int i = 0; i < sourceRect.Width; i ++)
                        {
                            // The mask value is subtracted from all four channels of the pixel,
                            // alpha included.
                            var a = *p1++ - *p2++;
                            *resT++ = a;
                        }
                    }
                }
                else if (ExpressionType == ExpressionType.Multiply)
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        // For example, a pixel of (0.8, 0.6, 0.4, 1) with a mask of 0.5 becomes
                        // (0.4, 0.3, 0.2, 0.5), and a mask of 2 clamps every channel to 1.
                        float4* p1 = (float4*)(source1Buffer + j * memorySource1.Stride);
                        float* p2 = (float*)(source2Buffer + j * memorySource2.Stride);
                        float4* resT = (float4*)(buffer + j * stride);
                        for (int i = 0; i < sourceRect.Width; i ++)
                        {
                            // Only multiply clamps to 0..1; add, subtract and divide can leave the
                            // range.
                            var a = (*p1++ * *p2++).Clamp(0f, 1f);
                            *resT++ = a;
                        }
                    }
                }
                else if (ExpressionType == ExpressionType.Divide)
                {
                    float e = 0.0001f;
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        float4* p1 = (float4*)(source1Buffer + j * memorySource1.Stride);
                        float* p2 = (float*)(source2Buffer + j * memorySource2.Stride);
                        float4* resT = (float4*)(buffer + j * stride);
                        for (int i = 0; i < sourceRect.Width; i ++)
                        {
                            // Every channel, alpha included, is divided by the same mask value
                            // plus epsilon; a channel of 0.5 over a mask of 0.25 gives 0.5001 /
                            // 0.2501, about 2.0.
                            var a = (*p1++ + e) / (*p2++ + e);
                            *resT++ = a;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read at the start of each CopyPixelsCore call, so changing it affects only later pixel
        /// requests.
        /// </summary>
        public ExpressionType ExpressionType { get => _expressionType; set => _expressionType = value; }
    }
}
