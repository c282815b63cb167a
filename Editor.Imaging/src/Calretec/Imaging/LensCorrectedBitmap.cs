/*
 * Produces a lens-corrected view of a source bitmap by overriding pixel copying. One constructor
 * sets up correction from a lens profile: a distortion model and PA vignetting terms looked up for
 * the given focal length, aperture and distance. The other sets up a manual radial distortion
 * around the image centre, plus a scale and rotation matrix. On each call CopyPixelsCore picks a
 * path. SSE kernels handle 128-bit float pixels when they are enabled and the buffer is aligned.
 * Otherwise a per-pixel loop reads straight from a BufferedBitmap source, using the lens corrector
 * when one exists and the manual distortion when it does not. CopyCore carries all derived state
 * into copies so they render the same way.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.BitmapSources;

namespace Calretec.Imaging
{
    /// <summary>
    /// Lens units put the shorter image side, scaled by the crop ratio, across a span of 2 units,
    /// with the top-left pixel at minus the centre values. The lens paths convert each pixel
    /// position into these units and back again.
    /// </summary>
    public class LensCorrectedBitmap : ChainedBitmap
    {
        /// <summary>
        /// cropFactor belongs to the camera. Dividing it by the profile's crop factor rescales the
        /// lens unit when the profile was measured on a different sensor. A null lens builds no
        /// correctors, so copying takes the non-lens paths with every manual setting at its default
        /// of zero.
        /// </summary>
        public LensCorrectedBitmap(BitmapSource source, float cropFactor, float focal, float aperture, float distance, Lensfun.Lens lens, float distortionScale = 1.0f, float vignettingScale = 1.0f)
            : base(source)
        {
            this.distortionScale = distortionScale;
            this.vignettingScale = vignettingScale;

            float x;

            float[] p;

            // Clamping each side to at least 2 keeps x - 1 at 1 or more before crop scaling, so
            // originalScale stays finite for one-pixel-wide images.
            float w = Math.Max(this.PixelWidth, 2);
            float h = Math.Max(this.PixelHeight, 2);

            x = Math.Min(w, h);
            if (lens != null && lens.CropFactor != null)
            {
                x *= cropFactor / lens.CropFactor.Value;
            }

            // Example for a 4000 x 3000 image with no crop ratio: x = 3000, originalScale = 2/2999
            // ≈ 0.000667 units per pixel and originalShift = 1499.5 pixels per unit. The two are
            // reciprocals, so a pixel index converted to lens units and back returns the same
            // index.
            this.originalScale = (float)(2.0 / (x - 1.0));
            this.originalShift = (float)((x - 1.0) * 0.5);
            // The centre is the image aspect offset (w/x) plus the calibrated optical-centre
            // shift, in normalised units. Without a lens, no shift is added.
            this.originalCenterX = w / x + (lens != null ? lens.CenterX : 0);
            // Example: for 4000 x 3000 with no lens the centre is (1.333, 1.0). Pixel column 0
            // then sits at -1.333 units and column 2000 at about 0.
            this.originalCenterY = h / x + (lens != null ? lens.CenterY : 0);

            Lensfun.DistortionModel model;
            if (lens != null)
            {
                // Only the four models below build a corrector. For any other model
                // originalPolyDistortionCorrector stays null and copies use the non-lens paths.
                // The array p must hold as many terms as the chosen case reads: 1, 2, 1 or 3.
                lens.TryGetDistortionCorrection(focal, out model, out p);

                switch (model)
                {
                    case Lensfun.DistortionModel.Poly3:
                        this.originalPolyDistortionCorrector = new Lensfun.Poly3DistortionCorrector(p[0]);
                        break;

                    case Lensfun.DistortionModel.Poly5:
                        this.originalPolyDistortionCorrector = new Lensfun.Poly5DistortionCorrector(p[0], p[1]);
                        break;

                    case Lensfun.DistortionModel.Fov1:
                        this.originalPolyDistortionCorrector = new Lensfun.Fov1DistortionCorrector(p[0]);
                        break;

                    case Lensfun.DistortionModel.PtLens:
                        this.originalPolyDistortionCorrector = new Lensfun.PtLensDistortionCorrector(p[0], p[1], p[2]);
                        break;
                }
            }

            // normalizer is 2 over the pixel diagonal, so a pixel offset from the centre times
            // normalizer reaches 1 at a corner. Dividing by originalScale gives a factor that
            // takes lens units straight to these half-diagonal units. For 4000 x 3000 the
            // normalizer is 0.0004 and vignettingNormalizer ≈ 0.6, so the corner, about 1.667 lens
            // units out, becomes 1.0.
            this.normalizer = 2.0F / (float)Math.Sqrt((double)w * w + (double)h * h);
            this.vignettingNormalizer = this.normalizer / this.originalScale;

            Lensfun.VignettingCalibration vignetting;
            // Vignetting is set up only for the PA model. Any other model, or a failed lookup,
            // leaves vignettingCorrector null, and the per-pixel loop then applies a gain of 1.
            if (lens != null && lens.TryGetVignettingCorrection(focal, aperture, distance, out vignetting) == true && vignetting.Model == Lensfun.VignettingModel.PA)
            {
                this.vignettingCorrector = new Lensfun.PAVignettingCorrector(vignetting.Terms[0], vignetting.Terms[1], vignetting.Terms[2]);
            }
        }

        /// <summary>
        /// Sets up manual correction only. The lens fields keep their defaults, so CopyPixelsCore
        /// never takes the lens branches for this bitmap. distortion is a radial coefficient
        /// measured in half-diagonal units.
        /// </summary>
        public LensCorrectedBitmap(BitmapSource source, double distortion, double horizontal, double vertical, double rotate, double scale)
            : base(source)
        {
            this.distortion = distortion;
            this.horizontal = horizontal;
            this.vertical = vertical;
            this.rotate = rotate;
            this.scale = scale;

            this.center = new Point(source.PixelWidth * 0.5, source.PixelHeight * 0.5);
            // Both transforms are centred on the image. A scale of 0.2 enlarges by 1.1, and the
            // rotation is rotate x 10 degrees about the same point.
            this.matrix.ScaleAt(1.0 + scale * 0.5, 1.0 + scale * 0.5, this.center.X, this.center.Y);
            this.matrix.RotateAt(rotate * 10, this.center.X, this.center.Y);
            // invRadius is one over the half diagonal in pixels, for example 1/2500 for 4000 x
            // 3000, so a corner pixel has a normalised radius of 1.
            this.invRadius = 1.0 / this.center.Distance(new Point(0, 0));

            // A near-zero distortion builds no Poly3Distortion, which leaves distortionCorrector
            // null.
            if (distortion.IsClose(0.0) == true)
            {
                return;
            }

            this.distortionCorrector = new Poly3Distortion(new Size(PixelWidth, PixelHeight), distortion);
        }

        /// <summary>
        /// Only CodePath.SSE enables the vectorised kernels. Any other value sends every copy to
        /// the per-pixel loops.
        /// </summary>
        public CodePath CodePath
        {
            get { return this.codepath; }
            set { this.codepath = value; }
        }

        /// <summary>
        /// Fills buffer with the corrected pixels of sourceRect, writing output row y at buffer + y
        /// * stride. Every 128bpp case on the SSE branch returns early. Other pixel formats, a
        /// failed support or alignment check, or a non-SSE code path all continue to the scalar
        /// loops below.
        /// </summary>
        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            if (this.CodePath == CodePath.SSE && SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride) == true)
            {
                // The SSE kernels handle only 128-bit (4 x float) pixels. Other formats fall
                // through to the per-pixel loop.
                if (this.Format.BitsPerPixel == 128)
                {
                    // Without vignetting data the descriptor below stays zero, a brightness of 1,
                    // so the kernel corrects distortion alone.
                    if (this.originalPolyDistortionCorrector != null)
                    {
                        #region

                        var expansion = 100; // calculation order is largerly distortions. need to reduce commenting out.
                                             // lesser this value is, faster this method works.
                                             // however, if too lesser this value is, render broken some area.

                        // copy source's pixels to buffer.

                        var inflated = sourceRect.Inflate(expansion);

                        // A 128bpp pixel takes 16 bytes, so the padded scratch buffer holds
                        // inflated.Width x inflated.Height pixels. It is 16-byte aligned for the
                        // SSE kernel, and the using declaration releases it when the block ends.
                        var inflatedStride = inflated.Width * 16;
                        var inflatedBufferSize = inflatedStride * inflated.Height;
                        using var inflatedMemory = new AlignedMemory(inflatedBufferSize, 16, false);
                        var inflatedBufferHandle = inflatedMemory.DangerousGetHandle();

                        // Near the image edges the padded rectangle reaches past the bitmap. Only
                        // the part inside the bitmap is copied, placed at offsetX, offsetY, so
                        // each copied pixel sits where it would in the full padded rectangle.
                        var intersected = inflated.Intersect(new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight), out var offsetX, out var offsetY, out var intersectedWidth, out var intersectedHeight);
                        var offset = offsetX * 16 + offsetY * inflatedStride;

                        base.CopyPixelsCore(intersected, inflatedBufferHandle + offset, inflatedBufferSize, inflatedStride);

                        // applying corrections.

                        var offsetIntBufferHandle = inflatedBufferHandle + expansion * (16 + inflatedStride);

                        // The source descriptor starts expansion pixels (16 bytes each) to the
                        // right and expansion rows down into the scratch buffer, which puts it at
                        // sourceRect's top-left. It keeps the padded stride, so pixels up to
                        // expansion away on every side stay addressable from it.
                        IPFI_IMAGE_DESC inflatedBitmap = new IPFI_IMAGE_DESC
                        {
                            Buffer = offsetIntBufferHandle,
                            X = sourceRect.X,
                            Y = sourceRect.Y,
                            Width = sourceRect.Width,
                            Height = sourceRect.Height,
                            Stride = inflatedStride,
                            BytesPerPixel = 16
                        };

                        IPFI_IMAGE_DESC destination = new IPFI_IMAGE_DESC
                        {
                            Buffer = buffer,
                            X = sourceRect.X,
                            Y = sourceRect.Y,
                            Width = sourceRect.Width,
                            Height = sourceRect.Height,
                            Stride = stride,
                            BytesPerPixel = 16
                        };

                        IP_VIGNETTING_DESC vignetting = new IP_VIGNETTING_DESC();

                        if (this.vignettingCorrector is Lensfun.PAVignettingCorrector pa)
                        {
                            vignetting.K1 = pa.K1;
                            vignetting.K2 = pa.K2;
                            vignetting.K3 = pa.K3;
                        }

                        // The kernel gets the model as its integer enum value plus up to three
                        // coefficients, with missing ones set to 0. A Fov1 corrector, whose Params
                        // holds only omega, therefore passes K2 = K3 = 0.
                        IP_DISTORTION_DESC distortion = new IP_DISTORTION_DESC();

                        if (this.originalPolyDistortionCorrector != null)
                        {
                            var poly = this.originalPolyDistortionCorrector;

                            distortion.Model = (int)poly.Model;

                            var k = poly.Params;

                            distortion.K1 = k[0];
                            distortion.K2 = k.Length >= 2 ? k[1] : 0.0F;
                            distortion.K3 = k.Length >= 3 ? k[2] : 0.0F;
                        }

                        // The scale, vignetting factor and centre passed here are the same fields
                        // the scalar lens loop uses to move between pixels and lens units.
                        SSE.LensCorrection_Rgba128F_SSE2(ref inflatedBitmap, ref destination, this.originalScale, this.vignettingNormalizer, this.originalCenterX, this.originalCenterY, ref distortion, ref vignetting);
                        #endregion
                        return;
                    }
                    else if (this.vignettingCorrector != null)
                    {
                        // Without distortion, the pixels are first copied unchanged into buffer
                        // and then brightened in place.
                        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

                        #region
                        IPFI_IMAGE_DESC destination = new IPFI_IMAGE_DESC
                        {
                            Buffer = buffer,
                            X = sourceRect.X,
                            Y = sourceRect.Y,
                            Width = sourceRect.Width,
                            Height = sourceRect.Height,
                            Stride = stride,
                            BytesPerPixel = 16
                        };

                        IP_VIGNETTING_DESC vignetting = new IP_VIGNETTING_DESC();
                        {
                            // The cast holds because the lens constructor only ever creates
                            // PAVignettingCorrector instances.
                            var pa = (Lensfun.PAVignettingCorrector)this.vignettingCorrector;

                            vignetting.K1 = pa.K1;
                            vignetting.K2 = pa.K2;
                            vignetting.K3 = pa.K3;
                        }

                        // Multiplying by vignettingNormalizer turns lens units into half-diagonal
                        // units. originalScale x vignettingNormalizer equals normalizer, which is
                        // 0.0004 per pixel for 4000 x 3000. The centre becomes (0.8, 0.6), which
                        // is pixel (2000, 1500).
                        SSE.DeVignetting_Rgba128F_SSE2(ref destination, this.originalScale * this.vignettingNormalizer, this.originalScale * this.vignettingNormalizer, this.originalCenterX * this.vignettingNormalizer, this.originalCenterY * this.vignettingNormalizer, vignetting.K1, vignetting.K2, vignetting.K3);
                        #endregion
                        return;
                    }
                    else
                    {
                        // With neither distortion nor vignetting data the pixels pass through
                        // unchanged. The manual correction is not applied on this path.
                        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

                        return;
                    }
                }
            }

            var width = this.PixelWidth;
            var height = this.PixelHeight;

            // The scalar paths read the source buffer directly, so they run only when the source
            // is a BufferedBitmap.
            if (this.Source is BufferedBitmap rsource)
            {
                var source = rsource.Buffer;
                var sourceStride = rsource.Stride;
                var bytesPerPixel = rsource.BytesPerPixel;

                if (this.originalPolyDistortionCorrector != null)
                {
                    #region

                    // dx and dy are the lens-unit coordinates of sourceRect's top-left. x then
                    // advances by originalScale per column and dy per row, tracking sourceRect.X +
                    // k and sourceRect.Y + y without a multiply per pixel.
                    var dx = sourceRect.X * this.originalScale - this.originalCenterX;
                    var dy = sourceRect.Y * this.originalScale - this.originalCenterY;

                    for (var y = 0; y < sourceRect.Height; y++)
                    {
                        var ptr = (ushort*)(buffer + y * stride);

                        var x = dx;

                        for (var k = 0; k < sourceRect.Width; k++)
                        {
                            float r1 = x;
                            float r2 = dy;

                            // Undistort rewrites the lens-unit position in place into the position
                            // the sample is taken from.
                            this.originalPolyDistortionCorrector.Undistort(ref r1, ref r2);

                            var scale = 1.0F;

                            if (this.vignettingCorrector != null)
                            {
                                // The gain divides out the light falloff. If GetBrightness reports
                                // 0.8 at the corrected position and vignettingScale is 1, the
                                // pixel is multiplied by 1.25.
                                scale = this.vignettingScale * (1.0F / this.vignettingCorrector.GetBrightness(r1 * this.vignettingNormalizer, r2 * this.vignettingNormalizer));
                            }

                            // Adding the centre back and multiplying by originalShift returns
                            // pixel coordinates. With no distortion this gives the output pixel's
                            // own index.
                            var nx = (r1 + this.originalCenterX) * this.originalShift;
                            var ny = (r2 + this.originalCenterY) * this.originalShift;

                            // Samples that fall outside the source are filled with opaque white.
                            // Inside, nearest-neighbour sampling is used, and the gain is clamped
                            // to the 16-bit range; a 128bpp pixel holds four floats, not clamped.
                            if (nx >= 0 && nx < width && ny >= 0 && ny < height)
                            {
                                var ix = (int)nx;
                                var iy = (int)(ny);

                                var src = (ushort*)(source + ix * bytesPerPixel + iy * sourceStride);

                                // Only 16-byte float pixels and four-channel 16-bit pixels are
                                // handled. In both, alpha is copied without the gain.
                                if (bytesPerPixel == 16)
                                {
                                    var fsrc = (float*)src;
                                    var fptr = (float*)ptr;
                                    fptr[0] = fsrc[0] * scale;
                                    fptr[1] = fsrc[1] * scale;
                                    fptr[2] = fsrc[2] * scale;
                                    fptr[3] = fsrc[3];
                                    // ptr is a ushort pointer, so 8 steps move it past one 16-byte
                                    // pixel.
                                    ptr += 8;
                                }
                                else
                                {
                                    *ptr++ = (ushort)(((*src++) * scale).Clamp(0, ushort.MaxValue));
                                    *ptr++ = (ushort)(((*src++) * scale).Clamp(0, ushort.MaxValue));
                                    *ptr++ = (ushort)(((*src++) * scale).Clamp(0, ushort.MaxValue));
                                    *ptr++ = *src;
                                }
                            }
                            else if (bytesPerPixel == 16)
                            {
                                var fptr = (float*)ptr;
                                fptr[0] = fptr[1] = fptr[2] = fptr[3] = 1.0F;
                                ptr += 8;
                            }
                            else
                            {
                                *ptr++ = 0xffff;
                                *ptr++ = 0xffff;
                                *ptr++ = 0xffff;
                                *ptr++ = 0xffff;
                            }

                            x += this.originalScale;
                        }

                        dy += this.originalScale;
                    }
                    #endregion
                }
                else
                {
                    #region

                    this.matrix.Invert();
                    {
                        for (var y = 0; y < sourceRect.Height; y++)
                        {
                            var ptr = (ushort*)(buffer + y * stride);

                            for (var k = 0; k < sourceRect.Width; k++)
                            {
                                // Positions are absolute image coordinates, so separately copied
                                // tiles of one image line up.
                                var uv = new Point(sourceRect.X + k, sourceRect.Y + y);
                                var vec = uv - this.center;
                                var rad = vec.Length * this.invRadius;

                                var f1 = rad * rad;
                                var f2 = f1 * f1;
                                // Radial model in half-diagonal units: rs = rad (1 + distortion
                                // rad²), and the f2 term adds nothing. Example for 4000 x 3000
                                // with distortion 0.1: at corner pixel (0, 0) rad = 1 and rs =
                                // 1.1, so the sample lands at (-200, -150), outside the image, and
                                // the pixel is zeroed. On a lens-built bitmap invRadius and centre
                                // are zero, so rad is 0 and each pixel samples its own position.
                                var rs = rad * (1.0 + this.distortion * f1 + 0.0 * f2);

                                // At the exact centre rad is 0 and the sample stays at the centre.
                                uv = this.center + vec * (rad > 0 ? rs / rad : 1.0);

                                var nx = (float)uv.X;
                                var ny = (float)uv.Y;

                                if (nx >= 0 && nx < width && ny >= 0 && ny < height)
                                {
                                    var ix = (int)nx;
                                    var iy = (int)(ny);

                                    // fx and fy are the fractional parts that weight the pixel
                                    // against its right, lower and lower-right neighbours.
                                    var fx = nx - ix;
                                    var fy = ny - iy;

                                    if (bytesPerPixel == 16)
                                    {
                                        // A 128bpp pixel holds four floats, interpolated the same way.
                                        var fsrc = (float*)(source + iy * sourceStride + ix * bytesPerPixel);
                                        var fsrcBelow = (float*)(source + (iy + 1) * sourceStride + ix * bytesPerPixel);
                                        var fptr = (float*)ptr;
                                        for (var c = 0; c < 4; c++)
                                        {
                                            fptr[c] = MathHelper.Lerp(MathHelper.Lerp(fsrc[c], fsrc[c + 4], fx), MathHelper.Lerp(fsrcBelow[c], fsrcBelow[c + 4], fx), fy);
                                        }
                                        ptr += 8;
                                        continue;
                                    }

                                    var src = (ushort*)(source + iy * sourceStride + ix * bytesPerPixel);
                                    // srcRight is 4 ushorts further on, the next pixel in a
                                    // four-channel 16-bit row. srcBelow is the same column one row
                                    // down.
                                    var srcRight = src + 4;
                                    var srcBelow = (ushort*)(source + (iy + 1) * sourceStride + ix * bytesPerPixel);
                                    var srcBelowRight = srcBelow + 4;

                                    var top0 = MathHelper.Lerp((*src++), (*srcRight++), fx);
                                    var bottom0 = MathHelper.Lerp((*srcBelow++), (*srcBelowRight++), fx);
                                    *ptr++ = MathHelper.Lerp(top0, bottom0, fy);

                                    var top1 = MathHelper.Lerp((*src++), (*srcRight++), fx);
                                    var bottom1 = MathHelper.Lerp((*srcBelow++), (*srcBelowRight++), fx);
                                    *ptr++ = MathHelper.Lerp(top1, bottom1, fy);

                                    var top2 = MathHelper.Lerp((*src++), (*srcRight++), fx);
                                    var bottom2 = MathHelper.Lerp((*srcBelow++), (*srcBelowRight++), fx);
                                    *ptr++ = MathHelper.Lerp(top2, bottom2, fy);

                                    var top3 = MathHelper.Lerp((*src), (*srcRight), fx);
                                    var bottom3 = MathHelper.Lerp((*srcBelow), (*srcBelowRight), fx);
                                    *ptr++ = MathHelper.Lerp(top3, bottom3, fy);
                                }
                                else if (bytesPerPixel == 16)
                                {
                                    var fptr = (float*)ptr;
                                    // Unlike the lens path, samples outside the source here become
                                    // zero in every channel, alpha included.
                                    fptr[0] = fptr[1] = fptr[2] = fptr[3] = 0.0F;
                                    ptr += 8;
                                }
                                else
                                {
                                    *ptr++ = 0x0000;
                                    *ptr++ = 0x0000;
                                    *ptr++ = 0x0000;
                                    *ptr++ = 0x0000;
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
        }

#region Features
        /// <summary>
        /// Hides the base Clone so callers get a LensCorrectedBitmap without casting. The result is
        /// the base clone cast to this type.
        /// </summary>
        public new LensCorrectedBitmap Clone()
        {
            return (LensCorrectedBitmap)base.Clone();
        }

        /// <summary>
        /// Same as Clone, but casts the base's current-value copy.
        /// </summary>
        public new LensCorrectedBitmap CloneCurrentValue()
        {
            return (LensCorrectedBitmap)base.CloneCurrentValue();
        }
#endregion

#region implements Changable

        /// <summary>
        /// The manual-correction settings, the derived matrix and centre, and the lens
        /// correctors are copied.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // sourceBitmap must be a LensCorrectedBitmap, otherwise this cast throws
            // InvalidCastException.
            var anyother = (LensCorrectedBitmap)sourceBitmap;

            this.distortion = anyother.distortion;
            this.horizontal = anyother.horizontal;
            this.vertical = anyother.vertical;
            this.rotate = anyother.rotate;
            this.scale = anyother.scale;

            // Matrix and Point are structs and are copied by value. The corrector fields are
            // references, so the copy shares the same corrector objects.
            this.matrix = anyother.matrix;
            this.center = anyother.center;
            this.invRadius = anyother.invRadius;
            this.distortionCorrector = anyother.distortionCorrector;
            this.distortionScale = anyother.distortionScale;
            this.originalPolyDistortionCorrector = anyother.originalPolyDistortionCorrector;
            this.originalScale = anyother.originalScale;
            this.originalShift = anyother.originalShift;
            this.originalCenterX = anyother.originalCenterX;
            this.originalCenterY = anyother.originalCenterY;
            this.normalizer = anyother.normalizer;
            this.vignettingCorrector = anyother.vignettingCorrector;
            this.vignettingScale = anyother.vignettingScale;
            this.vignettingNormalizer = anyother.vignettingNormalizer;
            this.codepath = anyother.codepath;
        }
#endregion

#region implementations

        private double distortion;
        private double horizontal;
        private double vertical;
        private double rotate;
        private double scale;

        /// <summary>
        /// Manual scale and rotation about center.
        /// </summary>
        private Matrix matrix;
        private Point center;
        /// <summary>
        /// One over the half diagonal in pixels; it stays 0 on lens-built bitmaps.
        /// </summary>
        private double invRadius;
        private Imaging.Lensfun.DistortionCalibration originalDistortion;
        private Distortion distortionCorrector;

        private float distortionScale;
        private Imaging.Lensfun.DistortionCorrector originalPolyDistortionCorrector;
        /// <summary>
        /// Lens units per pixel, 2/(x - 1), where x is the crop-scaled shorter side.
        /// </summary>
        private float originalScale;
        /// <summary>
        /// Pixels per lens unit, the reciprocal of originalScale.
        /// </summary>
        private float originalShift;
        /// <summary>
        /// Image centre in lens units, including the profile's optical-centre shift. It is
        /// subtracted when converting pixels to lens units.
        /// </summary>
        private float originalCenterX;
        private float originalCenterY;
        /// <summary>
        /// 2 over the pixel diagonal.
        /// </summary>
        private float normalizer;

        private Lensfun.VignettingCorrector vignettingCorrector;
        private float vignettingScale;
        /// <summary>
        /// normalizer / originalScale, which converts lens units to half-diagonal units for
        /// brightness lookups.
        /// </summary>
        private float vignettingNormalizer;

        private CodePath codepath;
    }
#endregion
}
