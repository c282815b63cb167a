/*
 * Converts pixels from a wrapped source into the destination format given at construction, so this
 * bitmap reports that format while base.Format gives the format the source pixels arrive in.
 * CopyPixelsCore first returns without writing anything when the source is a disposed or disposing
 * ChainedBitmap or MemoryBitmap. An Rgba64 MemoryBitmap going to Rgba128Float is read straight
 * from its buffer. Every other request copies the region into a temporary MemoryBitmap. It then
 * picks an SSE routine, a scalar loop or WPF's FormatConvertedBitmap, by exact format pair or by
 * bytes per pixel. CodePath chooses between SSE and a scalar loop only in the branches that test
 * it.
 */
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Primitives;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    public partial class BetterFormatConvertedBitmapTest : ChainedBitmap
    {
        /// <summary>
        /// Format reported to consumers and the target layout of every conversion; set by the
        /// public constructor or copied in CopyCore.
        /// </summary>
        private PixelFormat _destinationFormat;
        /// <summary>
        /// Holds default(CodePath) until the property is set; only the Rgba64 fast path and the
        /// Rgba128Float-to-Bgra32/Bgr32 branch read it.
        /// </summary>
        private CodePath _codePath;

        /// <summary>
        /// Leaves _destinationFormat at its default; CopyCore is the only member here that fills it
        /// afterwards.
        /// </summary>
        protected BetterFormatConvertedBitmapTest()
        {
        }

        public BetterFormatConvertedBitmapTest(BitmapSource source, PixelFormat format) : base(source)
        {
            _destinationFormat = format;
        }

        /// <summary>
        /// Returns the destination format, not the source's; the conversion code reads base.Format
        /// whenever it needs the input layout.
        /// </summary>
        public override PixelFormat Format
        {
            get { return _destinationFormat; }
        }

        public CodePath CodePath { get { return _codePath; } set { _codePath = value; } }

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Passed by reference to each SSE routine as the width and height to convert.
            Int32Size sourceSize = sourceRect.Size();
            // A disposed or disposing source makes the call return early, leaving the caller's
            // buffer untouched.
            if (Source is ChainedBitmap)
            {
                var source = (ChainedBitmap)Source;
                if (source.IsDisposed || source.IsDisposing)
                    return;
            }
            if (Source is MemoryBitmap)
            {
                var source = (MemoryBitmap)Source;
                if (source.IsDisposed || source.IsDisposing)
                    return;
            }
            // Use SSE2 to optimize the conversion when Source is MemoryBitmap
            if ((Source is MemoryBitmap) && ((MemoryBitmap)Source).Format == PixelFormats.Rgba64 && Format == PixelFormats.Rgba128Float)
            {
                // Reads directly from the MemoryBitmap's own buffer, so this path needs no
                // temporary copy.
                var source = (MemoryBitmap)Source;
                // Address of the rect's first pixel in the source buffer: X = 10, Y = 2 at 8 bytes
                // per pixel starts at 80 + 2 * Stride bytes.
                var sourceAddress = source.Buffer + sourceRect.X * source.Format.BytesPerPixel() + sourceRect.Y * source.Stride;
                if (_codePath == CodePath.SSE)
                {
                    // converting PixelRgba64 (size = 8 Bytes) to PixelRgba128F (size = 16 Bytes)
                    SSE.ImageConvert_Rgba64_Rgba128F(sourceAddress, source.Stride,
                        buffer, stride, ref sourceSize);
                }
                else
                {
                    // convert Rgba64 -> Rgba128Float
                    float scale = OneOver65535;
                    // Each row starts at its own stride offset on both sides because source.Stride
                    // and the caller's stride can differ; within a row both pointers step one
                    // pixel struct at a time.
                    for (int y = 0; y < sourceRect.Height; y++)
                    {
                        var s = (PixelRgba64*)(sourceAddress + y * source.Stride);
                        var d = (PixelRgba128F*)(buffer + y * stride);

                        for (int x = 0; x < sourceRect.Width; x++)
                        {
                            // Every channel, alpha included, gets the same scale factor, so alpha
                            // is converted exactly like the colour channels.
                            d->R = s->R * scale;
                            d->G = s->G * scale;
                            d->B = s->B * scale;
                            d->A = s->A * scale;
                            ++s;
                            ++d;
                        }
                    }
                }
                // Returns before the temporary bitmap is created, so this path allocates nothing.
                return;
            }
            // Copy pixels from source to a temporary bitmap
            var temp = new MemoryBitmap(sourceRect.Width, sourceRect.Height, base.Format, 64, new Int32Size(32, 32), new Int32Size(0, 0));
            try
            {
            // Fills temp with the source's pixels for sourceRect; every branch below reads from
            // temp, not from the source.
            base.CopyPixelsCore(sourceRect, temp.Buffer, temp.BufferSize, temp.Stride);

            if (base.Format == PixelFormats.Rgba128Float)
            {
                if (Format == PixelFormats.Bgra32 || Format == PixelFormats.Bgr32)
                {
                    // Float RGBA to 8-bit goes through either the SSE routine or the scalar loop
                    // below, chosen by CodePath.
                    if (_codePath == CodePath.SSE)
                    {
                        SSE.ImageConvert_Rgba128F_Bgra32(temp.Buffer, temp.Stride,
                            buffer, stride, ref sourceSize);
                    }
                    else
                        for (int y = 0; y < sourceRect.Height; y++)
                        {
                            var source = (PixelRgba128F*)(temp.Buffer + y * temp.Stride);
                            var destination = (PixelBgra32*)(buffer + y * stride);

                            for (int x = 0; x < sourceRect.Width; x++)
                            {
                                // Scaling to 0..255 and adding 0.5 makes the cast round to
                                // nearest: 0.5 gives 128.0 and so 128, and 1.0 gives 255.5, which
                                // truncates to 255. Values outside 0..1 are not clamped first.
                                destination->R = (byte)(source->R * 255.0 + 0.5);
                                destination->G = (byte)(source->G * 255.0 + 0.5);
                                destination->B = (byte)(source->B * 255.0 + 0.5);
                                destination->A = (byte)(source->A * 255.0 + 0.5);
                                ++source;
                                ++destination;
                            }
                        }
                    return;
                }
            }
            // Decided by byte sizes alone, so any 8-byte source paired with any 16-byte
            // destination uses this SSE routine, whatever CodePath holds.
            if (base.Format.BytesPerPixel() == 8 && _destinationFormat.BytesPerPixel() == 16)
            {
                SSE.ImageConvert_Rgba64_Rgba128F(temp.Buffer, temp.Stride,
                        buffer, stride, ref sourceSize);
                return;
            }
            // Likewise, any 16-byte source paired with an 8-byte destination uses this routine
            // regardless of CodePath.
            if (base.Format.BytesPerPixel() == 16 && _destinationFormat.BytesPerPixel() == 8)
            {
                SSE.ImageConvert_Rgba128F_Rgba64(temp.Buffer, temp.Stride,
                        buffer, stride, ref sourceSize);
                return;
            }
            // Bgra32, Bgr32 and Pbgra32 sources get their own routine. Every other 4-byte source
            // goes to the Rgba32 routine.
            if (base.Format.BytesPerPixel() == 4 && _destinationFormat.BytesPerPixel() == 16)
            {
                if (base.Format == PixelFormats.Bgra32 || base.Format == PixelFormats.Bgr32 || base.Format == PixelFormats.Pbgra32)
                {
                    SSE.ImageConvert_Bgra32_Rgba128F(temp.Buffer, temp.Stride,
                            buffer, stride, ref sourceSize);
                }
                else
                {
                    SSE.ImageConvert_Rgba32_Rgba128F(temp.Buffer, temp.Stride,
                            buffer, stride, ref sourceSize);
                }
                return;
            }
            // Only non-BGR destinations return here. Bgra32, Bgr32 and Pbgra32 destinations fall
            // through to the scalar loops below.
            if (base.Format.BytesPerPixel() == 16 && _destinationFormat.BytesPerPixel() == 4)
            {
                if (_destinationFormat != PixelFormats.Bgra32 && _destinationFormat != PixelFormats.Bgr32 && _destinationFormat != PixelFormats.Pbgra32)
                {
                    SSE.ImageConvert_Rgba128F_Rgba32(temp.Buffer, temp.Stride,
                       buffer, stride, ref sourceSize);
                    return;
                }
            }

            // Refills temp from the source before the scalar format-pair branches.
            base.CopyPixelsCore(sourceRect, temp.Buffer, temp.BufferSize, temp.Stride);

            // Float sources with three or four 32-bit channels; each source pixel here is four
            // floats (16 bytes), so src advances by 4 per pixel in every loop of this block.
            if (base.Format == PixelFormats.Rgba128Float ||
                base.Format == PixelFormats.Rgb128Float ||
                base.Format == PixelFormats.Prgba128Float)
            {
                if (Format == PixelFormats.Rgba64 ||
                    Format == PixelFormats.Prgba64)
                {
                    for (var y = 0; y < sourceRect.Height; y++)
                    {
                        var src = (float*)(temp.Buffer + y * temp.Stride);
                        var dst = (ushort*)(buffer + y * stride);

                        for (var x = 0; x < sourceRect.Width; x++)
                        {
                            // Colour channels are scaled by 65535 and rounded to nearest; alpha is
                            // written as 65535 rather than taken from src[3].
                            dst[0] = (ushort)(src[0] * ushort.MaxValue + 0.5);
                            dst[1] = (ushort)(src[1] * ushort.MaxValue + 0.5);
                            dst[2] = (ushort)(src[2] * ushort.MaxValue + 0.5);
                            dst[3] = ushort.MaxValue;
                            src += 4;
                            dst += 4;
                        }
                    }
                    return;
                }
                else if (Format == PixelFormats.Rgb48)
                {
                    for (var y = 0; y < sourceRect.Height; y++)
                    {
                        var src = (float*)(temp.Buffer + y * temp.Stride);
                        var dst = (ushort*)(buffer + y * stride);

                        for (var x = 0; x < sourceRect.Width; x++)
                        {
                            // Rgb48 keeps three 16-bit channels, so dst advances 3 ushorts per
                            // pixel while src still skips over the fourth float.
                            dst[0] = (ushort)(src[0] * ushort.MaxValue + 0.5);
                            dst[1] = (ushort)(src[1] * ushort.MaxValue + 0.5);
                            dst[2] = (ushort)(src[2] * ushort.MaxValue + 0.5);
                            src += 4;
                            dst += 3;
                        }
                    }
                    return;
                }
                else if (Format == PixelFormats.Bgra32 ||
                         Format == PixelFormats.Bgr32 ||
                         Format == PixelFormats.Pbgra32)
                {
                    for (var y = 0; y < sourceRect.Height; y++)
                    {
                        var src = (float*)(temp.Buffer + y * temp.Stride);
                        var dst = (byte*)(buffer + y * stride);

                        for (var x = 0; x < sourceRect.Width; x++)
                        {
                            // Swaps red and blue into BGR byte order: src {1.0, 0.5, 0.0} becomes
                            // bytes {0, 128, 255, 255}, with the alpha byte always 255.
                            dst[0] = (byte)(src[2] * byte.MaxValue + 0.5);
                            dst[1] = (byte)(src[1] * byte.MaxValue + 0.5);
                            dst[2] = (byte)(src[0] * byte.MaxValue + 0.5);
                            dst[3] = byte.MaxValue;
                            src += 4;
                            dst += 4;
                        }
                    }
                    return;
                }
                else if (Format == PixelFormats.Bgr24)
                {
                    for (var y = 0; y < sourceRect.Height; y++)
                    {
                        var src = (float*)(temp.Buffer + y * temp.Stride);
                        var dst = (byte*)(buffer + y * stride);

                        for (var x = 0; x < sourceRect.Width; x++)
                        {
                            // Same BGR swap, packed into 3 bytes per pixel with no alpha byte.
                            dst[0] = (byte)(src[2] * byte.MaxValue + 0.5);
                            dst[1] = (byte)(src[1] * byte.MaxValue + 0.5);
                            dst[2] = (byte)(src[0] * byte.MaxValue + 0.5);
                            src += 4;
                            dst += 3;
                        }
                    }
                    return;
                }
                else if (Format == PixelFormats.Rgb24)
                {
                    for (var y = 0; y < sourceRect.Height; y++)
                    {
                        var src = (float*)(temp.Buffer + y * temp.Stride);
                        var dst = (byte*)(buffer + y * stride);

                        for (var x = 0; x < sourceRect.Width; x++)
                        {
                            // Keeps RGB order as is, packed into 3 bytes per pixel.
                            dst[0] = (byte)(src[0] * byte.MaxValue + 0.5);
                            dst[1] = (byte)(src[1] * byte.MaxValue + 0.5);
                            dst[2] = (byte)(src[2] * byte.MaxValue + 0.5);
                            src += 4;
                            dst += 3;
                        }
                    }
                    return;
                }
            }

            else if (base.Format == PixelFormats.Rgba64 || base.Format == PixelFormats.Prgba64)
            {
                if (Format == PixelFormats.Rgba128Float ||
                    Format == PixelFormats.Rgb128Float ||
                    Format == PixelFormats.Prgba128Float)
                {
                    for (int y = 0; y < sourceRect.Height; y++)
                    {
                        var src = (ushort*)(temp.Buffer + y * temp.Stride);
                        var dst = (float*)(buffer + y * stride);

                        for (int x = 0; x < sourceRect.Width; x++)
                        {
                            // Dividing by 65535 maps 65535 to 1.0 and 0 to 0.0; the float alpha is
                            // set to 1.0 rather than converted.
                            dst[0] = src[0] / (float)ushort.MaxValue;
                            dst[1] = src[1] / (float)ushort.MaxValue;
                            dst[2] = src[2] / (float)ushort.MaxValue;
                            dst[3] = 1.0f;
                            src += 4;
                            dst += 4;
                        }
                    }
                    return;
                }
            }
            if ((base.Format == PixelFormats.Bgra32 || base.Format == PixelFormats.Bgr32) &&
                (Format == PixelFormats.Rgba128Float || Format == PixelFormats.Rgb128Float))
            {
                for (int y = 0; y < sourceRect.Height; y++)
                {
                    var src = (byte*)(temp.Buffer + y * temp.Stride);
                    var dst = (float*)(buffer + y * stride);

                    for (int x = 0; x < sourceRect.Width; x++)
                    {
                        dst[0] = src[0] / (float)byte.MaxValue;
                        dst[1] = src[1] / (float)byte.MaxValue;
                        dst[2] = src[2] / (float)byte.MaxValue;
                        dst[3] = 1.0f;
                        src += 4;
                        dst += 4;
                    }
                }
            }
            else if (Format == PixelFormats.Rgba64 &&
                     (base.Format == PixelFormats.Rgba128Float ||
                      base.Format == PixelFormats.Rgb128Float))
            {
                for (var y = 0; y < sourceRect.Height; y++)
                {
                    var src = (float*)(temp.Buffer + y * temp.Stride);
                    var dst = (ushort*)(buffer + y * stride);

                    for (var x = 0; x < sourceRect.Width; x++)
                    {
                        dst[0] = (ushort)(src[0] * ushort.MaxValue + 0.5);
                        dst[1] = (ushort)(src[1] * ushort.MaxValue + 0.5);
                        dst[2] = (ushort)(src[2] * ushort.MaxValue + 0.5);
                        dst[3] = ushort.MaxValue;
                        src += 4;
                        dst += 4;
                    }
                }
            }
            else
            {
                // Any pair not matched above ends here and is converted by WPF's
                // FormatConvertedBitmap from the copied source pixels.
                new FormatConvertedBitmap(temp, Format, null, 0).CopyPixels(new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height), buffer, bufferSize, stride);
            }
            }
            finally
            {
                // Runs for every return inside the try, so each conversion path frees temp,
                // including a path that throws.
                temp.Dispose();
            }
        }

        /// <summary>
        /// Hides the base Clone to return this type; the base result must already be an instance of
        /// this class or the cast throws.
        /// </summary>
        public new BetterFormatConvertedBitmapTest Clone()
        {
            return (BetterFormatConvertedBitmapTest)(object)base.Clone();
        }

        public new BetterFormatConvertedBitmapTest CloneCurrentValue()
        {
            return (BetterFormatConvertedBitmapTest)(object)base.CloneCurrentValue();
        }

        /// <summary>
        /// The base copies its state first, then the destination format is taken from sourceBitmap;
        /// _codePath is not copied, so the copy starts with default(CodePath).
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            _destinationFormat = ((BetterFormatConvertedBitmapTest)(object)sourceBitmap)._destinationFormat;
        }
    }
}
