/*
 * Two ChainedBitmap filters built around local Laplacian processing. LocalLaplacianBitmap reads
 * the requested region with a border into a 32-bit float, three-channel IppImage and builds down
 * and up pyramids with an IPP Laplacian routine. It wraps those pyramids in Pyramid objects that
 * free the level buffers, then copies the padded image into the caller's buffer.
 * LocalLaplacianBitmapOld works on 128-bit float pixels. It either hands a padded region to an SSE
 * kernel or, in managed code, remaps luminance around several reference levels, builds a Laplacian
 * pyramid for each, blends them per pixel by the local gray level, and rescales the source colors
 * by the luminance ratio.
 */
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Memory;
using System;
using System.Windows;
using System.Windows.Media.Imaging;


namespace Calretec.Imaging
{
    public class LocalLaplacianBitmap : ChainedBitmap
    {
        /// <summary>
        /// Five symmetric weights that sum to 1.0.
        /// </summary>
        float[] array = new float[5] { 0.06136f, 0.24477f, 0.38774f, 0.24477f, 0.06136f };
        public LocalLaplacianBitmap(BitmapSource source) :
            base(source)
        {
        }


        /// <summary>
        /// The source rectangle is read with a 2-pixel border into float RGB memory; r starts as
        /// the requested size in the IppImage's own coordinates and is then inflated by its
        /// in-memory border.
        /// </summary>
        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            var src = new IppImage(Source, sourceRect, 2, IppFormat.ippFormat_32f_C3, true);

            Int32Rect r = new(0, 0, sourceRect.Width, sourceRect.Height);
            r.Inflate(src.BorderInMem);

            IppiPyramid* dwnPyr, upPyr;
            // Returns pointers to two native pyramid structures through dwnPyr and upPyr.
            IPP.LaplacianPyramid_32f_C3R(
                src, src.Stride,
                r, &dwnPyr, &upPyr);

            // The isDown argument decides which level buffers each wrapper's Dispose frees.
            var d = Pyramid.Create(dwnPyr, true);
            var u = Pyramid.Create(upPyr, false);

            // The output is copied from src over r, and src is disposed only after this copy has
            // read from it.
            IPP.Copy_32f_C3AC4R(src, src.Stride, buffer, stride, r);

            d.Dispose();
            u.Dispose();
            src.Dispose();
        }


        /// <summary>
        /// Mixes the two IPP pyramids: levels below the top come from the up pyramid, and the top
        /// level comes from the down pyramid.
        /// </summary>
        public class LaplacianPyramid : Pyramid
        {
            public LaplacianPyramid(int level) : base(level) { }


            public new unsafe static LaplacianPyramid Create(IppiPyramid* dwnPyr, IppiPyramid* upPyr, bool freeUnused = false)
            {
                // One entry per IPP level plus the top, so an IPP level of 3 gives four entries.
                LaplacianPyramid res = new LaplacianPyramid(dwnPyr->level + 1);

                for (int i = 0; i < dwnPyr->level; i++)
                {
                    res.Buffer[i] = (nint)upPyr->pImage[i];
                    res.Size[i] = upPyr->pRoi[i];
                    res.Scale[i] = upPyr->pRate[i];
                    res.Stride[i] = upPyr->pStep[i];
                    res.Image[i] = new IppImage(
                        res.Size[i].Width, res.Size[i].Height, IppFormat.ippFormat_32f_C3, res.Buffer[i], res.Stride[i], default, true);
                }
                
                int j = dwnPyr->level;
                res.Buffer[j] = (nint)dwnPyr->pImage[j];
                res.Size[j] = dwnPyr->pRoi[j];
                res.Scale[j] = dwnPyr->pRate[j];
                res.Stride[j] = dwnPyr->pStep[j];
                res.Image[j] = new IppImage(
                    res.Size[j].Width, res.Size[j].Height, IppFormat.ippFormat_32f_C3, res.Buffer[j], res.Stride[j], default, true);

                // Frees the down pyramid's intermediate levels 1 to level-1, which res does not
                // reference; level 0 and the top are left alone.
                if (freeUnused)
                {
                    for (int i = 1; i < dwnPyr->level; i++)
                    {
                        IPP.Free((nint)dwnPyr->pImage[i]);
                    }
                }

                return res;
            }


            /// <summary>
            /// Frees every buffer it holds, including the top level taken from the down pyramid.
            /// </summary>
            public override void Dispose()
            {
                for (int i = 0; i < Level; i++)
                {
                    IPP.Free(Buffer[i]);
                }
            }
        }


        /// <summary>
        /// Parallel arrays indexed by level, holding each native buffer, its size, step and rate,
        /// and an IppImage view over it.
        /// </summary>
        public class Pyramid : IDisposable
        {
            public IppImage[] Image;
            public nint[] Buffer;
            public Int32Size[] Size;
            public int[] Stride;
            public double[] Scale;
            public int Level;

            /// <summary>
            /// Chooses which levels Dispose frees.
            /// </summary>
            bool isDown = false;

            public Pyramid(int level)
            {
                this.Level = level;
                this.Image = new IppImage[level];
                this.Buffer = new IntPtr[level];
                this.Size = new Int32Size[level];
                this.Scale = new double[level];
                this.Stride = new int[level];
            }


            /// <summary>
            /// Copies level+1 entries from the native structure; a view is created only for
            /// non-null buffers, so Image entries may be null.
            /// </summary>
            public unsafe static Pyramid Create(IppiPyramid* dwnPyr, bool isDown)
            {
                Pyramid p = new Pyramid(dwnPyr->level + 1);

                for (int i = 0; i <= dwnPyr->level; i++)
                {
                    p.Buffer[i] = (nint)dwnPyr->pImage[i];
                    p.Size[i] = dwnPyr->pRoi[i];
                    p.Scale[i] = dwnPyr->pRate[i];
                    p.Stride[i] = dwnPyr->pStep[i];
                    if (p.Buffer[i] != IntPtr.Zero)
                    {
                        p.Image[i] = new IppImage(
                            p.Size[i].Width, p.Size[i].Height, IppFormat.ippFormat_32f_C3, p.Buffer[i], p.Stride[i], default, true);
                    }
                }

                p.isDown = isDown;

                return p;
            }


            /// <summary>
            /// With Level 4, a down pyramid frees buffers 1, 2 and 3 and keeps 0, while an up
            /// pyramid frees 0, 1 and 2 and keeps 3.
            /// </summary>
            public virtual void Dispose()
            {
                if (isDown)
                {
                    for (int i = 1; i < Level; i++)
                    {
                        IPP.Free(Buffer[i]);
                    }
                }
                else
                {
                    for (int i = 1; i < Level; i++)
                    {
                        IPP.Free(Buffer[i - 1]);
                    }
                }

            }
        }
    }


    public class LocalLaplacianBitmapOld : ChainedBitmap
    {
        float alpha;
        float beta;
        float sigmaR;
        int interpNum;
        float[] interpRestab;
        private float shadows;
        private float highlights;
        CodePath codePath;


        public LocalLaplacianBitmapOld(BitmapSource source, double alpha = 0.25, double beta = 1.0, double sigmaR = 0.2, double shadows = 0, double highlights = 0) :
            base(source)
        {
            this.alpha = (float)alpha;
            this.beta = (float)beta;
            this.sigmaR = (float)sigmaR;
            // The number of reference levels is fixed at eight.
            this.interpNum = 8;
            this.shadows = (float)shadows;
            this.highlights = (float)highlights;

            // Row k holds x·exp(-30x²) for x = j/255 − k/(interpNum−1), with j from 0 to 255; each
            // row has 257 slots and the last stays zero. With k = 7 and j = 255, x is 0 and so is
            // the entry.
            interpRestab = new float[257 * interpNum];
            for (int k = 0; k < interpNum; k++)
            {
                float fx = k / ((float)interpNum - 1);
                for (int j = 0; j < 256; j++)
                {
                    float x = j / 255f - fx;
                    interpRestab[k * 257 + j] = (x * (float)Math.Exp(-(double)x * x * 30));
                }
            }
        }


        public CodePath CodePath
        {
            get { return codePath; }
            set { codePath = value; }
        }


        private MemoryBitmap CreateSmaller(MemoryBitmap b)
        {
            // Half size by integer division, so 101 by 51 becomes 50 by 25.
            return new MemoryBitmap(b.PixelWidth / 2, b.PixelHeight / 2, b.DpiX, b.DpiY, b.Format, null, 16, new Int32Size(2, 2));
        }


        private MemoryBitmap CreateSmaller(MemoryBitmap b, int w, int h)
        {
            return new MemoryBitmap(w, h, b.DpiX, b.DpiY, b.Format, null, 16, new Int32Size(2, 2));
        }


        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            if (this.CodePath == CodePath.SSE && this.Format.BitsPerPixel == 128)
            {
                // The request is grown by 128 pixels on each side and clipped to the image so the
                // kernel sees surrounding content; near an edge the margin shrinks to what exists.
                Int32Rect fullRect = new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight);
                Int32Rect intersectRect = sourceRect.Inflate(128).Intersect(fullRect, out _, out _, out _, out _);
                // 16 bytes per pixel (four floats), packed with no row padding.
                int newStride = 16 * intersectRect.Width;
                int newBufferSize = newStride * intersectRect.Height;
                using var newMemory = new AlignedMemory(newBufferSize);
                nint newBuffer = newMemory.DangerousGetHandle();
                base.CopyPixelsCore(intersectRect, newBuffer, newBufferSize, newStride);
                // yy is the horizontal offset and xx the vertical offset of the request inside the
                // padded region; with sourceRect.X = 300, yy is 128, so each copied row starts
                // 2048 bytes in.
                int yy = sourceRect.X - intersectRect.X;
                int xx = sourceRect.Y - intersectRect.Y;
                Int32Size size = new Int32Size(intersectRect.Width, intersectRect.Height);
                // The kernel runs in place on the whole padded region, and only the requested rows
                // and columns are copied back out.
                SSE.LocalLaplacian_Rgba128F(newBuffer, newStride, ref size, alpha, 8, interpNum);
                for (int y = 0; y < sourceRect.Height; y++)
                {
                    MemoryUtil.CopyUnmanagedMemory(newBuffer + yy * 16 + (y + xx) * newStride, buffer + y * stride, sourceRect.Width * 16);
                }
            }
            else
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

                int width = this.Format.BitsPerPixel;
                // Only 128-bit pixels are processed further; other formats keep the plain base
                // copy.
                if (width != 128)
                    return;

                // Table of alpha·n·exp(−n²/2) for n from −8 in steps of 1/256; index 2048 is n = 0
                // and holds 0.
                float[] array = new float[4096];
                for (int i = 0; i < 4096; i++)
                {
                    float num = (i - 2048) / 256f;
                    array[i] = alpha * num * (float)Math.Exp((double)(-num) * num / 2);
                }

                float gamma = 2f;
                // With a zero margin, inflatedRect equals sourceRect; Intersect clips it to the
                // source and returns the offsets and size used for the final crop.
                int margin = 0;

                Int32Rect inflatedRect = sourceRect.Inflate(margin);
                Int32Rect intersectedRect = inflatedRect.Intersect(new Int32Rect(0, 0, Source.PixelWidth, Source.PixelHeight), out int x0, out int y0,
                    out int w, out int h);

                if (this.CodePath == CodePath.SSE)
                {
                    Int32Size size = new Int32Size(intersectedRect.Width, intersectedRect.Height);
                    SSE.LocalLaplacian_Rgba128F(buffer, stride, ref size, alpha, 8, interpNum);
                    return;
                }

                // Level-0 gray is the luminance of the source after 1/gamma, weighted 0.299, 0.587
                // and 0.114.
                var G0gray = new MemoryBitmap(new GrayedBitmap(new GammaBitmap(Source, 1 / gamma), 0.299, 0.587, 0.114), intersectedRect, 16);

                // Eight-level Gaussian pyramid of the gray image; its values later pick the blend
                // between reference levels.
                var g = new MemoryBitmap[8];
                g[0] = G0gray;
                for (int i = 1; i < 8; i++)
                {
                    g[i] = new MemoryBitmap(new DownsampledBitmap(g[i - 1]), 64);
                }

                var gp = new MemoryBitmap[8, interpNum];
                var lp = new MemoryBitmap[8, interpNum];
                double beta = Math.Pow(2, this.alpha * 2);

                // For each reference level v = k/(interpNum−1), which runs 0, 1/7, …, 1 with eight
                // levels, each pixel p becomes p + alpha·(p−v)·exp(−30(p−v)²). With alpha 0.25, p
                // = 0.6 and v = 0.5, p becomes about 0.6185, while p = v stays unchanged.
                for (int k = 0; k < interpNum; k++)
                {
                    float v = k / ((float)interpNum - 1);
                    gp[0, k] = G0gray.AsMemoryBitmap(16, 1, 1);
                    for (int y = 0; y < sourceRect.Height; y++)
                    {
                        float* gp0 = (float*)(gp[0, k].Buffer + y * gp[0, k].Stride);
                        for (int x = 0; x < sourceRect.Width; x++, gp0++)
                        {
                            float diff = *gp0 - v;
                            *gp0 = (float)(*gp0 + (double)this.alpha * diff * Math.Exp(-((double)diff * diff * 30)));
                        }
                    }

                    for (int i = 1; i < 8; i++)
                    {
                        gp[i, k] = new MemoryBitmap(new DownsampledBitmap(gp[i - 1, k]), 64);
                    }

                    // The coarsest level is kept as is; each finer Laplacian level is its Gaussian
                    // level minus the upsampled next level.
                    lp[7, k] = gp[7, k];
                    for (int i = 6; i >= 0; i--)
                    {
                        var cb = new CombinedBitmap(gp[i, k], new UpsampledBitmap(gp[i + 1, k], gp[i, k].PixelWidth, gp[i, k].PixelHeight),
                            ExpressionType.Subtract);
                        lp[i, k] = new MemoryBitmap(cb, 16);
                    }
                }

                // Reconstruction starts from a copy of a coarsest level, which is then
                // overwritten.
                MemoryBitmap outPyr = lp[7, 0].AsMemoryBitmap(16, 1, 1);
                for (int i = 7; i >= 0; i--)
                {
                    if (i == 7)
                    {
                        for (int y = 0; y < outPyr.PixelHeight; y++)
                        {
                            float* outp = (float*)(outPyr.Buffer + y * outPyr.Stride);
                            float* gray = (float*)(g[i].Buffer + y * g[i].Stride);
                            for (int x = 0; x < outPyr.PixelWidth; x++, gray++)
                            {
                                // The gray value picks the two reference pyramids to blend: with
                                // eight levels, gray 0.5 gives t = 3.5, k0 = 3, k1 = 4 and an
                                // equal mix. Laplacian pixels are read four bytes apart, one float
                                // each.
                                float t = (float)((double)*gray * (interpNum - 1));
                                int k0 = (int)t;
                                float pos = t - k0;
                                int k1 = IntHelper.Clamp(k0 + 1, 0, interpNum - 2);

                                float* lp0 = (float*)((byte*)(lp[i, k0].Buffer + y * lp[i, k0].Stride) + x * 4);
                                float* lp1 = (float*)((byte*)(lp[i, k1].Buffer + y * lp[i, k1].Stride) + x * 4);

                                *outp++ = MathHelper.Lerp(*lp0, *lp1, pos);
                            }
                        }
                    }
                    else
                    {
                        // Each finer level upsamples the accumulated result to that level's size,
                        // adds the blended Laplacian value and clamps the sum to 0..1.
                        outPyr = new UpsampledBitmap(outPyr, lp[i, 0].PixelWidth, lp[i, 0].PixelHeight).AsMemoryBitmap(16, 1, 1);
                        for (int y = 0; y < outPyr.PixelHeight; y++)
                        {
                            float* outp = (float*)(outPyr.Buffer + y * outPyr.Stride);
                            float* gray = (float*)(g[i].Buffer + y * g[i].Stride);
                            for (int x = 0; x < outPyr.PixelWidth; x++, gray++)
                            {
                                float t = (float)((double)*gray * (interpNum - 1));
                                int k0 = (int)t;
                                float pos = t - k0;
                                int k1 = IntHelper.Clamp(k0 + 1, 0, interpNum - 2);

                                float* lp0 = (float*)((byte*)(lp[i, k0].Buffer + y * lp[i, k0].Stride) + x * 4);
                                float* lp1 = (float*)((byte*)(lp[i, k1].Buffer + y * lp[i, k1].Stride) + x * 4);

                                *outp = (*outp++ + MathHelper.Lerp(*lp0, *lp1, pos)).Clamp(0, 1);
                            }
                        }
                    }
                }

                // The final color is the source multiplied by the ratio of processed to original
                // gray, both passed through GammaBitmap with gamma rather than 1/gamma. The result
                // is cropped to the request at offset margin−x0, margin−y0 and copied to the
                // caller's buffer.
                new MemoryBitmap(new CombinedBitmap(new MemoryBitmap(Source, intersectedRect, 16), new CombinedBitmap(new GammaBitmap(outPyr, gamma), new GammaBitmap(G0gray, gamma), ExpressionType.Divide), ExpressionType.Multiply), new(margin - x0, margin - y0, sourceRect.Width, sourceRect.Height), 16).CopyPixels(
                                             new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height), buffer, bufferSize, stride);
            }
        }


        public new LocalLaplacianBitmapOld Clone()
        {
            return (LocalLaplacianBitmapOld)base.Clone();
        }


        public new LocalLaplacianBitmapOld CloneCurrentValue()
        {
            return (LocalLaplacianBitmapOld)base.CloneCurrentValue();
        }


        /// <summary>
        /// Carries codePath over from the original after the base copy.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            LocalLaplacianBitmapOld bitmap = (LocalLaplacianBitmapOld)sourceBitmap;
            this.codePath = bitmap.codePath;
        }
    }
}
