/*
 * Copies pixels from a source bitmap into a caller's buffer, converting them from the source's
 * pixel layout to a chosen target layout on the way. CopyPixelsCore first finds the source pixels:
 * it reads a MemoryBitmap buffer or a WriteableBitmap back buffer in place, and takes an IppImage
 * copy of the rectangle for any other source. It then tries hand-written per-pixel loops for
 * common pairs. If none of them matches, it makes a fresh IppImage and tries SSE routines, then
 * scalar loops, and finally WPF's FormatConvertedBitmap. The target format is held in _format,
 * which Format reports and CopyCore carries over to clones.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WM = System.Windows.Media;
using WMI = System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    public class BetterFormatConvertedBitmap: ChainedBitmap
    {
        /// <summary>
        /// Target layout that CopyPixelsCore writes into the caller's buffer. base.Format is left
        /// unchanged and serves throughout as the layout of the input pixels.
        /// </summary>
        private PixelFormat _format;

        /// <summary>
        /// Leaves _format at its default value. CopyCore sets it later by copying it from another
        /// instance.
        /// </summary>
        protected BetterFormatConvertedBitmap()
        {
        }

        /// <summary>
        /// format is only stored here. Whether the conversion pair is supported is not checked
        /// until pixels are copied.
        /// </summary>
        public BetterFormatConvertedBitmap(WMI.BitmapSource source, WM.PixelFormat format)
            : base(source)
        {
            _format = format;
        }

        #region Свойства

        /// <summary>
        /// Reports the converted layout rather than the source's, so callers size their buffers and
        /// strides for _format.
        /// </summary>
        public override WM.PixelFormat Format
        {
            get { return _format; }
        }

        #endregion

        /// <summary>
        /// Writes sourceRect, converted to _format, into buffer with the given stride. Each branch
        /// walks rows by stride and columns by pixel, so the buffer must hold sourceRect.Height
        /// rows of at least Width pixels of _format. Most branches are tried in order and the first
        /// matching (input, target) pair wins. A pair that no dedicated branch covers ends in the
        /// WPF converter.
        /// </summary>
        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer,
            int bufferSize, int stride)
        {
            // A disposed MemoryBitmap has no readable memory, so the call returns and leaves the
            // caller's buffer untouched.
            if ((Source is Imaging.BitmapSources.MemoryBitmap) &&
                ((BitmapSources.MemoryBitmap)Source).IsDisposed)
                return;

            // w and h are loop counters shared by every branch. sbpp gives the byte offset of a
            // column. For example, Bgr24 with X = 10, Y = 2 and a source stride of 3000 starts
            // reading at 10*3 + 2*3000 = 6030 bytes into the buffer.
            int w, h, sbpp = Source.Format.BytesPerPixel();
            int srcStride = 0;
            IntPtr src = IntPtr.Zero;
            // Stays null when the pixels are read in place. It is set only for other sources, and
            // it is disposed before the early return below.
            IppImage ipp = null;

            // The MemoryBitmap and WriteableBitmap back buffers are read in place, so src points
            // at the top-left pixel of sourceRect inside the whole image and srcStride is the full
            // image's stride.
            if (Source is Imaging.BitmapSources.MemoryBitmap)
            {
                srcStride = ((Imaging.BitmapSources.MemoryBitmap)Source).Stride;
                src = ((Imaging.BitmapSources.MemoryBitmap)Source).Buffer +
                    sourceRect.X * sbpp + sourceRect.Y * srcStride;
            }
            else if (Source is WMI.WriteableBitmap)
            {
                srcStride = ((WMI.WriteableBitmap)Source).BackBufferStride;
                src = ((WMI.WriteableBitmap)Source).BackBuffer + sourceRect.X * sbpp +
                    sourceRect.Y * srcStride;
            }
            else
            {
                // Other sources are copied into an IppImage holding only the rectangle, so src
                // already points at its first pixel and no X/Y offset is added.
                ipp = new IppImage(Source, sourceRect);
                src = ipp.Buffer;
                srcStride = ipp.Stride;
            }

            // Set by whichever fast branch runs. When it stays false, control moves on to the
            // generic section further down.
            bool ok = false;

            // 16-bit RGBA to float RGBA is handed whole to a native routine that takes the
            // rectangle size by reference.
            if ((base.Format == PixelFormats.Rgba64) && (_format == PixelFormats.Rgba128Float))
            {
                Int32Size size = sourceRect.Size();
                SSE.ImageConvert_Rgba64_Rgba128F(src, srcStride, buffer, stride, ref size);
                ok = true;
            }
            else if ((base.Format == PixelFormats.Bgr24) &&
                ((_format == PixelFormats.Bgr32) || (_format == PixelFormats.Bgra32) ||
                (_format == PixelFormats.Pbgra32)))
            {
                // Bgr24 to a 4-byte BGR layout: the three colour bytes are copied in order and the
                // fourth byte is set to 255. Pbgra32 needs no premultiply because alpha is full.
                byte *u = (byte *)src, v = (byte *)buffer;

                for (h = 0; h < sourceRect.Height; h++)
                {
                    // Both pointers are re-based at every row, because strides can include padding
                    // beyond Width times the bytes per pixel.
                    u = (byte *)(src + h * srcStride);
                    v = (byte *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        *v++ = *u++;
                        *v++ = *u++;
                        *v++ = *u++;
                        *v++ = 255;
                    }
                }

                ok = true;
            }
            else if ((base.Format == PixelFormats.Bgra32) && (_format == PixelFormats.Rgba128Float))
            {
                // Bgra32 bytes B,G,R,A become floats R,G,B,A, so u[2] goes first. Each byte is
                // scaled by 1/255: 255 maps to 1.0 and 128 maps to about 0.502.
                float *v = (float *)buffer;
                byte *u = (byte *)src;

                for (h = 0; h < sourceRect.Height; h++)
                {
                    u = (byte *)(src + h * srcStride);
                    v = (float *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        *v++ = (float)(u[2] / 255.0);
                        *v++ = (float)(u[1] / 255.0);
                        *v++ = (float)(*u / 255.0);
                        *v++ = (float)(u[3] / 255.0);
                        // Advances one source pixel. The writes above moved v by four floats.
                        u += 4;
                    }
                }

                ok = true;
            }
            else if ((base.Format == PixelFormats.Rgba128Float) && (_format == PixelFormats.Bgr24))
            {
                // Float R,G,B,A becomes bytes B,G,R, with alpha dropped. Each value is clamped to
                // 0..1 and rounded: 1.2 gives 255 and 0.5 gives 128 (127.5 + 0.5).
                byte *v = (byte *)buffer;
                float *u = (float *)src;

                for (h = 0; h < sourceRect.Height; h++)
                {
                    u = (float *)(src + h * srcStride);
                    v = (byte *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        *v++ = (byte)(MathHelper.Clamp(u[2], 0.0, 1.0) * 255 + 0.5);
                        *v++ = (byte)(MathHelper.Clamp(u[1], 0.0, 1.0) * 255 + 0.5);
                        *v++ = (byte)(MathHelper.Clamp(*u, 0.0, 1.0) * 255 + 0.5);
                        // Skips all four floats, alpha included, because the output keeps only
                        // three channels.
                        u += 4;
                    }
                }

                ok = true;
            }
            else if (((base.Format == PixelFormats.Bgra32) || (base.Format == PixelFormats.Bgr32)) &&
                (_format == PixelFormats.Bgr24))
            {
                // Four-byte BGR layouts become Bgr24 by copying the colour bytes and skipping the
                // fourth byte of each source pixel.
                for (h = 0; h < sourceRect.Height; h++)
                {
                    byte *u = (byte *)(src + h * srcStride),
                        v = (byte *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        *v++ = *u++;
                        *v++ = *u++;
                        *v++ = *u++;
                        u++;
                    }
                }

                ok = true;
            }
            else if ((base.Format == PixelFormats.Rgba64) && (_format == PixelFormats.Bgr24))
            {
                // 65535 / 257 = 255, so multiplying by 1/257 maps the full 16-bit range onto
                // 0..255. For example, 65535 gives 255.0, which rounds to 255, and 32896 gives
                // 128.
                float conv = 1f / 257;

                for (h = 0; h < sourceRect.Height; h++)
                {
                    // Rgba64 stores R,G,B,A as ushorts. Reading u+2 first writes the channels in
                    // B,G,R order for Bgr24.
                    ushort *u = (ushort *)(src + h * srcStride);
                    byte *v = (byte *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        *v++ = (byte)(*(u + 2) * (double)conv + 0.5);
                        *v++ = (byte)(*(u + 1) * (double)conv + 0.5);
                        *v++ = (byte)(*u * (double)conv + 0.5);
                        u += 4;
                    }
                }

                ok = true;
            }
            else if ((base.Format == PixelFormats.Rgba64) && (_format == PixelFormats.Rgb48))
            {
                // Rgba64 to Rgb48 keeps the three 16-bit colour values in the same order and skips
                // the alpha word.
                for (h = 0; h < sourceRect.Height; h++)
                {
                    ushort *u = (ushort *)(src + h * srcStride);
                    ushort *v = (ushort *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        *v++ = *u++;
                        *v++ = *u++;
                        *v++ = *u++;
                        u++;
                    }
                }

                ok = true;
            }

            // A fast branch has written the buffer. Any IppImage taken for the source is released
            // before returning.
            if (ok)
            {
                if (ipp != null) ipp.Dispose();
                return;
            }

            // The generic section always reads from a new IppImage of the rectangle, so the one
            // taken above is released before it is replaced.
            if (ipp != null) ipp.Dispose();
            ipp = new IppImage(Source, sourceRect);
            try
            {
            // Size of the rectangle, passed by reference to every SSE routine below.
            Int32Size dsize = sourceRect.Size();

            // A 16-byte input with an 8-byte target is treated as float RGBA to 16-bit RGBA. The
            // SSE path is required here, so failing the support or alignment check throws instead
            // of falling back.
            if ((base.Format.BytesPerPixel() == 16) && (_format.BytesPerPixel() == 8))
            {
                if (!SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
                    throw new ArgumentException("Невозможна обработка графических данных " +
                        "из-за разного смещения областей памяти и строк изображения, либо " +
                        "размера строки, либо ЦПУ не поддерживает необходимые наборы команд.");

                // Returning inside the try still reaches the finally block, which disposes ipp.
                SSE.ImageConvert_Rgba128F_Rgba64(ipp.Buffer, ipp.Stride, buffer, stride, ref dsize);
                return;
            }
            else if ((base.Format.BytesPerPixel() == 4) && (_format.BytesPerPixel() == 16))
            {
                // Every 4-byte input to a 16-byte target goes through SSE. An unsupported CPU or
                // misaligned buffer throws ArgumentException.
                if (!SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
                    throw new ArgumentException("Невозможна обработка графических данных " +
                        "из-за разного смещения областей памяти и строк изображения, либо " +
                        "размера строки, либо ЦПУ не поддерживает необходимые наборы команд.");

                // Bgr32 and Pbgra32 go through the Bgra32 routine because the layout is
                // identical. The padding byte of Bgr32 is then read as alpha.
                if (base.Format == PixelFormats.Bgra32)
                {
                    // Only a Bgra32 input can produce premultiplied float output through a
                    // dedicated routine. Every other 4-byte input targeting Prgba128Float takes
                    // the non-premultiplied routines below.
                    if (_format == PixelFormats.Prgba128Float)
                        SSE.ImageConvert_Bgra32_Prgba128F(ipp.Buffer, ipp.Stride, buffer,
                            stride, ref dsize);
                    else
                        SSE.ImageConvert_Bgra32_Rgba128F(ipp.Buffer, ipp.Stride, buffer,
                            stride, ref dsize);
                }
                else if ((base.Format == PixelFormats.Bgr32) || (base.Format == PixelFormats.Pbgra32))
                    SSE.ImageConvert_Bgra32_Rgba128F(ipp.Buffer, ipp.Stride, buffer,
                        stride, ref dsize);
                else
                    SSE.ImageConvert_Rgba32_Rgba128F(ipp.Buffer, ipp.Stride, buffer,
                        stride, ref dsize);
                return;
            }
            else if ((base.Format.BytesPerPixel() == 16) && (_format.BytesPerPixel() == 4))
            {
                // For Bgra32 and Bgr32 targets, a failed check is not an error. Control falls
                // through to the scalar loops after the base copy.
                if ((_format == PixelFormats.Bgra32) || (_format == PixelFormats.Bgr32))
                {
                    if (SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
                    {
                        SSE.ImageConvert_Rgba128F_Bgra32(ipp.Buffer, ipp.Stride,
                            buffer, stride, ref dsize);
                        return;
                    }
                }
                else if (_format != PixelFormats.Pbgra32)
                {
                    // Every other 4-byte target except Pbgra32 requires SSE and throws if the
                    // check fails. Pbgra32 skips this block entirely and is handled by the scalar
                    // loop that writes alpha 255.
                    if (!SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
                        throw new ArgumentException("Невозможна обработка графических данных " +
                            "из-за разного смещения областей памяти и строк изображения, либо " +
                            "размера строки, либо ЦПУ не поддерживает необходимые наборы команд.");

                    // A float input with a 4-byte target other than Bgra32, Bgr32 or Pbgra32 is
                    // converted as RGBA floats to 4-byte RGBA.
                    SSE.ImageConvert_Rgba128F_Rgba32(ipp.Buffer, ipp.Stride, buffer, stride, ref dsize);
                    return;
                }
            }
            else if ((base.Format.BytesPerPixel() == 16) && (_format.BytesPerPixel() == 3))
            {
                // The SSE2 routine signals success with 0. Any other result falls through to the
                // scalar Bgr24 loop.
                if (_format == PixelFormats.Bgr24)
                {
                    if (SSE.ImageConvert_Rgb128F_Bgr24_SSE2(ipp.Buffer, ipp.Stride, buffer,
                        stride, ref dsize) == 0)
                        return;
                }
            }
            else if ((base.Format.BytesPerPixel() == 1) && (_format.BytesPerPixel() == 4))
            {
                // Gray8 to a 4-byte target uses the same Gray8-to-Bgr32 routine for Bgr32, Bgra32
                // and Pbgra32 targets. A nonzero result falls through, and since no scalar loop
                // takes Gray8, the pair ends in the WPF converter.
                if (base.Format == PixelFormats.Gray8)
                {
                    if (_format == PixelFormats.Bgr32)
                    {
                        if (SSE.ImageConvert_Gray8_Bgr32_SSE2(ipp.Buffer, ipp.Stride, buffer,
                            stride, ref dsize) == 0)
                            return;
                    }
                    else if ((_format == PixelFormats.Bgra32) || (_format == PixelFormats.Pbgra32))
                    {
                        if (SSE.ImageConvert_Gray8_Bgr32_SSE2(ipp.Buffer, ipp.Stride, buffer,
                            stride, ref dsize) == 0)
                            return;
                    }
                }
            }
            else if ((base.Format.BytesPerPixel() == 3) && (_format.BytesPerPixel() == 4))
            {
                // Bgr24 to a 4-byte BGR layout. If the routine returns nonzero, the scalar Bgr24
                // loop further down takes over.
                if (base.Format == PixelFormats.Bgr24)
                {
                    if ((_format == PixelFormats.Bgr32) || (_format == PixelFormats.Bgra32) ||
                        (_format == PixelFormats.Pbgra32))
                    {
                        if (SSE.ImageConvert_Bgr24_Bgr32_SSE2(ipp.Buffer, ipp.Stride, buffer,
                            stride, ref dsize) == 0)
                            return;
                    }
                }
            }

            // Fills ipp's buffer with the rectangle through the base implementation. The loops
            // below read it at ipp.Stride in base.Format layout.
            base.CopyPixelsCore(sourceRect, ipp.Buffer, ipp.BufferSize, ipp.Stride);

            // Cleared by any branch that cannot handle the pair. The block after the branches then
            // gives the pair a second chance.
            bool converted = true;

            if ((base.Format == PixelFormats.Rgba128Float) || (base.Format == PixelFormats.Rgb128Float) ||
                (base.Format == PixelFormats.Prgba128Float))
            {
                // Float input to 16-bit RGBA: each colour value is multiplied by 65535 and
                // rounded, so 1.0 gives 65535 and 0.5 gives 32768. Alpha is set to 65535
                // regardless of the source alpha.
                if ((_format == PixelFormats.Rgba64) || (_format == PixelFormats.Prgba64))
                {
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        float *u = (float *)(ipp.Buffer + h * ipp.Stride);
                        ushort *v = (ushort *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            ushort r = (ushort)(*u * 65535.0 + 0.5),
                                g = (ushort)(*(u + 1) * 65535.0 + 0.5),
                                b = (ushort)(*(u + 2) * 65535.0 + 0.5);

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            *(v + 3) = 65535;
                            u += 4;
                            v += 4;
                        }
                    }
                }
                else if (_format == PixelFormats.Rgb48)
                {
                    // Same scaling as above, but three ushorts are written per pixel and the
                    // fourth float is skipped.
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        float *u = (float *)(ipp.Buffer + h * ipp.Stride);
                        ushort *v = (ushort *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            ushort r = (ushort)(*u * 65535.0 + 0.5),
                                g = (ushort)(*(u + 1) * 65535.0 + 0.5),
                                b = (ushort)(*(u + 2) * 65535.0 + 0.5);

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            u += 4;
                            v += 3;
                        }
                    }
                }
                else if ((_format == PixelFormats.Bgra32) || (_format == PixelFormats.Bgr32) ||
                    (_format == PixelFormats.Pbgra32))
                {
                    // Float R,G,B,A becomes bytes in B,G,R order: the variable named r actually
                    // holds the float at u+2. Alpha is written as 255, even for Pbgra32.
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        float *u = (float *)(ipp.Buffer + h * ipp.Stride);
                        byte *v = (byte *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            byte r = (byte)(*(u + 2) * 255.0 + 0.5),
                                g = (byte)(*(u + 1) * 255.0 + 0.5),
                                b = (byte)(*u * 255.0 + 0.5);

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            *(v + 3) = 255;
                            u += 4;
                            v += 4;
                        }
                    }
                }
                else if (_format == PixelFormats.Bgr24)
                {
                    // Same B,G,R byte order as the previous branch, but three bytes per pixel with
                    // no alpha.
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        float *u = (float *)(ipp.Buffer + h * ipp.Stride);
                        byte *v = (byte *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            byte r = (byte)(*(u + 2) * 255.0 + 0.5),
                                g = (byte)(*(u + 1) * 255.0 + 0.5),
                                b = (byte)(*u * 255.0 + 0.5);

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            u += 4;
                            v += 3;
                        }
                    }
                }
                else if (_format == PixelFormats.Rgb24)
                {
                    // Rgb24 keeps the float order R,G,B, so no channels are swapped. 0.25 maps to
                    // 64 (63.75 + 0.5).
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        float *u = (float *)(ipp.Buffer + h * ipp.Stride);
                        byte *v = (byte *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            byte r = (byte)(*u * 255.0 + 0.5),
                                g = (byte)(*(u + 1) * 255.0 + 0.5),
                                b = (byte)(*(u + 2) * 255.0 + 0.5);

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            u += 4;
                            v += 3;
                        }
                    }
                }
                else
                    converted = false;
            }
            else if ((base.Format == PixelFormats.Rgba64) || (base.Format == PixelFormats.Prgba64))
            {
                // 16-bit input to float: each colour is divided by 65535, so 65535 gives 1.0. The
                // fourth float is set to 1 whatever the source alpha was.
                if ((_format == PixelFormats.Rgba128Float) || (_format == PixelFormats.Rgb128Float) ||
                    (_format == PixelFormats.Prgba128Float))
                {
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        ushort *u = (ushort *)(ipp.Buffer + h * ipp.Stride);
                        float *v = (float *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            float r = *u / 65535f, g = *(u + 1) / 65535f,
                                b = *(u + 2) / 65535f;

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            *(v + 3) = 1f;
                            u += 4;
                            v += 4;
                        }
                    }
                }
                else
                    converted = false;
            }
            else if ((base.Format == PixelFormats.Bgr32) || (base.Format == PixelFormats.Bgra32))
            {
                // Swaps B and R and drops the fourth byte to produce Rgb24.
                if (_format == PixelFormats.Rgb24)
                {
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        byte *u = (byte *)(ipp.Buffer + h * ipp.Stride);
                        byte *v = (byte *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            byte r = *(u + 2),
                                g = *(u + 1),
                                b = *u;

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            u += 4;
                            v += 3;
                        }
                    }
                }
                else
                    converted = false;
            }
            else if ((base.Format == PixelFormats.Rgb24) && ((_format == PixelFormats.Bgra32) ||
                (_format == PixelFormats.Bgr32)))
            {
                // Reverses the byte order of the three input channels and appends 255 as the
                // fourth byte.
                for (h = 0; h < sourceRect.Height; h++)
                {
                    byte *u = (byte *)(ipp.Buffer + h * ipp.Stride);
                    byte *v = (byte *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        byte r = *(u + 2),
                            g = *(u + 1),
                            b = *u;

                        *v = r;
                        *(v + 1) = g;
                        *(v + 2) = b;
                        *(v + 3) = 255;
                        u += 3;
                        v += 4;
                    }
                }
            }
            else if ((base.Format == PixelFormats.Bgr24) && ((_format == PixelFormats.Bgra32) ||
                (_format == PixelFormats.Bgr32)))
            {
                // The three bytes are copied in their stored order, with 255 appended as the
                // fourth byte.
                for (h = 0; h < sourceRect.Height; h++)
                {
                    byte *u = (byte *)(ipp.Buffer + h * ipp.Stride);
                    byte *v = (byte *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        byte r = *u,
                            g = *(u + 1),
                            b = *(u + 2);

                        *v = r;
                        *(v + 1) = g;
                        *(v + 2) = b;
                        *(v + 3) = 255;
                        u += 3;
                        v += 4;
                    }
                }
            }
            else if ((base.Format == PixelFormats.Bgr24) && ((_format == PixelFormats.Rgba128Float) ||
                (_format == PixelFormats.Rgb128Float)))
            {
                // Bgr24 to float: bytes B,G,R are written as floats R,G,B scaled by 1/255, with
                // alpha set to 1.
                for (h = 0; h < sourceRect.Height; h++)
                {
                    byte *u = (byte *)(ipp.Buffer + h * ipp.Stride);
                    float *v = (float *)(buffer + h * stride);

                    for (w = 0; w < sourceRect.Width; w++)
                    {
                        float r = *(u + 2) / 255f,
                            g = *(u + 1) / 255f,
                            b = *u / 255f;

                        *v = r;
                        *(v + 1) = g;
                        *(v + 2) = b;
                        *(v + 3) = 1f;
                        u += 3;
                        v += 4;
                    }
                }
            }
            else
                converted = false;

            // These pairs have no dedicated branch above. The last branch here hands any
            // remaining pair to WPF's converter.
            if (!converted)
            {
                // The first three bytes are scaled by 1/255 and written in their stored order,
                // with the fourth float set to 1.
                if (((base.Format == PixelFormats.Bgr32) || (base.Format == PixelFormats.Bgra32)) &&
                    ((_format == PixelFormats.Rgba128Float) || (_format == PixelFormats.Rgb128Float)))
                {
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        byte *u = (byte *)(ipp.Buffer + h * ipp.Stride);
                        float *v = (float *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            float r = *u / 255f,
                                g = *(u + 1) / 255f,
                                b = *(u + 2) / 255f;

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            *(v + 3) = 1f;
                            u += 4;
                            v += 4;
                        }
                    }
                }
                else if (((_format == PixelFormats.Bgr32) || (_format == PixelFormats.Bgra32)) &&
                    (base.Format == PixelFormats.Rgba64))
                {
                    // Takes the high byte of each 16-bit channel, for example 0xABCD gives 0xAB.
                    // Channels are written as B,G,R,A and alpha is kept from the source.
                    for (h = 0; h < sourceRect.Height; h++)
                    {
                        ushort *u = (ushort *)(ipp.Buffer + h * ipp.Stride);
                        byte *v = (byte *)(buffer + h * stride);

                        for (w = 0; w < sourceRect.Width; w++)
                        {
                            byte r = (byte)(*(u + 2) >> 8),
                                g = (byte)(*(u + 1) >> 8),
                                b = (byte)(*u >> 8),
                                a = (byte)(*(u + 3) >> 8);

                            *v = r;
                            *(v + 1) = g;
                            *(v + 2) = b;
                            *(v + 3) = a;
                            u += 4;
                            v += 4;
                        }
                    }
                }
                else
                {
                    // Any other pair is converted by WPF's FormatConvertedBitmap from the copied
                    // source pixels.
                    new WMI.FormatConvertedBitmap(WMI.BitmapSource.Create(sourceRect.Width, sourceRect.Height, 96, 96,
                        base.Format, null, ipp.Buffer, ipp.BufferSize, ipp.Stride), _format, null, 0).CopyPixels(
                        new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height), buffer, bufferSize, stride);
                }
            }

            // The generic path always allocates ipp at the top of this section, so it is released
            // here on every path that leaves it.
            }
            finally
            {
                // Runs whether the generic section returns, throws, or finishes its loops.
                ipp.Dispose();
            }
        }

        #region Методы, не связанные с Freezable

        /// <summary>
        /// Hides the base Clone so callers get this type without casting. The cast relies on
        /// base.Clone producing an instance of this class.
        /// </summary>
        public new BetterFormatConvertedBitmap Clone()
        {
            return (BetterFormatConvertedBitmap)base.Clone();
        }

        /// <summary>
        /// Same typed wrapper as Clone, for the current-value copy.
        /// </summary>
        public new BetterFormatConvertedBitmap CloneCurrentValue()
        {
            return (BetterFormatConvertedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// After the base state is copied, the target format is copied as well. Otherwise a clone
        /// would keep the default format left by the protected constructor. sourceBitmap must be of
        /// this class, or the cast throws InvalidCastException.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            _format = ((BetterFormatConvertedBitmap)sourceBitmap)._format;
        }

        #endregion
    }
}
