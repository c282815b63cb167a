/*
 * Smooths a Gray32Float upstream bitmap by applying one 1D kernel along rows and then along
 * columns. CopyPixelsCore fetches the requested rectangle plus up to half a kernel of neighbouring
 * pixels. Each needed source row is filtered horizontally into a small ring of rows, and those
 * rows are combined vertically into each output line. At image edges only the taps inside the
 * bitmap are used, and the result is divided by their weight sum. For formats other than
 * Gray32Float the buffer is left untouched.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    public class ConvolvedBitmap : ChainedBitmap
    {
        /// <summary>
        /// Kernel weights, with the centre at index (Length - 1) / 2.
        /// </summary>
        private float[] _kernel;
        /// <summary>
        /// Applied after normalisation, so 1 keeps overall brightness and 2 doubles it.
        /// </summary>
        private float _multiplier;

        protected ConvolvedBitmap()
        { }
        public ConvolvedBitmap(BitmapSource source, float[] kernel, float multiplier = 1) : base(source)
        {
            _kernel = kernel;
            _multiplier = multiplier;
        }

        /// <summary>
        /// Runs both the horizontal and the vertical pass for the rectangle dest and writes
        /// four-byte floats into destBuf with stride destStride.
        /// </summary>
        private unsafe void RenderConvolveHorizontal32F(Int32Rect dest, IntPtr destBuf, int destStride)
        {
            int kernelSize = _kernel.Length;
            int kernelHalf = (kernelSize - 1) / 2;

            // Guards are the neighbour pixels actually available on each side, capped at
            // kernelHalf; for example, a kernel of length 5 at dest.X = 1 gives kernelHalf 2 but a
            // left guard of 1.
            int leftGuard = IntHelper.Min(kernelHalf, dest.X);
            int topGuard = IntHelper.Min(kernelHalf, dest.Y);

            int rightGuard = IntHelper.Min(kernelHalf, this.PixelWidth - dest.Right());
            int bottomGuard = IntHelper.Min(kernelHalf, this.PixelHeight - dest.Bottom());

            // 1. Compute rect with guard pixels
            Int32Rect inRect = dest.Inflate(leftGuard, topGuard, rightGuard, bottomGuard);

            // Four bytes per Gray32Float pixel; In_ below points at the first dest pixel inside
            // this guarded copy, so negative offsets reach the guard pixels.
            int inStride = inRect.Width * 4;
            int inSz = inStride * inRect.Height;
            var p1 = new AlignedMemory(inSz, 16, false);

            base.CopyPixelsCore(inRect, p1.DangerousGetHandle(), inSz, inStride);

            // 3. Compute required variables
            IntPtr In_ = p1.DangerousGetHandle() + (topGuard * inStride + leftGuard * 4);

            int outStride = dest.Width * 4;
            // Scratch space for kernelSize horizontally filtered rows of dest.Width floats, used
            // as a ring.
            int outSize = outStride * kernelSize;
            var p = new AlignedMemory(outSize, 16, false);

            IntPtr temp = p.DangerousGetHandle();

            //// 4. Copy horizontally averaged pixels
            float** tempPtr = stackalloc float*[kernelSize];

            // tempPtr[k + kernelHalf] points at the filtered row for vertical offset k from the
            // current row; null marks a row not yet filtered.
            for (int i = 0; i < kernelSize; i++)
            {
                tempPtr[i] = null;
            }

            // Largest row and column offsets, relative to the dest origin, that still lie inside
            // the guarded copy.
            int yMax = dest.Height + bottomGuard - 1;
            int xMax = dest.Width + rightGuard - 1;

            for (int iy = 0; iy < dest.Height; iy++)
            {
                float* dp = (float*)(destBuf + iy * destStride);
                // Vertical reach is clipped the same way as horizontal reach, so the first and
                // last rows of the bitmap use fewer taps.
                int hUpp = IntHelper.Min(kernelHalf, iy + topGuard);
                int hBot = IntHelper.Min(kernelHalf, yMax - iy);

                for (int k = -hUpp; k <= hBot; k++)
                {
                    if (tempPtr[(k + kernelHalf)] == null)
                    {
                        // Row iy + k goes to ring slot (iy + k + kernelSize) mod kernelSize. Since
                        // k is never below -kernelHalf the sum stays positive, and rows within one
                        // window land in distinct slots.
                        int tempRow = (iy + k + kernelSize) % kernelSize;
                        float* sp = (float*)(In_ + ((iy + k) * inStride));
                        float* tempScanLine = (float*)(temp + tempRow * outStride);
                        tempPtr[(k + kernelHalf)] = tempScanLine;

                        for (int ix = 0; ix < dest.Width; ix++)
                        {
                            // Horizontal taps are clipped to the available columns, and the sum is
                            // divided by the weights actually used. With kernel 1,2,3,2,1 at the
                            // left image edge, only 3,2,1 apply and the result is divided by 6.
                            int wLfe = IntHelper.Min(kernelHalf, ix + leftGuard);
                            int wRgt = IntHelper.Min(kernelHalf, xMax - ix);
                            float sum = 0;
                            float weightSum = 0;
                            for (int i = -wLfe; i <= wRgt; i++)
                            {
                                float weight = _kernel[i + kernelHalf];
                                weightSum += weight;
                                sum += (sp[i] * weight);
                            }
                            *tempScanLine++ = sum / weightSum;
                            ++sp;
                        }
                    }
                }

                float* scanLine = (float*)(In_ + (iy * inStride));
                for (int ix = 0; ix < dest.Width; ix++)
                {
                    float tempSum = 0;
                    float tempWeightSum = 0;

                    for (int k = -hUpp; k <= hBot; k++)
                    {
                        float weight = _kernel[k + kernelHalf];
                        tempWeightSum += weight;
                        tempSum += *tempPtr[k + kernelHalf]++ * weight;
                    }

                    // The same normalisation applies vertically, then the result is scaled by
                    // _multiplier.
                    float multiplier = _multiplier / tempWeightSum;
                    *dp++ = (tempSum * multiplier);
                    ++scanLine;
                }

                // Reading advanced each used row pointer by dest.Width, so the pointers are
                // rewound before reuse.
                for (int k = -hUpp; k <= hBot; k++)
                {
                    tempPtr[k + kernelHalf] -= dest.Width;
                }
                // Shifting the window by one makes offset k for the next row point at the row
                // already filtered for offset k + 1, so each source row is filtered only once. The
                // new bottom slot is null and is filled on the next pass.
                for (int tempRow = 1; tempRow < kernelSize; tempRow++)
                {
                    tempPtr[tempRow - 1] = tempPtr[tempRow];
                }
                tempPtr[kernelSize - 1] = null;
            }

            p.Dispose();
            p1.Dispose();
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            var bounds = new Int32Rect(0, 0, PixelWidth, PixelHeight);

            // Only Gray32Float is handled; for any other format nothing is written into the
            // buffer, not even the source pixels.
            if (this.Format == PixelFormats.Gray32Float)
            {
                    RenderConvolveHorizontal32F(sourceRect, buffer, stride);
            }
        }

        public new ConvolvedBitmap Clone()
        {
            return (ConvolvedBitmap)base.Clone();
        }

        public new ConvolvedBitmap CloneCurrentValue()
        {
            return (ConvolvedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The kernel array reference is shared with the source, so later changes to its
            // elements affect both bitmaps.
            _kernel = ((ConvolvedBitmap)sourceBitmap)._kernel;
            _multiplier = ((ConvolvedBitmap)sourceBitmap)._multiplier;
        }
    }
}
