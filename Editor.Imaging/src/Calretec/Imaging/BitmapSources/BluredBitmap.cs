/*
 * Produces a Gaussian-blurred view of a chained source bitmap, computing the blur on demand each
 * time CopyPixelsCore is asked for a rectangle. The constructor and CopyCore set sigma and build a
 * normalized kernel whose length fixes the blur radius. CopyPixelsCore then picks a routine by
 * pixel size and CodePath. The C# routines share one scheme: copy the requested rectangle plus up
 * to one radius of margin from the base, blur each needed source row horizontally into a ring of
 * float rows, then combine those rows vertically for each output row. When Mask is set, the two C#
 * routines that CopyPixelsCore calls blend each blurred pixel with the source pixel by the mask
 * value.
 */
namespace Calretec.Imaging.BitmapSources
{
    using System;
    using System.Windows;
    using System.Windows.Media.Imaging;

    public class BluredBitmap : ChainedBitmap
    {
        /// <summary>
        /// Standard deviation of the blur. It fixes the kernel length, and a zero value makes
        /// CopyPixelsCore pass pixels through unchanged.
        /// </summary>
        private double sigma;

        /// <summary>
        /// Normalized weights of odd length 2*kr+1, centred at index kr. Every routine derives its
        /// radius kr from this length, so the kernel must exist before pixels are copied.
        /// </summary>
        private float[] kernel;
        /// <summary>
        /// Optional per-pixel blend weight. When it is null, the blurred value is written as it is.
        /// </summary>
        private MaskEvaluator mask;
        /// <summary>
        /// Selects the implementation used for 128-bit formats.
        /// </summary>
        private CodePath codePath;

        /// <summary>
        /// Leaves sigma at zero and kernel null until CopyCore sets them.
        /// </summary>
        protected BluredBitmap() { }

        public BluredBitmap(BitmapSource source, double sigma)
            : base(source)
        {
            this.sigma = sigma;
            PrecomputeKernel();
        }

        public MaskEvaluator Mask
        {
            get => mask;
            set => mask = value;
        }

        /// <summary>
        /// Returns early when a kernel already exists, so the kernel is built once per instance.
        /// </summary>
        private void PrecomputeKernel()
        {
            if (kernel != null)
                return;

            var gauss = new Gaussian(sigma);
            // The length is 2*n+1 with n = ceil(3*sigma), giving three standard deviations on each
            // side. Sigma 1.5 gives n 5 and 11 taps; sigma 0.2 gives n 1 and 3 taps. Max is
            // applied before the int cast, so the count stays odd.
            kernel = gauss.KernelFloat(1 + (int)Math.Ceiling(sigma * 3).Max(1) * 2, normalize: true);
        }

        public CodePath CodePath
        {
            get => codePath;
            set => codePath = value;
        }

        /// <summary>
        /// Box blur over 64-bit pixels read as four 16-bit channels. The kernel is used only for
        /// its length: every tap weighs the same, and each output is the plain average of the
        /// samples inside the bitmap. Unlike the other routines, it recomputes every neighbouring
        /// horizontal row for each output row.
        /// </summary>
        private unsafe void BlurRgba64F_normalized(Int32Rect sourceRect, nint buffer, int stride)
        {
            var kr = (kernel.Length - 1) / 2;
            // sx, sy, ex and ey are the margins that can be read around sourceRect, each limited
            // to the radius and to the distance to the bitmap edge. With kr 5 and sourceRect.X 2,
            // sx is 2, so the left margin stops at the bitmap edge.
            var sx = sourceRect.X.Min(kr);
            var sy = sourceRect.Y.Min(kr);
            var ex = (PixelWidth - sourceRect.Right()).Min(kr);
            var ey = (PixelHeight - sourceRect.Bottom()).Min(kr);
            // The padded rectangle is fetched from the base in a single copy.
            var fillRect = sourceRect.Inflate(sx, sy, ex, ey);
            const int Bpp = sizeof(ushort) * 4;

            var sourceStrip = fillRect.Width * Bpp;
            var sourceBufferSize = sourceStrip * fillRect.Height;
            nint sourceBuffer = new AlignedMemory(sourceBufferSize, 16).DangerousGetHandle();

            base.CopyPixelsCore(fillRect, sourceBuffer, sourceBufferSize, sourceStrip);
            // Moves the pointer to sourceRect's top-left inside the padded copy, so negative row
            // and column offsets, up to the margins, address margin pixels.
            sourceBuffer += (sy * sourceStrip + sx * Bpp);

            var es = sourceRect.Width * sizeof(float) * 4;
            // A ring of kernel.Length float rows, one per source row in the window. Source row r
            // lands in slot r mod kernel.Length; at most that many consecutive rows are live at
            // once, so no two collide.
            var accBuffers = new AlignedMemory(es * kernel.Length, 16);
            var accPointer = accBuffers.DangerousGetHandle();
            var ends = new float*[kernel.Length];

            // xf is the last readable row index and yf the last readable column index, both
            // relative to sourceRect's origin.
            var xf = sourceRect.Height + ey - 1;
            var yf = sourceRect.Width + ex - 1;

            for (var y = 0; y < sourceRect.Height; ++y)
            {
                var d = (ushort*)(buffer + y * stride);

                // y1b rows above and y1e rows below output row y lie inside the bitmap. At y 0
                // with no top margin, y1b is 0, so only the lower half of the window is used.
                var y1b = kr.Min(y + sy);
                var y1e = kr.Min(xf - y);

                for (var y1 = -y1b; y1 <= y1e; ++y1)
                {
                    // Adding kernel.Length keeps the modulo operand positive, since y + y1 can be
                    // as low as -kr.
                    var Y = (y + y1 + kernel.Length) % kernel.Length;
                    var s = (ushort*)(sourceBuffer + (y + y1) * sourceStrip);
                    var end = (float*)(accPointer + Y * es);
                    ends[y1 + kr] = end;

                    for (var x = 0; x < sourceRect.Width; ++x)
                    {
                        int x1e;
                        int x1b;

                        // x1e columns to the left and x1b to the right are available. With kr 2 at
                        // x 0 and no left margin, 3 samples are averaged and t is 1/3.
                        x1e = kr.Min(x + sx);
                        x1b = kr.Min(yf - x);

                        float r = 0;
                        float g = 0;
                        float b = 0;
                        float a = 0;

                        for (var x1 = -x1e; x1 <= x1b; ++x1)
                        {
                            r += s[x1 * 4];
                            g += s[x1 * 4 + 1];
                            b += s[x1 * 4 + 2];
                            a += s[x1 * 4 + 3];
                        }

                        var t = 1f / (x1b + x1e + 1);
                        end[0] = r * t;
                        end[1] = g * t;
                        end[2] = b * t;
                        end[3] = a * t;

                        end += 4;
                        s += 4;
                    }
                }

                // Vertical pass. Each ends pointer walks along its row, so afterwards the pointers
                // sit past the row ends; the next output row reassigns them.
                for (var x = 0; x < sourceRect.Width; ++x)
                {
                    float r = 0;
                    float g = 0;
                    float b = 0;
                    float a = 0;

                    for (var y1 = -y1b; y1 <= y1e; ++y1)
                    {
                        r += *ends[y1 + kr]++;
                        g += *ends[y1 + kr]++;
                        b += *ends[y1 + kr]++;
                        a += *ends[y1 + kr]++;
                    }

                    var t = 1f / (y1b + y1e + 1);
                    d[0] = (ushort)(r * t);
                    d[1] = (ushort)(g * t);
                    d[2] = (ushort)(b * t);
                    d[3] = (ushort)(a * t);
                    d += 4;
                }
            }
        }

        /// <summary>
        /// Same separable scheme as the box version, but each tap is weighted by the kernel and
        /// divided by the sum of the taps actually used. Horizontal rows are cached across output
        /// rows: ends[i] holds the row at offset i - kr from the current row and is filled only
        /// while it is null.
        /// </summary>
        private unsafe void BlurRgba64F(Int32Rect sourceRect, nint buffer, int stride)
        {
            ushort* d;
            int y1, bi;
            float* end;
            float*[] ends;
            float t;
            int bx;
            var kr = (this.kernel.Length - 1) / 2;
            var sx = sourceRect.X.Min(kr);
            var sy = sourceRect.Y.Min(kr);
            var ex = (PixelWidth - sourceRect.Right()).Min(kr);
            var ey = (PixelHeight - sourceRect.Bottom()).Min(kr);
            var kernelLength = this.kernel.Length;
            var fillRect = sourceRect.Inflate(sx, sy, ex, ey);
            var sourceStrip = fillRect.Width * 4 * sizeof(ushort);
            var sourceBufferSize = sourceStrip * fillRect.Height;
            AlignedMemory _sourceBuffer = new AlignedMemory(sourceBufferSize, 16);
            var sourceBuffer = _sourceBuffer.DangerousGetHandle();
            base.CopyPixelsCore(fillRect, sourceBuffer, sourceBufferSize, sourceStrip);
            sourceBuffer += (sy * sourceStrip + sx * 4 * sizeof(ushort));
            int accStrip;

            accStrip = sourceRect.Width * 4 * sizeof(float);
            var accBuffers = new AlignedMemory(accStrip * this.kernel.Length, 16);
            var accPointer = accBuffers.DangerousGetHandle();
            ends = new float*[this.kernel.Length];

            var xf = sourceRect.Height + ey - 1;
            var yf = sourceRect.Width + ex - 1;
            float r;
            float g;
            float b;
            float a;
            float w;
            for (var y = 0; y < sourceRect.Height; ++y)
            {
                d = (ushort*)(buffer + y * stride);
                var y1b = kr.Min(y + sy);
                var y1e = kr.Min(xf - y);
                for (y1 = -y1b; y1 <= y1e; ++y1)
                {
                    end = ends[y1 + kr];
                    // A non-null slot holds a row already blurred for an earlier output row, so it
                    // is reused rather than recomputed.
                    if ((nint)end != nint.Zero)
                        continue;

                    var Y = (y + y1 + kernelLength) % kernelLength;
                    var s = (ushort*)(sourceBuffer + (y + y1) * sourceStrip);
                    end = (float*)(accPointer + Y * accStrip);
                    ends[y1 + kr] = end;

                    for (var x = 0; x < sourceRect.Width; ++x)
                    {
                        var x1e = kr.Min(x + sx);
                        var x1b = kr.Min(yf - x);
                        r = 0;
                        g = 0;
                        b = 0;
                        a = 0;
                        w = 0;

                        float a1;
                        var s1 = s - x1e * 4;
                        // k1 starts at the tap for the leftmost available sample, so taps stay
                        // aligned with offsets when the left side is cut off.
                        var k1 = kr - x1e;
                        for (var x1 = -x1e; x1 <= x1b; ++x1, ++k1)
                        {
                            a1 = this.kernel[k1];
                            w += a1;
                            r += *s1++ * a1;
                            g += *s1++ * a1;
                            b += *s1++ * a1;
                            a += *s1++ * a1;
                        }
                        // Dividing by w renormalizes a truncated window: with 5 taps and only the
                        // centre and right two in range, w is the sum of those three taps rather
                        // than 1, so edge pixels keep their brightness.
                        t = 1f / w;
                        *end++ = r * t;
                        *end++ = g * t;
                        *end++ = b * t;
                        *end++ = a * t;

                        s += 4;
                    }
                }

                for (var x = 0; x < sourceRect.Width; ++x)
                {
                    r = 0;
                    g = 0;
                    b = 0;
                    a = 0;
                    w = 0;

                    float a1;
                    // ki aligns the first vertical tap with the topmost available row, as k1 does
                    // horizontally.
                    var ki = kr - y1b;
                    for (y1 = -y1b; y1 <= y1e; ++y1, ++ki)
                    {
                        a1 = this.kernel[ki];
                        w += a1;

                        r += *ends[y1 + kr]++ * a1;
                        g += *ends[y1 + kr]++ * a1;
                        b += *ends[y1 + kr]++ * a1;
                        a += *ends[y1 + kr]++ * a1;
                    }

                    t = 1f / w;
                    *d++ = (ushort)(r * t);
                    *d++ = (ushort)(g * t);
                    *d++ = (ushort)(b * t);
                    *d++ = (ushort)(a * t);
                }

                // restore ends to left side
                for (bi = -y1b; bi <= y1e; ++bi)
                    ends[bi + kr] -= (sourceRect.Width * 4);

                // nulify outside, rotate
                for (bx = 1; bx < kernelLength; ++bx)
                    ends[bx - 1] = ends[bx];
                // The rewind above is needed because the vertical pass advanced every used pointer
                // by one row. After the shift, slot i refers to offset i - kr from the next output
                // row. That row's new bottom neighbour is not computed yet, so its slot is cleared
                // to make the horizontal pass fill it.
                ends[kernelLength - 1] = default;
            }
        }

        /// <summary>
        /// Called for 64-bit formats. Each pixel is read as four 16-bit channels; the first three
        /// are blurred with kernel weights renormalized near edges, and the fourth is copied from
        /// the source. Accumulator rows hold three floats per pixel, and both aligned buffers are
        /// released by using when the method returns.
        /// </summary>
        private unsafe void BlurRgba48F(Int32Rect sourceRect, nint buffer, int stride)
        {
            float* end;
            var kr = (kernel.Length - 1) / 2;
            int x1;
            ushort* s;
            int y1;
            ushort* d;
            float t, aa;
            int y2;
            int x2;
            var sx = sourceRect.X.Min(kr);
            var sy = sourceRect.Y.Min(kr);
            var ex = (PixelWidth - sourceRect.Right()).Min(kr);
            var ey = (PixelHeight - sourceRect.Bottom()).Min(kr);
            var fillRect = sourceRect.Inflate(sx, sy, ex, ey);
            var sourceStrip = fillRect.Width * 4 * sizeof(ushort);
            var sourceBufferSize = sourceStrip * fillRect.Height;
            using AlignedMemory _sourceBuffer = new AlignedMemory(sourceBufferSize, 16);
            var sourceBuffer = _sourceBuffer.DangerousGetHandle();
            base.CopyPixelsCore(fillRect, sourceBuffer, sourceBufferSize, sourceStrip);
            sourceBuffer += (sy * sourceStrip + sx * 4 * sizeof(ushort));
            var accStrip = sourceRect.Width * 3 * sizeof(float);
            using var accBuffers = new AlignedMemory(accStrip * kernel.Length, 16);
            var accPointer = accBuffers.DangerousGetHandle();
            var ends = new float*[kernel.Length];

            var xf = sourceRect.Height + ey - 1;
            var yf = sourceRect.Width + ex - 1;
            for (var y = 0; y < sourceRect.Height; ++y)
            {
                d = (ushort*)(buffer + y * stride);
                var y1b = kr.Min(y + sy);
                var y1e = kr.Min(xf - y);
                for (y1 = -y1b; y1 <= y1e; ++y1)
                {
                    end = ends[y1 + kr];
                    if ((nint)end != nint.Zero)
                        continue;

                    var Y = (y + y1 + kernel.Length) % kernel.Length;
                    s = (ushort*)(sourceBuffer + (y + y1) * sourceStrip);
                    end = (float*)(accPointer + Y * accStrip);
                    ends[y1 + kr] = end;

                    for (var x = 0; x < sourceRect.Width; ++x)
                    {
                        int x1e;
                        int x1b;

                        x1e = kr.Min(x + sx);
                        x1b = kr.Min(yf - x);

                        float r = 0;
                        float g = 0;
                        float b = 0;
                        float a1 = 0;

                        for (x1 = -x1e; x1 <= x1b; ++x1)
                        {
                            // Taps are indexed by offset directly, which matches the running index
                            // in BlurRgba64F.
                            aa = kernel[x1 + kr];
                            r += s[x1 * 4] * aa;
                            g += s[x1 * 4 + 1] * aa;
                            b += s[x1 * 4 + 2] * aa;
                            a1 += aa;
                        }

                        var t1 = 1f / a1;
                        end[0] = r * t1;
                        end[1] = g * t1;
                        end[2] = b * t1;

                        end += 3;
                        s += 4;
                    }
                }

                // s is reset to row y of sourceRect in the padded copy, supplying the unblurred
                // pixel for the mask blend and for alpha.
                s = (ushort*)(sourceBuffer + y * sourceStrip);
                for (var x = 0; x < sourceRect.Width; ++x)
                {
                    float r = 0;
                    float g = 0;
                    float b = 0;
                    float a = 0;

                    for (y1 = -y1b; y1 <= y1e; ++y1)
                    {
                        aa = kernel[y1 + kr];
                        r += *ends[y1 + kr]++ * aa;
                        g += *ends[y1 + kr]++ * aa;
                        b += *ends[y1 + kr]++ * aa;
                        a += aa;
                    }
                    t = 1f / a;

                    if (mask == null)
                    {
                        *d++ = (ushort)(r * t);
                        *d++ = (ushort)(g * t);
                        *d++ = (ushort)(b * t);
                    }
                    else
                    {
                        // The mask is sampled in bitmap coordinates, so a pixel gets the same
                        // weight whichever rectangle is requested. Each blended channel is clamped
                        // to 0..65535 before the cast to ushort.
                        var w = mask.Evaluate(x + sourceRect.X, y + sourceRect.Y);
                        *d++ = (ushort)MathHelper.Lerp(s[0], r * t, w).Clamp(0f, ushort.MaxValue);
                        *d++ = (ushort)MathHelper.Lerp(s[1], g * t, w).Clamp(0f, ushort.MaxValue);
                        *d++ = (ushort)MathHelper.Lerp(s[2], b * t, w).Clamp(0f, ushort.MaxValue);
                    }

                    // alpha is taken from the source
                    *d++ = s[3];
                    s += 4;
                }

                // restore ends to left side
                for (x2 = -y1b; x2 <= y1e; ++x2)
                    ends[x2 + kr] -= (sourceRect.Width * 3);

                // nulify outside, rotate
                for (y2 = 1; y2 < kernel.Length; ++y2)
                    ends[y2 - 1] = ends[y2];
                // Same rotation as in BlurRgba64F; the rewind is by Width * 3 because these rows
                // hold three floats per pixel.
                ends[kernel.Length - 1] = null;
            }
        }

        /// <summary>
        /// 128-bit counterpart of BlurRgba48F. Pixels are read as float4, and XYZ is blurred
        /// through float3 accumulator rows with the same caching and edge renormalization. W is
        /// copied from the source, and Mask blends XYZ when set. Results stay in float without
        /// clamping.
        /// </summary>
        private unsafe void BlurRgba128F_Weighted(Int32Rect sourceRect, nint buffer, int stride)
        {
            float3* end;
            float3*[] ends;
            var kr = (kernel.Length - 1) / 2;
            float4* d;
            int y1;
            float4* s;
            int dr;
            float3 a;
            float t;
            int y2;
            var sx = sourceRect.X.Min(kr);
            var sy = sourceRect.Y.Min(kr);
            var ex = (PixelWidth - sourceRect.Right()).Min(kr);
            var ey = (PixelHeight - sourceRect.Bottom()).Min(kr);
            var fillRect = sourceRect.Inflate(sx, sy, ex, ey);
            var sourceStrip = fillRect.Width * 4 * sizeof(float);
            var sourceBufferSize = sourceStrip * fillRect.Height;
            using AlignedMemory _sourceBuffer = new AlignedMemory(sourceBufferSize, 16);
            var sourceBuffer = _sourceBuffer.DangerousGetHandle();
            base.CopyPixelsCore(fillRect, sourceBuffer, sourceBufferSize, sourceStrip);
            sourceBuffer += (sy * sourceStrip + sx * 4 * sizeof(float));
            var accStrip = sourceRect.Width * 3 * sizeof(float);
            using var accBuffers = new AlignedMemory(accStrip * kernel.Length, 16);
            var accPointer = accBuffers.DangerousGetHandle();
            ends = new float3*[kernel.Length];

            var xf = sourceRect.Height + ey - 1;
            var yf = sourceRect.Width + ex - 1;
            for (var y = 0; y < sourceRect.Height; ++y)
            {
                d = (float4*)(buffer + y * stride);
                var y1b = kr.Min(y + sy);
                var y1e = kr.Min(xf - y);
                for (y1 = -y1b; y1 <= y1e; ++y1)
                {
                    end = ends[y1 + kr];
                    if ((nint)end != nint.Zero)
                        continue;

                    var Y = (y + y1 + kernel.Length) % kernel.Length;
                    s = (float4*)(sourceBuffer + (y + y1) * sourceStrip);
                    end = (float3*)(accPointer + Y * accStrip);
                    ends[y1 + kr] = end;

                    for (var x = 0; x < sourceRect.Width; ++x)
                    {
                        int x2e;
                        int x2b;

                        x2e = kr.Min(x + sx);
                        x2b = kr.Min(yf - x);

                        a = new float3(0);
                        float aa = 0;

                        for (var x2 = -x2e; x2 <= x2b; ++x2)
                        {
                            float k = kernel[x2 + kr];
                            aa += k;
                            a += s[x2].XYZ * k;
                        }

                        var ra = 1f / aa;
                        *end++ = a * ra;
                        // Pointer arithmetic is in float4 units, so s moves one pixel per step;
                        // the rewind by Width below counts float3 units for the same reason.
                        ++s;
                    }
                }

                s = (float4*)(sourceBuffer + y * sourceStrip);
                for (var x = 0; x < sourceRect.Width; ++x)
                {
                    a = new float3(0);
                    float aa = 0;

                    for (y1 = -y1b; y1 <= y1e; ++y1)
                    {
                        float k = kernel[y1 + kr];
                        aa += k;
                        a += *ends[y1 + kr]++ * k;
                    }
                    t = 1f / aa;
                    a *= t;
                    if (mask == null)
                        *d++ = new float4(a, (*s).W);
                    else
                    {
                        var w = mask.Evaluate(x + sourceRect.X, y + sourceRect.Y);
                        *d++ = new float4(((*s).XYZ.Lerp(a, w)), (*s).W);
                    }
                    ++s;
                }

                // restore ends to left side
                for (y2 = -y1b; y2 <= y1e; ++y2)
                    ends[y2 + kr] -= sourceRect.Width;

                // nulify outside, rotate
                for (dr = 1; dr < kernel.Length; ++dr)
                    ends[dr - 1] = ends[dr];
                ends[kernel.Length - 1] = null;
            }
        }

        /// <summary>
        /// Every branch writes sourceRect.Width by Height pixels to buffer at the caller's stride.
        /// Only the C# routines read Mask.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // Sigma is tested before the format, so a zero sigma never reaches a blur routine.
            if (sigma.IsZero())
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
                return;
            }

            // Used only by the last branch, to clip the padded rectangle to the bitmap.
            var bounds = new Int32Rect(0, 0, PixelWidth, PixelHeight);

            // Formats other than 64 and 128 bits are not blurred and are copied as they are.
            if (Format.BitsPerPixel != 64 && Format.BitsPerPixel != 128)
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            else if (Format.BitsPerPixel == 64)
                BlurRgba48F(sourceRect, buffer, stride);
            else if (Format.BitsPerPixel == 128)
                if (CodePath == CodePath.CSharp)
                    BlurRgba128F_Weighted(sourceRect, buffer, stride);

                else if (CodePath == CodePath.CppAMP || CodePath == CodePath.OpenCL)
                {
                    // These native paths receive sourceRect exactly, with no margin, so pixels
                    // around the rectangle are not read from the source.
                    var bpp = sizeof(float) * 4;
                    var stride2 = sourceRect.Width * bpp;
                    var bufferSize2 = stride2 * sourceRect.Height;
                    using AlignedMemory sourceBuffer = new(bufferSize2, 16);
                    nint _sourceBuffer = sourceBuffer.DangerousGetHandle();

                    base.CopyPixelsCore(sourceRect, _sourceBuffer, bufferSize2, stride2);

                    unsafe
                    {
                        // An empty kernel is pinned as a null pointer. The inner test sends OpenCL
                        // to ConvolutionSimple and CppAMP to ConvolutionTiled.
                        fixed (float* k = kernel?.Length == 0 ? null : kernel)
                            if (CodePath != CodePath.CppAMP)
                                CppAMP.ConvolutionSimple((byte*)_sourceBuffer, stride2, (byte*)buffer, stride, sourceRect.Width,
                                    sourceRect.Height, k, kernel.Length);
                            else CppAMP.ConvolutionTiled((byte*)_sourceBuffer, stride2, (byte*)buffer, stride, sourceRect.Width, sourceRect.Height, k, kernel.Length);
                    }
                }
                else
                {
                    // The remaining code paths pad by the full radius on every side, whereas the
                    // C# routines clip the margin to the bitmap.
                    var kr = (kernel.Length - 1) / 2;
                    var fillRect = sourceRect.Inflate(kr);
                    var bpp = sizeof(float) * 4;
                    var stride2 = fillRect.Width * bpp;
                    var bufferSize2 = stride2 * fillRect.Height;
                    using AlignedMemory sourceBuffer = new(bufferSize2, 16);
                    nint _sourceBuffer = sourceBuffer.DangerousGetHandle();

                    // Only the part of the padded rectangle inside the bitmap is copied, placed at
                    // the offsets ox and oy that Intersect reports. For example, sourceRect at
                    // (0,0) with kr 3 gives a fillRect starting at (-3,-3).
                    var copyRect = fillRect.Intersect(bounds, out var ox, out var oy, out _, out _);
                    base.CopyPixelsCore(copyRect, _sourceBuffer + (ox * bpp + oy * stride2), bufferSize2, stride2);
                    // Advances kr rows and kr pixels, so the native routine starts at sourceRect's
                    // top-left with the margin at negative offsets.
                    _sourceBuffer += (stride2 + bpp) * kr;

                    unsafe
                    {
                        fixed (float* k = kernel)
                        fixed (int* info = new int[4])
                            if (CodePath != CodePath.CppAMP)
                                SSE.GaussianBlur_Rgba128F_SSE((byte*)_sourceBuffer, stride2, (byte*)buffer, stride, sourceRect.Width,
                                    sourceRect.Height, k, kernel.Length, info);
                            else CppAMP.ConvolutionTiled((byte*)_sourceBuffer, stride2, (byte*)buffer, stride, sourceRect.Width, sourceRect.Height, k, kernel.Length);
                    }
                }
        }

        #region Freezable

        /// <summary>
        /// Typed wrappers over the base Freezable cloning.
        /// </summary>
        public new BluredBitmap Clone() => (BluredBitmap)base.Clone();

        public new BluredBitmap CloneCurrentValue() => (BluredBitmap)base.CloneCurrentValue();

        /// <summary>
        /// Copies sigma from the source bitmap after the base state, then builds the kernel from it
        /// unless this instance already has one.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            var source = (BluredBitmap)sourceBitmap;
            sigma = source.sigma;
            PrecomputeKernel();
        }

        #endregion
    }
}
