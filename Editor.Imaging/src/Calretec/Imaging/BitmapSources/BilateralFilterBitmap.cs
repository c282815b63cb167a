/*
 * Enhances local contrast in float RGBA pixels, using an edge-preserving smoothed luma as a base
 * layer. After the base class fills the buffer, CodePath picks one of two paths. The SSE path
 * fetches a larger surrounding region, filters it natively with all six parameters and copies the
 * requested part back. The other path builds a BilaGrid from gamma-encoded luma, normalizes and
 * blurs it, then scales each pixel's RGB so that its detail around the smoothed base is amplified
 * by microcontrast. Clone and CloneCurrentValue cast the base result to this type.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    public class BilateralFilterBitmap : ChainedBitmap
    {
        #region local adjustment

        private float m_sigmaR;
        private float m_sigmaS;
        private float m_contrast;
        private float m_microcontrast;
        private float m_shadows;
        private float m_highlights;

        protected BilateralFilterBitmap()
        { }

        public BilateralFilterBitmap(BitmapSource source, double sigmaS = 16.0, double sigmaR = 0.1f, double contrast = 0.0, double microcontrast = 0.0, double shadows = 0.0, double highlights = 0.0)
            : base(source)
        {
            m_sigmaS = (float)sigmaS;
            m_sigmaR = (float)sigmaR;
            m_contrast = (float)contrast;
            m_microcontrast = (float)microcontrast;
            m_shadows = (float)shadows;
            m_highlights = (float)highlights;
        }

        #endregion

        /// <summary>
        /// s_logSpeed is derived so that the log mapping sends 0 to 0 and 1 to 1.
        /// </summary>
        private static readonly float s_epsilon = 0.1f;
        private static readonly float s_logEpsilon = (float)Math.Log(s_epsilon);
        private static readonly float s_logSpeed = (float)Math.Log(1.0 + s_epsilon) - s_logEpsilon;

        private CodePath m_codePath;
        public CodePath CodePath
        {
            get { return m_codePath; }
            set { m_codePath = value; }
        }

        /// <summary>
        /// Log curve with offset epsilon: ToLogScale(0) = 0 and ToLogScale(1) = (ln 1.1 − ln
        /// 0.1)/s_logSpeed = 1. FromLogScale is its inverse.
        /// </summary>
        private float ToLogScale(float value)
        {
            return ((float)Math.Log((double)value + s_epsilon) - s_logEpsilon) / s_logSpeed;
        }

        private float FromLogScale(float value)
        {
            return (float)Math.Exp((double)value * s_logSpeed + s_logEpsilon) - s_epsilon;
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            float* pData;
            int h, x;
            BilaGrid grid;
            

            if (m_codePath == CodePath.SSE)
            {
                // The requested rectangle grows by 128 pixels per side, clipped to the image
                // bounds, so the filter sees context beyond the tile edges.
                Int32Rect srcRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
                int expansion = 128;
                int ox, oy, cx, cy;
                Int32Rect tmpRect = sourceRect.Inflate(expansion).Intersect(srcRect, out ox, out oy, out cx, out cy);

                // Each pixel is 4 float channels of 4 bytes.
                int tmpStride = tmpRect.Width * 4 * 4;
                int tmpBufferSize = tmpStride * tmpRect.Height;

                using AlignedMemory tmpMemory = new AlignedMemory(tmpBufferSize, 16);
                IntPtr tmpBuffer = tmpMemory.DangerousGetHandle();
                // Fills the larger region from the same chain. The first fill of buffer is
                // overwritten by the copy below.
                base.CopyPixelsCore(tmpRect, tmpBuffer + 0, tmpBufferSize, tmpStride);

                // Offset of sourceRect inside the expanded region. For example, X = 50 expands to
                // -78, clips to 0, and d_short becomes 50.
                int d_short = (sourceRect.X - tmpRect.X);
                int d_long = (sourceRect.Y - tmpRect.Y);
                Int32Size tmpSize = new Int32Size(tmpRect.Width, tmpRect.Height);

                SSE.BilateralFilter_Rgba128F(tmpBuffer, tmpStride, ref tmpSize,
                    m_sigmaS, m_sigmaR, m_contrast, m_microcontrast, m_shadows, m_highlights);

                for (int y = 0; y < sourceRect.Height; y++)
                {
                    // Copies each requested row back, starting d_short pixels of 16 bytes into the
                    // expanded row.
                    MemoryUtil.CopyUnmanagedMemory(tmpBuffer + (y + d_long) * tmpStride + (d_short) * 16, buffer + y * stride, sourceRect.Width * 16);
                }
            }
            else
            {
#pragma warning disable CS0219
                int minLength = Math.Min(sourceRect.Width, sourceRect.Height);
                int gridR = minLength / 16;
                float sigmaXY, sigmaR;
                int resY, resX, resZ;
                int totalY, totalX, totalZ;
                float4 yVector;


                sigmaXY = m_sigmaS;
                sigmaR = m_sigmaR;


                // One grid cell per sigma on each axis. Width 1000 with sigmaS 16 gives
                // floor(999/16)+1 = 63, and sigmaR 0.25 gives floor(4)+1 = 5 range cells.
                resX = (int)Math.Floor((double)(sourceRect.Width - 1) / sigmaXY) + 1;
                resY = (int)Math.Floor((double)(sourceRect.Height - 1) / sigmaXY) + 1;
                resZ = (int)Math.Floor(1.0 / sigmaR) + 1;


                // Clamped to 1..6000 cells spatially and 1..50 in range.
                totalX = IntHelper.Clamp(resX, 1, 6000);
                totalY = IntHelper.Clamp(resY, 1, 6000);
                totalZ = IntHelper.Clamp(resZ, 1, 50);


                grid = new BilaGrid(sourceRect.Width, sourceRect.Height, totalX, totalY, totalZ);


                // Rec. 601 luma weights; the fourth channel does not count.
                yVector = new float4(0.299f, 0.587f, 0.114f, 0);


                // In these loops x walks rows and h walks columns.
                for (x = 0; x < sourceRect.Height; x++)
                {
                    pData = (float*)(buffer + x * stride);
                    for (h = 0; h < sourceRect.Width; h++)
                    {
                        // Luma is clamped to [0,1] and gamma-encoded with exponent 1/2.2, so 0.5
                        // becomes about 0.73. The result serves both as the range coordinate and
                        // as the value stored.
                        var yi = ((float4*)pData)->Dot(yVector).Clamp(0, 1);
                        var yg = (float)Math.Pow(yi, 1.0 / 2.2);

                        grid.Insert(h, x, yg, yg);

                        pData += 4;
                    }
                }


                // Normalize has to come before Blur so that blurred cells average per-cell means
                // rather than raw sums.
                grid.Normalize();
                grid.Blur();


                float maxContrast = (float)Math.Pow(2, (m_microcontrast * 1.5));
                float mc = (float)Math.Pow(2, m_contrast);
                float microAdjust;
                float minVal, oldVal;

                for (x = 0; x < sourceRect.Height; x++)
                {
                    float yi, yg, c;
                    pData = (float*)(buffer + x * stride);

                    for (h = 0; h < sourceRect.Width; h++)
                    {
                        yi = ((float4*)pData)->Dot(yVector).Clamp(0, 1);
                        yg = (float)Math.Pow(yi, 1.0 / 2.2);

                        // Smoothed base luma at this pixel, read back from the blurred grid and
                        // clamped to [0,1].
                        minVal = grid.Trilinear(
                            h,
                            x,
                            yg).Clamp(0, 1);

                        // Detail is the distance from the base, amplified by 1+microcontrast. For
                        // example, yg 0.6, base 0.5 and microcontrast 0.5 give c = 0.15 and a new
                        // encoded luma of 0.65.
                        c = (yg - minVal) * (1 + m_microcontrast);

                        oldVal = minVal + c;

                        // RGB is scaled by the ratio of new to old encoded luma. This keeps the
                        // hue. A black pixel, where yg is 0, stays black.
                        microAdjust = yg > 0 ? oldVal / yg : 0;

                        var ynh = (Math.Pow(oldVal, 2.2));

                        ynh /= yi;

                        *((float4*)pData) = new float4(
                            (((float4*)pData)->X * microAdjust).Clamp(0, 1),
                            (((float4*)pData)->Y * microAdjust).Clamp(0, 1),
                            (((float4*)pData)->Z * microAdjust).Clamp(0, 1),
                            1);

                        pData += 4;
                    }
                }
            }
        }

        /// <summary>
        /// Casts the base clone to this type.
        /// </summary>
        public new BilateralFilterBitmap Clone()
        {
            return (BilateralFilterBitmap)base.Clone();
        }

        public new BilateralFilterBitmap CloneCurrentValue()
        {
            return (BilateralFilterBitmap)base.CloneCurrentValue();
        }

        #region protected apis

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
        #endregion
    }
}
