/*
 * Produces a filtered copy of the requested region. It reads the region with a border as a 32-bit
 * float four-channel image, derives a gray channel from it and builds two single-channel maps from
 * that. It then passes the image, both maps, the stored hue ranges and the thresholds to the SSE
 * fringing routine, which writes into the caller's buffer. The constructor converts the incoming
 * slider values into hue fractions once, CopyPixelsCore reads them on every request, and CopyCore
 * carries them into clones. All temporary images are created and released within a single pixel
 * request.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class CABitmap : ChainedBitmap
    {
        /// <summary>
        /// Selects what the fringing routine shows; it is cast to int when passed, so the declared
        /// order gives the values 0 to 4.
        /// </summary>
        public enum CAMaskFlag
        {
            None,
            ShowIntensity,
            ShowNSR,
            ShowGRAD,
            ShowAll
        };

        private float CAMaskIntensity;
        private float CAHueIntensityMin;
        private float CAHueIntensityMax;
        private float CAHueGreenMin;
        private float CAHueGreenMax;
        private float CANSR;
        private float CAGRAD;
        private CAMaskFlag CAMaskType;

        protected CABitmap() : base() { }

        public CABitmap(BitmapSource source, double intensity, double purplemin, double purplemax, double greenmin, double greenmax, double nsr, double grad, CAMaskFlag flag)
            : base(source)
        {
            this.CAMaskIntensity = (float)intensity;
            // Maps purplemin onto a fraction of the 360-degree hue circle starting at 180 degrees:
            // purplemin 0 gives 180/360 = 0.5, 1 gives 360/360 = 1.0 and -1 gives 0.
            this.CAHueIntensityMin = (float)((180 + purplemin * 180) / 360);
            this.CAHueIntensityMax = (float)((180 + purplemax * 180) / 360);

            // The green range starts at 60 degrees and spans 120 per unit: greenmin 0 gives 60/360
            // ≈ 0.167 and 1 gives 180/360 = 0.5.
            this.CAHueGreenMin = (float)((60 + greenmin * 120) / 360);
            this.CAHueGreenMax = (float)((60 + greenmax * 120) / 360);
            this.CANSR = (float)nsr;
            this.CAGRAD = (float)grad;
            this.CAMaskType = flag;
        }

        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, System.IntPtr buffer, int bufferSize, int stride)
        {
            int w = sourceRect.Width;
            int h = sourceRect.Height;
            var localrect = new System.Windows.Int32Rect(0, 0, w, h);

            // Requests a 20-pixel border so the 3x3 neighbourhood operations below have neighbours
            // at the region's edges; later steps use src.BorderInMem rather than assuming 20.
            var src = new IppImage(source: Source,
                sourceRect: sourceRect,
                desiredBorder: 20,
                desiredFormat: IppFormat.ippFormat_32f_C4,
                isRGB: Source.Format.IsRGB());
            // The processing rectangle covers the region plus its border, so the gray image and
            // both maps are computed over the bordered area, while the final routine works on
            // localrect only.
            System.Windows.Int32Rect inflatedrect = localrect.Inflate(src.BorderInMem);
            var gray = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, src.BorderInMem, true);
            IPP.RGBToGray_32f_AC4C1R(src, src.Stride, gray, gray.Stride, inflatedrect);

            var morph = new IppImage(gray.Width, gray.Height, IppFormat.ippFormat_32f_C1, src.BorderInMem, true);
            var iter = new IppImage(gray.Width, gray.Height, IppFormat.ippFormat_32f_C1, src.BorderInMem, true);

            // For an NSR value at or below 0.001, the morph map is filled with 1 instead of being
            // filtered; otherwise the value is passed on divided by 20.
            if (CANSR > 0.001)
            {
                System.Console.WriteLine(IPP.MorphNSR_32f_C1R(gray, gray.Stride, morph, morph.Stride, inflatedrect, new System.Windows.Int32Size(3, 3), IppiBorderType.ippBorderRepl, 0, CAGRAD, CANSR / 20));
            }
            else
            {
                System.Console.WriteLine(IPP.Set_32f_C1R(1, morph, morph.Stride, inflatedrect));
            }

            // For a CAGRAD value of 0.999 or more, the gradient map is filled with 1 instead of
            // being computed.
            if (CAGRAD < 0.999)
            {
                System.Console.WriteLine(IPP.MorphGradientIter_32f_C1R(gray, gray.Stride, iter, iter.Stride, inflatedrect, new System.Windows.Int32Size(3, 3), IppiBorderType.ippBorderRepl, 0, (int)CAGRAD));
            }
            else
            {
                System.Console.WriteLine(IPP.Set_32f_C1R(1, iter, iter.Stride, inflatedrect));
            }

            // The output goes straight into the caller's buffer at the caller's stride, covering
            // only the unbordered localrect.
            SSE.PurpleFringing_32f_AC4MR_V2((IntPtr)src, src.Stride, // source image
                buffer, stride,
                iter, iter.Stride, // local gradient
                morph, morph.Stride,
                localrect,
                CAMaskIntensity,
                CAHueIntensityMin, CAHueIntensityMax,
                CAHueGreenMin, CAHueGreenMax,
                CANSR, CAGRAD, (int)CAMaskType);

            gray.Dispose();
            iter.Dispose();
            morph.Dispose();
            src.Dispose();
        }

        public new CABitmap Clone()
        {
            return (CABitmap)base.Clone();
        }
        public new CABitmap CloneCurrentValue()
        {
            return (CABitmap)base.CloneCurrentValue();
        }
        /// <summary>
        /// Copies the hue fractions as already derived, so a clone does not convert them a second
        /// time.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var bitmap = (CABitmap)sourceBitmap;
            CAMaskIntensity = bitmap.CAMaskIntensity;
            CAHueIntensityMin = bitmap.CAHueIntensityMin;
            CAHueIntensityMax = bitmap.CAHueIntensityMax;
            CAHueGreenMin = bitmap.CAHueGreenMin;
            CAHueGreenMax = bitmap.CAHueGreenMax;
            CANSR = bitmap.CANSR;
            CAGRAD = bitmap.CAGRAD;
            CAMaskType = bitmap.CAMaskType;
        }
    }
}
