/*
 * Raises or lowers local contrast by comparing each pixel with the mean luminance of the square
 * window around it. For 64-bit pixels it reads the requested region plus up to radius pixels of
 * margin. It keeps per-row horizontal window means of a weighted luminance in a ring of _n rows
 * and averages them vertically for each pixel. It then applies MathHelper.ContrastPow with
 * exponent 2^-clarity to each colour channel. A zero radius or zero clarity passes the pixels
 * through.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class ClarityBitmap : ChainedBitmap
    {
        private float _clarity;
        private float _alpha;
        private float _beta;
        private int _radius;
        private int _n;
        private float _sigmaR;

        protected ClarityBitmap() : base() { }

        // https://cis700-procedural-graphics.github.io/files/clarity_slides.pdf
        // Clarity Slider Adjusts Local Contrast by Analyzing Features in Photos
        public ClarityBitmap(BitmapSource source, int radius, double clarity, double alpha, double beta, double sigmaR) : base(source)
        {
            _alpha = (float)alpha;
            _beta = (float)beta;
            _sigmaR = (float)sigmaR;
            _clarity = (float)clarity;
            _radius = radius;
            // _n is the window width: radius 2 gives a 5x5 window.
            _n = 2 * _radius + 1;
        }
        private unsafe void CopyPixelsCoreAdvanced(System.Windows.Int32Rect sourceRect, System.IntPtr buffer, int stride)
        {
            // Clarity 1 gives power 0.5, and clarity -1 gives 2.
            float power = (float)Math.Pow(2, -(double)_clarity);
            int m = (_n - 1) / 2;
            // Margins are clipped at the image edges: with radius 3 and sourceRect.X equal to 1,
            // only one column is available on the left.
            int left = IntHelper.Min(m, sourceRect.X);
            int top = IntHelper.Min(m, sourceRect.Y);
            int right = IntHelper.Min(m, PixelWidth - sourceRect.Right());
            int bottom = IntHelper.Min(m, PixelHeight - sourceRect.Bottom());
            var inflatedSourceRect = sourceRect.Inflate(left, top, right, bottom);
            // The inflated copy is packed at 8 bytes per pixel, four 16-bit channels, so hsubtotal
            // points at the first pixel of the requested region inside it.
            int rowByteStride = inflatedSourceRect.Width * 8;
            int rows = inflatedSourceRect.Height * rowByteStride;
            var inflatedMemory = new AlignedMemory(rows, 16, false);
            IntPtr inflatedBuffer = inflatedMemory.DangerousGetHandle();
            base.CopyPixelsCore(inflatedSourceRect, inflatedBuffer, rows, rowByteStride);
            IntPtr hsubtotal = inflatedBuffer + (top * rowByteStride + left * 8);
            int smallByteStride = sourceRect.Width * 4;
            // Holds _n rows of horizontal means, one float per requested column. It is used as a
            // ring, in which image row r goes to slot (r + _n) % _n.
            var smallMemory = new AlignedMemory(smallByteStride * _n, 16, false);
            IntPtr hsmall = smallMemory.DangerousGetHandle();
            // h[k] points at the means for image row iy + k - m, or is null until that row has
            // been computed.
            var h = new float*[_n];
            int iy0 = sourceRect.Height + bottom - 1;
            int ix0 = sourceRect.Width + right - 1;
            for (int iy = 0; iy < sourceRect.Height; ++iy)
            {
                var p = (ushort*)(buffer + iy * stride);
                // These limits clip the vertical window to the rows present in the inflated copy,
                // so pixels near the top and bottom average fewer rows.
                int iyLeft = IntHelper.Min(m, iy + top);
                int iyRight = IntHelper.Min(m, iy0 - iy);
                for (int iy0h = -iyLeft; iy0h <= iyRight; ++iy0h)
                {
                    if (h[iy0h + m] == null)
                    {
                        int ix0h = (iy + iy0h + _n) % _n;
                        var hline = (ushort*)(hsubtotal + (iy + iy0h) * rowByteStride);
                        var hspans = (float*)(hsmall + ix0h * smallByteStride);
                        h[iy0h + m] = hspans;
                        for (int ix = 0; ix < sourceRect.Width; ++ix)
                        {
                            int ixLeft = IntHelper.Min(m, ix + left);
                            int ixRight = IntHelper.Min(m, ix0 - ix);
                            float a = 0.0f;
                            int b = 0;
                            for (int ixh = -ixLeft; ixh <= ixRight; ++ixh)
                            {
                                // Luminance weights channels 0, 1 and 2 by 0.3086, 0.6094 and
                                // 0.082. The sum is divided by the number of columns actually
                                // inside the window, so edge columns average fewer pixels.
                                a += (float)(0.3086 * hline[ixh << 2] + 0.6094 * hline[(ixh << 2) + 1] + 0.082 * hline[(ixh << 2) + 2]);
                                ++b;
                            }
                            (*hspans++) = a / b;
                            hline += 4;
                        }
                    }
                }
                var sline = (ushort*)(hsubtotal + iy * rowByteStride);
                int y = 0;
                while (y < sourceRect.Width)
                {
                    float s = 0;
                    int t = 0;
                    for (int rr = -iyLeft; rr <= iyRight; ++rr)
                    {
                        // Each h pointer advances one float per output pixel, so s sums the column
                        // of horizontal means at this x, and t counts those rows.
                        s += (*h[rr + m]++);
                        ++t;
                    }
                    // Dividing by 65535 brings the mean into 0..1, matching the normalised
                    // channels below.
                    float avg = s / t / 65535;

                    float b = (*sline) / (float)65535;
                    float g = (*(sline + 1)) / (float)65535;
                    float r = (*(sline + 2)) / (float)65535;

                    // Each channel is pushed relative to the local mean and then truncated back to
                    // 16 bits; alpha in channel 3 is copied unchanged.
                    float retbiv = (UInt16)(MathHelper.ContrastPow(b, avg, power) * 65535);
                    float retgiv = (UInt16)(MathHelper.ContrastPow(g, avg, power) * 65535);
                    float retriv = (UInt16)(MathHelper.ContrastPow(r, avg, power) * 65535);

                    *p++ = (ushort)retbiv;
                    *p++ = (ushort)retgiv;
                    *p++ = (ushort)retriv;
                    *p++ = *(sline + 3);
                    ++y;
                    sline += 4;
                }
                // Rewinds each pointer by the Width floats it advanced, so it again points at the
                // start of its row's means.
                for (int rr = -iyLeft; rr <= iyRight; ++rr)
                {
                    h[rr + m] -= sourceRect.Width;
                }
                // Shifts the window down one row and clears the last slot, so only the newly
                // entering row is computed on the next iteration.
                for (int i = 1; i < _n; ++i)
                {
                    h[i - 1] = h[i];
                }
                h[_n - 1] = null;
            }
            smallMemory.Dispose();
            inflatedMemory.Dispose();
        }
        /// <summary>
        /// The filter runs only for 64-bit formats, because the advanced path reads four 16-bit
        /// channels per pixel.
        /// </summary>
        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            if (_radius == 0 || _clarity.IsZero())
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            }
            else if (Format.BitsPerPixel == 64)
            {
                CopyPixelsCoreAdvanced(sourceRect, buffer, stride);
            }
        }

        public new ClarityBitmap Clone()
        {
            return (ClarityBitmap)base.Clone();
        }
        public new ClarityBitmap CloneCurrentValue()
        {
            return (ClarityBitmap)base.CloneCurrentValue();
        }
        /// <summary>
        /// Copies the radius, the window width and the clarity, which are the values CopyPixelsCore
        /// reads.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var bitmap = (ClarityBitmap)sourceBitmap;
            _radius = bitmap._radius;
            _n = bitmap._n;
            _clarity = bitmap._clarity;
        }
    }
}
