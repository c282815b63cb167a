/*
 * Produces float RGBA pixels whose fourth channel is a bilateral-filtered gray version of the
 * source; the first three channels come from the source. It reads Source with a border wide enough
 * for the filter, converts to gray, filters with IPP, then interleaves the two results into the
 * caller's buffer. It fills the buffer itself instead of calling the base class.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class BilateralFilterToAlphaBitmap : ChainedBitmap
    {
        #region local adjustment

        private float m_posSigma;
        private float m_valSigma;

        protected BilateralFilterToAlphaBitmap()
        { }

        public BilateralFilterToAlphaBitmap(BitmapSource source, double valSigma, double posSigma)
            : base(source)
        {
            m_posSigma = (float)posSigma;
            m_valSigma = (float)valSigma;
        }

        #endregion

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            Int32Rect srcRc = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

            // Filter radius from the spatial sigma: posSigma 2 gives ceil(2/0.45) = ceil(4.44) =
            // 5.
            int r = (int)Math.Ceiling((double)m_posSigma / 0.45f);
            IppImage srcImage = new IppImage(Source, sourceRect, r);

            IppImage buf1Image = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, srcImage.BorderInMem, true);
            // Gray is computed over the rect inflated by the border actually held in memory, so
            // the filter has real neighbors there.
            IPP.RGBToGray_32f_AC4C1R(srcImage.Buffer, srcImage.Stride, buf1Image.Buffer, buf1Image.Stride, srcRc.Inflate(srcImage.BorderInMem));

            IppImage buf2Image = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(), true);

            // Each side uses pixels already in memory when its border covers the full radius;
            // otherwise edge pixels are replicated.
            var ippBorderType = IppiBorderType.ippBorderRepl;
            if (srcImage.BorderInMem.Left >= r)
                ippBorderType |= IppiBorderType.ippBorderInMemLeft;
            if (srcImage.BorderInMem.Top >= r)
                ippBorderType |= IppiBorderType.ippBorderInMemTop;
            if (srcImage.BorderInMem.Right >= r)
                ippBorderType |= IppiBorderType.ippBorderInMemRight;
            if (srcImage.BorderInMem.Bottom >= r)
                ippBorderType |= IppiBorderType.ippBorderInMemBottom;
            // The value and position sigmas are passed squared.
            IPP.FilterBilateralBorder_32f_C1R(buf1Image.Buffer, buf1Image.Stride, buf2Image.Buffer, buf2Image.Stride, srcRc, r,
                m_valSigma * m_valSigma, m_posSigma * m_posSigma, false, ippBorderType, 0);

            // For each pixel, three floats come from the source row and the fourth from the
            // filtered gray.
            for (int y = 0; y < sourceRect.Height; y++)
            {
                float* psGauss = (float*)buf2Image.GetBuffer(0, y);
                float* psSrc = (float*)srcImage.GetBuffer(0, y);
                float* pDst = (float*)(buffer + y * stride);
                int x;
                int w = sourceRect.Width;
                for (x = 0; x < w; x++)
                {
                    *pDst++ = *psSrc++;
                    *pDst++ = *psSrc++;
                    *pDst++ = *psSrc++;
                    *pDst++ = *psGauss++;
                }
            }
            // Temporaries are freed in reverse order of creation.
            buf2Image.Dispose();
            buf1Image.Dispose();
            srcImage.Dispose();
        }

        public new BilateralFilterToAlphaBitmap Clone()
        {
            return (BilateralFilterToAlphaBitmap)base.Clone();
        }

        public new BilateralFilterToAlphaBitmap CloneCurrentValue()
        {
            return (BilateralFilterToAlphaBitmap)base.CloneCurrentValue();
        }

        #region protected apis

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
        #endregion
    }
}
