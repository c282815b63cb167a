/*
 * Sharpens the upstream bitmap by Wiener deconvolution with a kernel bitmap, using FFTs in the
 * frequency domain. CopyPixelsCore reads the requested rectangle plus a 64-pixel margin, clipped
 * to the bitmap, as four floats per pixel. Each of the four channels is deconvolved separately
 * through a Gray32Float plane. Deconv32f pads image and kernel to a common size, divides out the
 * kernel's spectrum with a noise term, and writes the inverse transform back over the plane. Only
 * the requested window is then copied to the caller.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    public class DebluredBitmap : ChainedBitmap
    {
        /// <summary>
        /// Per-instance object passed to every forward and inverse FFT call of this bitmap.
        /// </summary>
        object lockObj = new object();
        private float _min;
        private float _max;
        /// <summary>
        /// Point spread function image, placed with its centre shifted to the origin.
        /// </summary>
        private BitmapSource _kernel;


        protected DebluredBitmap()
        { }

        public DebluredBitmap(BitmapSource source, BitmapSource kernel, float min = 0f, float max = 1f) : base(source)
        {
            _min = min;
            _max = max;
            _kernel = kernel;
        }

        private unsafe void Deconv32f(MemoryBitmap bitmap, float nsr)
        {
            // The padded plane covers the full linear convolution size, so circular FFT
            // wrap-around stays outside the image; a 200×150 region with a 9×9 kernel gives
            // 208×158.
            int planeWidth = bitmap.PixelWidth + _kernel.PixelWidth - 1;
            int planeHeight = bitmap.PixelHeight + _kernel.PixelHeight - 1;
            
            // Compute the FFT of image and PSF
            
            fftwImage img = new fftwImage(planeWidth, planeHeight);
            img.WriteAndPadSpatialShift(bitmap, 0, 0);

            fftwImage psfT = new fftwImage(planeWidth, planeHeight);

            // Shifting by minus half the kernel size puts the kernel's centre at the origin, so
            // the result is not displaced; for width 9 the shift is -4.
            psfT.WriteAndPadSpatialShift(_kernel, -(_kernel.PixelWidth / 2), -(_kernel.PixelHeight / 2));

            fftwImageFFT imgFFT = img.FFT(lockObj);
            fftwImageFFT psfTFFT = psfT.FFT(lockObj);

            // Do the deconvolution: multiply OTFs together, with PSF complex conjugated
            System.Complex* pImg = imgFFT.Buffer;
            System.Complex* pPsfT = psfTFFT.Buffer;

            // A real-to-complex transform keeps only planeWidth / 2 + 1 columns per row, which is
            // 105 × 158 values for a 208×158 plane.
            int imgCount = (planeWidth / 2 + 1) * planeHeight;

            for (int i = 0; i < imgCount; i++)
            {
                var pPsfTConj = System.Complex.Conjugate(*pPsfT);
                float psfTmag2 = (*pPsfT).Magnitude;
                pPsfT++;
                // Wiener filter conj(H) / (|H|² + nsr): psfTmag2 holds |H| and is squared here.
                // The positive nsr keeps the denominator above zero where H vanishes.
                var wienerFilter = pPsfTConj * (float)(1.0 / (((double)psfTmag2 * psfTmag2) + nsr));
                *pImg++ *= wienerFilter;
            }

            // Compute inverse FFT
            fftwImage deconv = imgFFT.FFTI(lockObj);

            // Copy pixels to the image

            deconv.Copy(bitmap.Buffer, bitmap.Stride);
        }

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Margin around the request so that pixels near its border are deconvolved with real
            // neighbours; it shrinks where the bitmap edge is closer.
            int paddingSize = 64;

            var bounds = new Int32Rect(0, 0, PixelWidth, PixelHeight);

            Int32Rect inflateRect = sourceRect.Inflate(paddingSize);
            Int32Rect intersectRect = inflateRect.Intersect(bounds, out int left, out int top, out int right, out int bottom);
            // Sixteen bytes per pixel, four floats, both for the scratch copy and for the final
            // rows.
            int inSizeX = intersectRect.Width * 16;
            int inSize = inSizeX * intersectRect.Height;

            var tempMemory1 = new AlignedMemory(inSize, 16, false);

            base.CopyPixelsCore(intersectRect, tempMemory1.DangerousGetHandle() + 0 * 4, inSize, inSizeX);

            var grayPlane = new MemoryBitmap(intersectRect.Width, intersectRect.Height, 96, 96, PixelFormats.Gray32Float, null, 4);

            var luma = new float4(0.28804f, 0.711874f, 0.000086f, 0);

            // Each of the four channels is processed on its own: copied out into the gray plane,
            // deconvolved, and written back into the same slot.
            for (int ii = 0; ii < 4; ii++)
            {
                for (int j = 0; j < intersectRect.Height; j++)
                {
                    float* dp = (float*)(grayPlane.Buffer + (j * grayPlane.Stride));
                    float* rp = (float*)(tempMemory1.DangerousGetHandle() + (j * inSizeX));
                    for (int i = 0; i < intersectRect.Width; i ++)
                    {
                        *dp++ = rp[ii];
                        rp += 4;
                    }
                }

                Deconv32f(grayPlane, 0.001f);

                for (int j = 0; j < intersectRect.Height; j++)
                {
                    float* dp = (float*)(grayPlane.Buffer + (j * grayPlane.Stride));
                    float* rp = (float*)(tempMemory1.DangerousGetHandle() + (j * inSizeX));
                    for (int i = 0; i < intersectRect.Width; i ++)
                    {
                        rp[ii] = *dp++;
                        rp += 4;
                    }
                }
            }

            // Offset of the request inside the padded region. A request at (100,50) in a large
            // bitmap gives 64 columns but only 50 rows, because the top margin was clipped at row
            // 0.
            int pS = sourceRect.X - intersectRect.X;
            int pS1 = sourceRect.Y - intersectRect.Y;
            for (int i0 = 0; i0 < sourceRect.Height; i0++)
            {
                MemoryUtil.CopyUnmanagedMemory(tempMemory1.DangerousGetHandle() + (pS * 16) + ((i0 + pS1) * inSizeX), buffer + (i0 * stride), sourceRect.Width * 16);
            }

            tempMemory1.Dispose();
        }



        public new DebluredBitmap Clone()
        {
            return (DebluredBitmap)base.Clone();
        }

        public new DebluredBitmap CloneCurrentValue()
        {
            return (DebluredBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // Takes a current-value copy of the kernel bitmap rather than sharing it with the
            // source.
            _kernel = ((DebluredBitmap)sourceBitmap)._kernel.CloneCurrentValue();
        }
    }
}
