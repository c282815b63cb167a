/*
 * Produces a rotated view of a source bitmap, cut to a crop rectangle inside the rotated bounding
 * box. The constructor builds a rotation about the source centre and shifts it so the bounding box
 * starts at the origin. It keeps the inverse of that matrix, so each output pixel is mapped back
 * to a source position (backward mapping). CopyPixelsCore first finds the source region a request
 * needs, then picks one path: direct back-buffer reads for 8-bit and Bgr32/Bgra32 WriteableBitmap
 * sources, an SSE routine for 128-bit formats when CodePath selects it, or scalar loops over a
 * padded copy of that region. Interpolate and CodePath are read on each copy.
 */
using Calretec.Imaging.Helpers;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public unsafe class RotatedBitmap2 : ChainedBitmap
{
    #region Fields

    private bool _interpolate = true;

    private float _angle;
    /// <summary>
    /// _m11 to _offsetY are the inverted matrix's components as floats; they map an output pixel,
    /// in bounding-box coordinates, to a source position.
    /// </summary>
    private float _m11;
    private float _m21;
    private float _m12;
    private float _m22;
    private float _offsetX;
    private float _offsetY;

    private int _pixelWidth;
    private int _pixelHeight;

    /// <summary>
    /// Output-to-source transform in double precision, used to find which source region a request
    /// touches.
    /// </summary>
    private Matrix _invertedMatrix;
    /// <summary>
    /// Crop rectangle in the coordinates of the rotated bounding box; its size is the output size
    /// and its offset is added to every request.
    /// </summary>
    private Int32Rect _cropRect;

    /// <summary>
    /// 256-entry table from an sRGB byte to its linear value, filled only for Bgr32 and Bgra32
    /// sources and read by the Bgr32/Bgra32 back-buffer path.
    /// </summary>
    public float[] _byteToLinear;

    private CodePath _codePath;

    #endregion

    #region Constructors

    /// <summary>
    /// Throws NotSupportedException for any format other than the eight listed. Example: a 100x50
    /// source turned 90 degrees has a bounding box of about 50 by 100, which becomes the output
    /// size when no crop is given.
    /// </summary>
    public RotatedBitmap2(
        BitmapSource source,
        double angle,
        Int32Rect cropRect = default) : base(source)
    {
        if (source.Format != PixelFormats.Indexed8 &&
            source.Format != PixelFormats.Gray8 &&
            source.Format != PixelFormats.Bgr32 &&
            source.Format != PixelFormats.Bgra32 &&
            source.Format != PixelFormats.Rgb128Float &&
            source.Format != PixelFormats.Rgba128Float &&
            source.Format != PixelFormats.Rgb48 &&
            source.Format != PixelFormats.Rgba64)
        {
            throw new NotSupportedException("Format isn't supported.");
        }

        var matrix = Matrix.Identity;
        // The source size is used here, because _pixelWidth and _pixelHeight are not assigned
        // until after the crop rect is known.
        matrix.RotateAt(angle, source.PixelWidth * 0.5, source.PixelHeight * 0.5);
        // Rounded-out bounds of the rotated source; their size is the default output size, and
        // their top-left is moved to the origin below.
        var rect = matrix.Transform(new Rect(0, 0, source.PixelWidth, source.PixelHeight)).AsInt32RectRoundOut();

        // A default crop keeps the whole bounding box.
        if (cropRect == default)
        {
            cropRect = new Int32Rect(0, 0, rect.Width, rect.Height);
        }

        _cropRect = cropRect;
        _pixelWidth = _cropRect.Width;
        _pixelHeight = _cropRect.Height;

        // Translating before inverting makes output (0, 0) the box's top-left, and the inverse
        // then maps output positions back into the source.
        matrix.Translate(-rect.X, -rect.Y);
        matrix.Invert();

        _invertedMatrix = matrix;

        _angle = (float)angle;
        _m11 = (float)matrix.M11;
        _m21 = (float)matrix.M21;
        _m12 = (float)matrix.M12;
        _m22 = (float)matrix.M22;
        _offsetX = (float)matrix.OffsetX;
        _offsetY = (float)matrix.OffsetY;

        // Only the 32-bit byte formats need the linear table.
        if (source.Format == PixelFormats.Bgra32 || source.Format == PixelFormats.Bgr32)
        {
            _byteToLinear = new float[256];

            for (int b = 0; b < 256; b++)
            {
                _byteToLinear[b] = ColorHelper.sRgbToScRgb((byte)b);
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// sourceRect is in output coordinates despite its name. Output pixels whose source position
    /// falls outside the source are written as zeros, with the fourth value set to fully opaque
    /// wherever a fourth channel is written.
    /// </summary>
    protected override void CopyPixelsCore(
        Int32Rect sourceRect,
        nint buffer,
        int bufferSize,
        int stride)
    {
        // adjust source rect according to the crop rect

        sourceRect.X += _cropRect.X;
        sourceRect.Y += _cropRect.Y;

        // get the area of the source bitmap that is needed to perform the transform

        var sr = _invertedMatrix.Transform(sourceRect.AsRect()).AsInt32RectRoundOut().Intersect(new Int32Rect(0, 0, Source.PixelWidth, Source.PixelHeight));

        // sr is the source region covered by the inverse transform of the request, rounded out and
        // clipped to the source; when it is empty the method returns without writing the buffer.
        if (sr.Area() == 0)
        {
            return;
        }

        // process the quick path

        if (Format == PixelFormats.Indexed8 ||
            Format == PixelFormats.Gray8)
        {
            // The back buffer of a WriteableBitmap, or of one wrapped by a CastedBitmap, is read
            // in place without copying; backBufferStart points at sr's top-left byte.
            if (Source is WriteableBitmap wb1 || ((Source is CastedBitmap cb) && cb.Source is WriteableBitmap))
            {
                var wb = Source is WriteableBitmap ? (WriteableBitmap)Source : ((CastedBitmap)Source).Source as WriteableBitmap;
                var backBuffer = wb.BackBuffer;
                var backBufferStride = wb.BackBufferStride;
                var backBufferStart = backBuffer + sr.Y * backBufferStride + sr.X;

                var m11 = _m11;
                var m12 = _m12;
                // Source position, relative to sr, of the request's first pixel. The inverse of a
                // rotation has M21 = -M12 and M22 = M11, so one output column adds (m11, m12) and
                // one output row adds (-m12, m11), and the loops step by addition. At 90 degrees
                // m11 is about 0 and m12 about -1, so each output column moves up one source row.
                var dy = sourceRect.X * m11 + sourceRect.Y * (-m12) + _offsetX - sr.X;
                var dy2 = sourceRect.X * m12 + sourceRect.Y * m11 + _offsetY - sr.Y;

                // Indexed8 bytes are palette indices, so they are never blended and always take
                // the nearest pixel.
                if (Interpolate == true && Format != PixelFormats.Indexed8)
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        var bp = (byte*)(buffer + j * stride);

                        var row_dx = dy;
                        var row_dy = dy2;

                        for (int i = 0; i < sourceRect.Width; i++)
                        {
                            // Truncation picks the top-left sample; the fractions dx and ddy
                            // weight it against its three neighbours.
                            int x = (int)row_dx;
                            int y = (int)row_dy;

                            // The bounds check covers only the top-left sample; at the last column
                            // or row of the back buffer the right and bottom neighbours fall back to it.
                            if (x >= 0 && x < sr.Width && y >= 0 && y < sr.Height)
                            {
                                // get source pixels

                                var dx = row_dx - x;
                                var ddy = row_dy - y;

                                var c = (byte*)(backBufferStart + y * backBufferStride + x);
                                var r = sr.X + x + 1 < wb.PixelWidth ? c + 1 : c;
                                var b = sr.Y + y + 1 < wb.PixelHeight ? (byte*)(backBufferStart + (y + 1) * backBufferStride + x) : c;
                                // l is b shifted by the same step as r, so it inherits both edge
                                // clamps; the blended value is rounded by adding 0.5 before the
                                // byte cast.
                                var l = b + (r - c);

                                // Y = (1 - dx) * (1 - dy) * S00 + dx * (1 - dy) * S10 + dy * (1 - dx) * S01 + dx * dy * S11

                                *bp++ = (byte)(MathHelper.Lerp(MathHelper.Lerp(*c, *r, dx), MathHelper.Lerp(*b, *l, dx), ddy) + 0.5);
                            }
                            else
                            {
                                *bp++ = 0;
                            }

                            // advance in the internal matrix

                            row_dx += m11;
                            row_dy += m12;
                        }

                        // advance in the internal matrix

                        dy -= m12;
                        dy2 += m11;
                    }
                }
                else
                {
                    for (int j = 0; j < sourceRect.Height; j++)
                    {
                        var bp = (byte*)(buffer + j * stride);

                        var row_dx = dy;
                        var row_dy = dy2;

                        for (int i = 0; i < sourceRect.Width; i++)
                        {
                            // Adding 0.5 before truncation rounds to the nearest pixel for
                            // non-negative positions.
                            int x = (int)(row_dx + 0.5);
                            int y = (int)(row_dy + 0.5);

                            if (x >= 0 && x < sr.Width && y >= 0 && y < sr.Height)
                            {
                                // get source pixels

                                var c = (byte*)(backBufferStart + y * backBufferStride + x);

                                *bp++ = *c;
                            }
                            else
                            {
                                *bp++ = 0;
                            }

                            // advance in the internal matrix

                            row_dx += m11;
                            row_dy += m12;
                        }

                        // advance in the internal matrix

                        dy -= m12;
                        dy2 += m11;
                    }
                }

                return;
            }
        }

        // This path needs the source itself to be a WriteableBitmap; a CastedBitmap here falls
        // through to the general copy.
        if (Format == PixelFormats.Bgr32 ||
            Format == PixelFormats.Bgra32)
        {
            if (Source is WriteableBitmap wb2)
            {
                var backBuffer = wb2.BackBuffer;
                var backBufferStride = wb2.BackBufferStride;
                // Four bytes per pixel.
                var backBufferStart = backBuffer + sr.Y * backBufferStride + sr.X * 4;

                var m11 = _m11;
                var m12 = _m12;
                var dy = sourceRect.X * m11 + sourceRect.Y * (-m12) + _offsetX - sr.X;
                var dy2 = sourceRect.X * m12 + sourceRect.Y * m11 + _offsetY - sr.Y;

                for (int j = 0; j < sourceRect.Height; j++)
                {
                    var bp = (byte*)(buffer + j * stride);

                    var row_dx = dy;
                    var row_dy = dy2;

                    for (int i = 0; i < sourceRect.Width; i++)
                    {
                        int x = (int)row_dx;
                        int y = (int)row_dy;

                        if (x >= 0 && x < sr.Width && y >= 0 && y < sr.Height)
                        {
                            // get source pixels

                            var dx = row_dx - x;
                            var ddy = row_dy - y;

                            var c = (byte*)(backBufferStart + y * backBufferStride + x * 4);
                            var r = sr.X + x + 1 < wb2.PixelWidth ? c + 4 : c;
                            var b = sr.Y + y + 1 < wb2.PixelHeight ? (byte*)(backBufferStart + (y + 1) * backBufferStride + x * 4) : c;
                            // Neighbours clamp at the back buffer's right and bottom edges, as in
                            // the 8-bit path.
                            var l = b + (r - c);

                            /*
                             * This is the normal lerp. Note that ScRgb values have different intensity, since sRGB is not linear!!
                             * So sliding the scale between black and white is not the same as between 0 and the chanel color.
                             */

                            for (int k = 0; k < 3; k++)
                            {
                                // The three colour bytes are blended in linear light through
                                // _byteToLinear and converted back to sRGB; c, r, b and l advance
                                // one byte per channel, so after the loop they point at the fourth
                                // byte, which is blended as stored.
                                var lerp = MathHelper.Lerp(MathHelper.Lerp(_byteToLinear[*c++], _byteToLinear[*r++], dx), MathHelper.Lerp(_byteToLinear[*b++], _byteToLinear[*l++], dx), ddy);
                                *bp++ = ColorHelper.ScRgbTosRgb(lerp);
                            }

                            // alpha

                            *bp++ = (byte)(MathHelper.Lerp(MathHelper.Lerp(*c, *r, dx), MathHelper.Lerp(*b, *l, dx), ddy) + 0.5);
                        }
                        else
                        {
                            *bp++ = 0;
                            *bp++ = 0;
                            *bp++ = 0;
                            *bp++ = 255;
                        }

                        // advance in the internal matrix

                        row_dx += m11;
                        row_dy += m12;
                    }

                    // advance in the internal matrix

                    dy -= m12;
                    dy2 += m11;
                }

                return;
            }
        }

        /*
         * This is copying to the memory using the backward mapping instead of the forward mapping. This means that we need
         * to have access to the pixels of the source.
         * 
         * The advantage of the backward mapping is that it is convenient for the interpolation - it is always well defined
         * for all of the sourceRect's pixels.
         */

        // get the area of the source bitmap that is needed to perform the transform

        var stride_s = sr.Width + 3;
        // The region sr is copied through the base class into a 64-byte-aligned block whose rows
        // hold sr.Width + 3 pixels and which has sr.Height + 3 rows.
        var pixelFormatSize = Source.Format.BytesPerPixel();
        // copiedBufferSize is the row stride in bytes, not a total size.
        var copiedBufferSize = stride_s * pixelFormatSize;
        using var wholeRotated = new AlignedMemory(copiedBufferSize * (sr.Height + 3), 64, false);

        // Data starts one row plus 16 bytes into the block, so reads one pixel past the right or
        // bottom edge of sr stay inside the allocation.
        var copiedBuffer = wholeRotated.DangerousGetHandle() + (copiedBufferSize + 16);

        // The base writes sr.Height rows at that stride.
        base.CopyPixelsCore(sr, copiedBuffer, copiedBufferSize * sr.Height, copiedBufferSize);

        // handle SSE path

        if (CodePath == CodePath.SSE && SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride))
        {
            // The SSE routine runs only when CodePath is SSE, SSE.CheckSupportAndAlignments
            // accepts the destination, and the format has 128 bits per pixel; otherwise the scalar
            // paths below run.
            if (Format.BitsPerPixel == 128)
            {
                var matrix = new XMMatrixF
                {
                    M11 = _m11,
                    M21 = _m21,
                    M12 = _m12,
                    M22 = _m22,
                    OffsetX = _offsetX,
                    OffsetY = _offsetY,
                };

                // The routine receives the full matrix, the copied region and the request, and
                // fills the destination itself.
                SSE.Transform_Rgba128F_SSE(copiedBuffer, copiedBufferSize, ref sr, buffer, stride, ref sourceRect, ref matrix);

                return;
            }
        }

        // handle the general path

        if (Format == PixelFormats.Rgba64 ||
            Format == PixelFormats.Rgb48)
        {
            // Rgba64 and Rgb48 compute each position from the full matrix instead of stepping, in
            // absolute source coordinates; initialOffsetX and initialOffsetY convert them into the
            // copied region.
            int initialOffsetX = sr.X;
            int initialOffsetY = sr.Y;

            // Positions must lie at least one pixel inside the limits taken from the base class's
            // PixelWidth and PixelHeight, so the right and lower neighbours exist without
            // clamping.
            int ssSr = base.PixelWidth - 1;
            int ssSr2 = base.PixelHeight - 1;

            for (int j = 0, row_dy = sourceRect.Y; j < sourceRect.Height; j++, row_dy++)
            {
                var bp = (ushort*)(buffer + j * stride);

                var rmAddBase = row_dy * _m21 + _offsetX; // adding row matrix values

                for (int i = 0, row_dx = sourceRect.X; i < sourceRect.Width; i++, row_dx++)
                {
                    var rmAdd = row_dx * _m12 + _offsetY; // adding row matrix values

                    var dx = row_dx * _m11 + rmAddBase;
                    var dy = row_dy * _m22 + rmAdd;

                    if (dx >= 0 && dx < ssSr && dy >= 0 && dy < ssSr2)
                    {
                        // get source pixels

                        var x1 = (int)dx;
                        var y1 = (int)dy;

                        var dxx = (float)(dx - x1);
                        var dyy = (float)(dy - y1);

                        var x = x1 - initialOffsetX;
                        var y = y1 - initialOffsetY;

                        // pixelFormatSize is 8 bytes for Rgba64 and 6 for Rgb48.
                        var c = (ushort*)(copiedBuffer + y * copiedBufferSize + x * pixelFormatSize);
                        // A pointer step of one pixel's ushorts reaches the right neighbour, for
                        // both three- and four-channel pixels.
                        var r = c + pixelFormatSize / 2;
                        var b = (ushort*)(copiedBuffer + (y + 1) * copiedBufferSize + x * pixelFormatSize);
                        var l = b + pixelFormatSize / 2;

                        // R channel

                        var R1 = MathHelper.Lerp(*c++, *r++, dxx);
                        var R2 = MathHelper.Lerp(*b++, *l++, dxx);

                        *bp++ = MathHelper.Lerp(R1, R2, dyy);

                        // G channel

                        var G1 = MathHelper.Lerp(*c++, *r++, dxx);
                        var G2 = MathHelper.Lerp(*b++, *l++, dxx);

                        *bp++ = MathHelper.Lerp(G1, G2, dyy);

                        // B channel

                        var B1 = MathHelper.Lerp(*c++, *r++, dxx);
                        var B2 = MathHelper.Lerp(*b++, *l++, dxx);
                            
                        *bp++ = MathHelper.Lerp(B1, B2, dyy);

                        // A channel

                        var A1 = MathHelper.Lerp(*c, *r, dxx);
                        var A2 = MathHelper.Lerp(*b, *l, dxx);

                        // Only Rgba64 stores a fourth value; for Rgb48, A1 and A2 are computed but
                        // not written.
                        if (pixelFormatSize == 8) *bp++ = MathHelper.Lerp(A1, A2, dyy);
                     }
                    else
                    {
                        *bp++ = 0;
                        *bp++ = 0;
                        *bp++ = 0;
                        // Out-of-source pixels are black, and opaque for Rgba64.
                        if (pixelFormatSize == 8) *bp++ = 65535;
                    }
                }
            }
        }
        else if (pixelFormatSize == 1 || pixelFormatSize == 4)
        {
            // 8-bit and 32-bit sources not read through a back buffer above are sampled per byte
            // from the copied region; Indexed8 always takes the nearest pixel.
            bool blend = Interpolate && Format != PixelFormats.Indexed8;
            float m11 = _m11;
            float m12 = _m12;
            // Same incremental stepping as the back-buffer paths, relative to the copied region
            // sr.
            float dy = sourceRect.X * m11 + sourceRect.Y * (-m12) + _offsetX - sr.X;
            float dy2 = sourceRect.X * m12 + sourceRect.Y * m11 + _offsetY - sr.Y;

            for (int j = 0; j < sourceRect.Height; j++)
            {
                byte* bp = (byte*)(buffer + j * stride);

                float row_dx = dy;
                float row_dy = dy2;

                for (int i = 0; i < sourceRect.Width; i++)
                {
                    // Blending truncates to the top-left sample, while nearest mode rounds.
                    int x = blend ? (int)row_dx : (int)(row_dx + 0.5);
                    int y = blend ? (int)row_dy : (int)(row_dy + 0.5);

                    if (x >= 0 && x < sr.Width && y >= 0 && y < sr.Height)
                    {
                        float dx = row_dx - x;
                        float ddy = row_dy - y;

                        var c = (byte*)(copiedBuffer + y * copiedBufferSize + x * pixelFormatSize);
                        var r = x + 1 < sr.Width ? c + pixelFormatSize : c;
                        var b = y + 1 < sr.Height ? c + copiedBufferSize : c;
                        // Neighbours clamp at the edge of sr rather than at the edge of the
                        // source.
                        var l = b + (r - c);

                        // All pixelFormatSize bytes, colour included, are blended as stored,
                        // without the linear table.
                        for (int k = 0; k < pixelFormatSize; k++)
                        {
                            *bp++ = blend ? (byte)(MathHelper.Lerp(MathHelper.Lerp(c[k], r[k], dx), MathHelper.Lerp(b[k], l[k], dx), ddy) + 0.5) : c[k];
                        }
                    }
                    else
                    {
                        // Outside the source, byte 3 (the fourth byte of a 32-bit pixel) is 255
                        // and all other bytes are 0.
                        for (int k = 0; k < pixelFormatSize; k++)
                        {
                            *bp++ = (byte)(k == 3 ? 255 : 0);
                        }
                    }

                    row_dx += m11;
                    row_dy += m12;
                }

                dy -= m12;
                dy2 += m11;
            }
        }
        else
        {
            // Pixels are handled as four floats each; Rgb128Float and Rgba128Float are the
            // accepted formats with 16-byte pixels.
            float m11 = _m11;
            float m12 = _m12;
            float dy = sourceRect.X * m11 + sourceRect.Y * (-m12) + _offsetX - sr.X;
            float dy2 = sourceRect.X * m12 + sourceRect.Y * m11 + _offsetY - sr.Y;

            for (int j = 0; j < sourceRect.Height; j++)
            {
                float* bp = (float*)(buffer + j * stride);

                float row_dx = dy;
                float row_dy = dy2;

                for (int i = 0; i < sourceRect.Width; i++)
                {
                    int x = (int)row_dx;
                    int y = (int)row_dy;

                    if (x >= 0 && x < sr.Width && y >= 0 && y < sr.Height)
                    {
                        // get source pixels

                        float dx = row_dx - x;
                        float ddy = row_dy - y;

                        var c = (float*)(copiedBuffer + y * copiedBufferSize + x * pixelFormatSize);
                        // r and b are not clamped; at the last column or row they read the copied
                        // buffer's padding.
                        var r = c + 4;
                        var b = (float*)(copiedBuffer + (y + 1) * copiedBufferSize + x * pixelFormatSize);
                        var l = b + 4;

                        // R

                        var R1 = MathHelper.Lerp(*c++, *r++, dx);
                        var R2 = MathHelper.Lerp(*b++, *l++, dx);

                        *bp++ = (float)MathHelper.Lerp(R1, R2, ddy);

                        // G

                        var G1 = MathHelper.Lerp(*c++, *r++, dx);
                        var G2 = MathHelper.Lerp(*b++, *l++, dx);

                        *bp++ = (float)MathHelper.Lerp(G1, G2, ddy);

                        // B

                        var B1 = MathHelper.Lerp(*c++, *r++, dx);
                        var B2 = MathHelper.Lerp(*b++, *l++, dx);

                        *bp++ = (float)MathHelper.Lerp(B1, B2, ddy);

                        // A

                        var A1 = MathHelper.Lerp(*c, *r, dx);
                        var A2 = MathHelper.Lerp(*b, *l, dx);

                        *bp++ = (float)MathHelper.Lerp(A1, A2, ddy);
                    }
                    else
                    {
                        *bp++ = 0;
                        *bp++ = 0;
                        *bp++ = 0;
                        *bp++ = 1;
                    }

                    row_dx += m11;
                    row_dy += m12;
                }

                dy -= m12;
                dy2 += m11;
            }
        }
    }

    /// <summary>
    /// Typed wrappers over the base Clone and CloneCurrentValue; CopyCore only delegates to the
    /// base copy.
    /// </summary>
    public RotatedBitmap2 Clone()
    {
        return (RotatedBitmap2)base.Clone();
    }

    public RotatedBitmap2 CloneCurrentValue()
    {
        return (RotatedBitmap2)base.CloneCurrentValue();
    }

    protected override void CopyCore(
        CustomBitmap sourceBitmap,
        bool useCurrentValue,
        bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Only the Gray8 back-buffer path and the general 1- and 4-byte path read this; the
    /// Bgr32/Bgra32 back-buffer, 16-bit-channel and float paths always blend.
    /// </summary>
    public bool Interpolate
    {
        get => _interpolate;
        set => _interpolate = value;
    }

    /// <summary>
    /// Only CodePath.SSE is checked, and only for 128-bit-per-pixel formats.
    /// </summary>
    public CodePath CodePath
    {
        get => _codePath;
        set => _codePath = value;
    }

    #endregion

    #region Read-Only Properties

    /// <summary>
    /// The output size is the crop size, not the source size.
    /// </summary>
    public override int PixelWidth => _pixelWidth;

    public override int PixelHeight => _pixelHeight;

    #endregion
}
