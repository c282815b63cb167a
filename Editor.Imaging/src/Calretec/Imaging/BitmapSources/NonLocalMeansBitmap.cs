/*
 * Runs the patch-comparison stage of non-local means denoising over a requested rectangle. The
 * source is read padded by the search and template radii. A lookup table maps a mean squared patch
 * distance to an exponential weight. For each output pixel, every offset in the search window is
 * scored by comparing the template patch around the pixel with the patch at that offset, and the
 * scores are normalized into per-pixel weights.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class NonLocalMeansBitmap : ChainedBitmap
    {
        private int templeteWindowSize;
        private int searchWindowSize;
        private double h;
        private double sigma;

        protected NonLocalMeansBitmap() { }

        public NonLocalMeansBitmap(BitmapSource source, int templeteWindowSize, int searchWindowSize, double h, double sigma = 0.0) : base(source)
        {
            // The template must fit inside the search window, and equal sizes are allowed.
            if (templeteWindowSize > searchWindowSize)
            {
                throw new ArgumentException("Std::Data::Text::InvalidArgument");
            }
            this.templeteWindowSize = templeteWindowSize;
            this.searchWindowSize = searchWindowSize;
            this.h = h;
            this.sigma = sigma;
        }

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // 参考http://www.mia.uni-saarland.de/Research/IP_NLM.shtml#Image%20Denoising の ImageDenoisingNLM_NEW.py
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            float4* destPixel;
            int[] weightIndices;
            double[] weights;

            int templeteWindowRadius, searchWindowRadius;
            int tx, ty;
            int halfIdx;
            int dx, dy;
            int wi;
            int r, c, pel, ni;
            int size;

            IppImage image;

            // [define]
            int dim = 3;
            // ---------

            searchWindowRadius = this.searchWindowSize >> 1;
            // Radii come from integer halving, so a 7-pixel window gives radius 3.
            templeteWindowRadius = this.templeteWindowSize >> 1;
            size = this.searchWindowSize * this.searchWindowSize;
            halfIdx = (size / 2) + 1;
            // t turns a patch's summed difference into a per-pixel mean, so a 3×3 template gives t
            // = 1/9.
            double t = 1.0 / (templeteWindowSize * templeteWindowSize);

            // The offsets passed to GetBuffer reach searchRadius + templateRadius beyond the
            // rectangle, so the padding must be at least that wide.
            int paddingRadius = searchWindowRadius + templeteWindowRadius;
            image = new IppImage(this.Source, sourceRect, paddingRadius);

            // The table has one entry per integer distance index, 65536 × 3 = 196,608 in all. A
            // per-pixel mean of three squared 8-bit differences is at most 3 × 255² = 195,075,
            // which fits.
            fixed (double* lut_ptr = new double[65536 * dim])
            {
                double sigmaInv;
                // When sigma is left at 0, h also serves as the noise level, so distances below
                // 2·h² are forgiven.
                if (this.sigma == 0) { sigmaInv = this.h; } else { sigmaInv = this.sigma; }

                double k = -(1.0 / dim) * (1.0 / (this.h * this.h));

                double d;
                int filled = 65536 * dim;
                for (pel = 0; pel < 65536 * dim; ++pel)
                {
                    // Distances up to 2σ² map to 1, and larger ones decay as exp(-(d - 2σ²) /
                    // (3h²)). With h = 10 and sigma 0, entries 0 to 200 are 1, and entry 2273 is
                    // the first below 0.001, which stops the loop.
                    d = Math.Exp(Math.Max(pel - 2.0 * sigmaInv * sigmaInv, 0.0) * k);

                    lut_ptr[pel] = d;
                    if (d < 0.001)
                    {
                        filled = pel;
                        break;
                    };
                };
                // From the cutoff onward the table is zeroed, including the entry that stopped the
                // loop, so tiny weights count as nothing.
                for (pel = filled; pel < 65536 * dim; ++pel)
                    lut_ptr[pel] = 0;

                if (dim == 3)
                {
                    for (r = 0; r < sourceRect.Height; ++r)
                    {
                        destPixel = (float4*)(buffer + r * stride);
                        // Both arrays are allocated once per row and reused for each pixel in it.
                        // wi walks the search window in row-major order.
                        weightIndices = new int[size];
                        weights = new double[size];

                        for (c = 0; c < sourceRect.Width; ++c)
                        {
                            wi = 0;
                            double c1 = 0;
                            float4 t1, t2;
                            for (dy = -searchWindowRadius; dy <= searchWindowRadius; ++dy)
                            {
                                for (dx = -searchWindowRadius; dx <= searchWindowRadius; ++dx)
                                {
                                    double currentVal = 0.0;

                                    for (ty = -templeteWindowRadius; ty <= templeteWindowRadius; ++ty)
                                    {
                                        // Each template row is read as a contiguous run of
                                        // 2·radius + 1 float4 pixels, starting from its left edge.
                                        float4* t1_ptr = (float4*)(image.GetBuffer(c - templeteWindowRadius, r + ty));
                                        float4* t2_ptr = (float4*)(image.GetBuffer(c + dx - templeteWindowRadius, r + dy + ty));

                                        for (tx = -templeteWindowRadius; tx <= templeteWindowRadius; ++tx)
                                        {
                                            t1 = *t1_ptr++;
                                            t2 = *t2_ptr++;
                                            // Channels are scaled by 255, so the squared
                                            // differences roughly match the 8-bit range the table
                                            // was built for.
                                            float4 diff = (t1 - t2) * 255f;
                                            currentVal += ((double)diff.X * diff.X + (double)diff.Y * diff.Y + (double)diff.Z * diff.Z);
                                        }
                                    }

                                    // The mean distance is rounded to the nearest integer to give
                                    // the table index.
                                    int index = (int)((currentVal * t) + 0.5);

                                    weightIndices[wi] = index;
                                    c1 += lut_ptr[index];
                                    ++wi;
                                }
                            }

                            // If every looked-up weight is zero, a single 1 is put at halfIdx so
                            // the weights still sum to one. Otherwise each weight is divided by
                            // the total c1.
                            if (c1 == 0)
                            {
                                for (ni = 0; ni < size; ++ni)
                                    weights[ni] = 0;
                                weights[halfIdx] = 1.0;
                            }
                            else
                            {
                                double inv = 1.0 / c1;
                                for (ni = 0; ni < size; ++ni)
                                    weights[ni] = lut_ptr[weightIndices[ni]] * inv;
                            }
                            *destPixel++ = new float4(0, 0, 0, 1);
                        }
                    }
                }
            }
        }

        public new NonLocalMeansBitmap Clone()
        {
            return (NonLocalMeansBitmap)base.Clone();
        }

        public new NonLocalMeansBitmap CloneCurrentValue()
        {
            return (NonLocalMeansBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
    }
}
