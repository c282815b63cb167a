/*
 * Applies tonal and color adjustments (brightness, contrast, blacks, shadows, highlights, whites,
 * clarity, saturation and an hdr amount) to the float RGBA pixels that the base class writes into
 * the caller's buffer. CopyPixelsCore first lets the base fill the buffer. When MaskHelper is set,
 * it fetches one mask region per adjustment. It may overwrite the fourth channel with a gray guide
 * image, then hands everything to a single native adjustment call. AlphaChannelUsage decides what
 * that fourth channel holds during the call and whether the original values are put back
 * afterwards. GetLocalAdjustments reports which adjustments have a non-identity mask over a
 * rectangle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Adjustment strengths are stored as float and can only be set by the constructor. Afterwards,
    /// only the two ignore flags, the alpha mode and the blur radius can change.
    /// </summary>
    public class BasicAdjustmentsBitmap : MaskedBitmapEx
    {
        private float m_brightness;
        private float m_contrast;
        private float m_blacks;
        private float m_shadows;
        private float m_highlights;
        private float m_whites;
        private float m_clarity;
        private float m_saturation;
        private float m_hdr;

        /// <summary>
        /// When set, the matching mask is not fetched and the strength is passed to the native call
        /// as 0.
        /// </summary>
        private bool m_ignoreSaturation;
        private bool m_ignoreBrightness;

        /// <summary>
        /// Defaults to SurfaceBlur, which matches neither branch in CopyPixelsCore. In that mode
        /// the fourth channel reaches the adjustment call exactly as the base left it, and nothing
        /// is restored afterwards.
        /// </summary>
        private AlphaChannelUsage m_alphaChannelUsage = AlphaChannelUsage.SurfaceBlur;
        /// <summary>
        /// Radius for the smoothing used to build the guide channel. A value of zero or below
        /// selects a plain gray conversion instead.
        /// </summary>
        private double m_surfaceBlurRadius;

        protected BasicAdjustmentsBitmap()
        { }

        public BasicAdjustmentsBitmap(BitmapSource source,
            double brightness, double contrast, double blacks,
            double shadows, double highlights, double whites,
            double clarity, double saturation, double hdr = 0.0)
            : base(source)
        {
            m_brightness = (float)brightness;
            m_contrast = (float)contrast;
            m_blacks = (float)blacks;
            m_shadows = (float)shadows;
            m_highlights = (float)highlights;
            m_whites = (float)whites;
            m_clarity = (float)clarity;
            m_saturation = (float)saturation;
            m_hdr = (float)hdr;
        }

        public bool IgnoreSaturation
        {
            get { return m_ignoreSaturation; }
            set { m_ignoreSaturation = value; }
        }

        public bool IgnoreBrightness
        {
            get { return m_ignoreBrightness; }
            set { m_ignoreBrightness = value; }
        }

        public AlphaChannelUsage AlphaChannelUsage
        {
            get { return m_alphaChannelUsage; }
            set { m_alphaChannelUsage = value; }
        }

        public double SurfaceBlurRadius
        {
            get { return m_surfaceBlurRadius; }
            set { m_surfaceBlurRadius = value; }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // The base writes the requested region into buffer first. Every later step works in
            // place on those pixels, addressed from (0,0) through srcRc.
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            Int32Rect srcRc = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

            IppImage srcImage;
            IppImage buf1Image;
            IppImage buf2Image;
            IppImage buf3Image;

            // Each mask pointer stays IntPtr.Zero, with width 0, when there is no MaskHelper or
            // the adjustment is ignored. These pairs go to the native call unchanged.
            nint mskBri = IntPtr.Zero;
            int mskBriWid = 0;
            nint mskCon = IntPtr.Zero;
            int mskConWid = 0;
            nint mskBla = IntPtr.Zero;
            int mskBlaWid = 0;
            nint mskSha = IntPtr.Zero;
            int mskShaWid = 0;
            nint mskHig = IntPtr.Zero;
            int mskHigWid = 0;
            nint mskWhi = IntPtr.Zero;
            int mskWhiWid = 0;
            nint mskCla = IntPtr.Zero;
            int mskClaWid = 0;
            nint mskSat = IntPtr.Zero;
            int mskSatWid = 0;

            if (MaskHelper != null)
            {
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Contrast, out mskCon, out mskConWid);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Blacks, out mskBla, out mskBlaWid);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Shadows, out mskSha, out mskShaWid);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Highlights, out mskHig, out mskHigWid);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Whites, out mskWhi, out mskWhiWid);
                MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Clarity, out mskCla, out mskClaWid);
                if (!IgnoreSaturation)
                    MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Saturation, out mskSat, out mskSatWid);
                if (!IgnoreBrightness)
                    MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Brightness, out mskBri, out mskBriWid);
            }

            buf1Image = null;

            // In Alpha mode the original fourth channel is saved into a single-channel float
            // image. buffer + 12 is the byte offset of a pixel's fourth float (3 channels × 4
            // bytes).
            if (AlphaChannelUsage == AlphaChannelUsage.Alpha)
            {
                buf1Image = new IppImage(srcRc.Width, srcRc.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(), true);
                IPP.Copy_32f_C4C1R(buffer + 12, stride, buf1Image, buf1Image.Stride, srcRc);
            }

            if (AlphaChannelUsage == AlphaChannelUsage.Unused ||
                AlphaChannelUsage == AlphaChannelUsage.Alpha)
            {
                if (SurfaceBlurRadius > 0.0)
                {
                    // The border is the radius rounded up, so 2.3 gives 3. This lets the filter
                    // read real neighbors outside sourceRect where Source has them.
                    int border = (int)Math.Ceiling(SurfaceBlurRadius);
                    // This path reads the 8-bit RGB Source again rather than the float buffer. The
                    // filter runs over the rect inflated by the border actually held in memory,
                    // with srcImage passed in both of the first two image slots.
                    srcImage = new IppImage(Source, sourceRect, border, IppFormat.ippFormat_8u_C3, true);
                    buf2Image = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C3, srcImage.BorderInMem, true);
                    Int32Rect tmpRc = srcRc.Inflate(srcImage.BorderInMem);
                    CV.FastGlobalSmootherFilter(srcImage, srcImage.Stride, CV.CV_8UC3,
                        srcImage, srcImage.Stride, CV.CV_8UC3,
                        buf2Image, buf2Image.Stride, CV.CV_8UC3, tmpRc,
                        SurfaceBlurRadius, 7.65, 0.25, 3);
                    srcImage.Dispose();
                    buf3Image = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C1, new Int32Thickness(), true);
                    // The smoothed RGB is reduced to 8-bit gray, then scaled to float into the
                    // fourth channel of every buffer pixel.
                    IPP.RGBToGray_8u_C3C1R(buf2Image, buf2Image.Stride, buf3Image, buf3Image.Stride, srcRc);
                    buf2Image.Dispose();
                    IPP.Scale_8u32f_C1C4R(buf3Image, buf3Image.Stride, buffer + 12, stride, srcRc);
                    buf3Image.Dispose();
                }
                else
                {
                    // Without a radius, the gray comes straight from the buffer's own float RGB,
                    // ignoring its fourth channel, and then replaces that channel.
                    IppImage tmpImage = new IppImage(srcRc.Width, srcRc.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(), true);
                    IPP.RGBToGray_32f_AC4C1R(buffer, stride, tmpImage, tmpImage.Stride, srcRc);
                    IPP.Copy_32f_C1C4R(tmpImage, tmpImage.Stride, buffer + 12, stride, srcRc);
                    tmpImage.Dispose();
                }
            }

            // A single native call applies all adjustments in place. Ignored ones are passed with
            // strength 0 and zero mask pointers.
            IPP.MaskedAdjustments_32f_C4IR(buffer, stride, srcRc,
                IgnoreBrightness ? 0f : m_brightness,
                mskBri, mskBriWid,
                m_contrast,
                mskCon, mskConWid,
                m_blacks,
                mskBla, mskBlaWid,
                m_shadows,
                mskSha, mskShaWid,
                m_highlights,
                mskHig, mskHigWid,
                m_whites,
                mskWhi, mskWhiWid,
                m_clarity,
                mskCla, mskClaWid,
                IgnoreSaturation ? 0f : m_saturation,
                mskSat, mskSatWid,
                m_hdr);

            // Restores the values saved before the guide overwrote the fourth channel; buf1Image
            // is only created in this mode.
            if (AlphaChannelUsage == AlphaChannelUsage.Alpha)
            {
                IPP.Copy_32f_C1C4R(buf1Image, buf1Image.Stride, buffer + 12, stride, srcRc);
                buf1Image.Dispose();
            }
        }

        /// <summary>
        /// Builds one LocalAdjustment per semantic whose mask is not identity over sourceRect, in
        /// the list order below. With no MaskHelper the result is empty.
        /// </summary>
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> adjustments = new List<LocalAdjustment>();
            if (MaskHelper != null)
            {
                var semanticsList = new List<MaskSemantic>
                {
                    MaskSemantic.Brightness,
                    MaskSemantic.Contrast,
                    MaskSemantic.Blacks,
                    MaskSemantic.Shadows,
                    MaskSemantic.Highlights,
                    MaskSemantic.Whites,
                    MaskSemantic.Clarity,
                };
                // Saturation is checked only when IgnoreSaturation is false.
                if (!IgnoreSaturation)
                    semanticsList.Add(MaskSemantic.Saturation);

                foreach(var semantic in semanticsList)
                {
                    if (!MaskHelper.IsIdentity(sourceRect, semantic))
                    {
                        adjustments.Add(new LocalAdjustment()
                            {
                                Region = sourceRect,
                                Semantics = semantic
                            });
                    }
                }
            }
            return adjustments;
        }
    }
}
