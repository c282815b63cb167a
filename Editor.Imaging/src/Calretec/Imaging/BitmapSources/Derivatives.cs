/*
 * Holds per-block working images: six four-channel and three one-channel float images, all with
 * the same size and border. The constructor clamps sharpness and flatness to [0, 1] and
 * interpolates seven-step tables into the w1 and w2 lookups and gamutlessImpact. It then allocates
 * the images and fills them with one native SSE2 call that reads the caller's source buffer. Other
 * code reaches the images through the internal fields, WorkMaskBuffer and the two Roi getters, and
 * Dispose must be called to free them.
 */
using System;
using System.Linq;
using System.Windows;

namespace Calretec.Imaging.BitmapSources
{
    public class Derivatives : IDisposable
    {
        /// <summary>
        /// Number of lookup bins; bin i stands for input i / 1000.
        /// </summary>
        const int NoClipCountBins = 1000;
        /// <summary>
        /// Filled by calculateWeight with one value per bin.
        /// </summary>
        readonly float[] w1, w2;
        float gamutlessTolerance;
        float gamutlessImpact = 0.01f;
        float4[] kernel1 = new float4[25];
        float4[] kernel2 = new float4[25];
        float4[] kernel3 = new float4[25];
        float4[] kernel4 = new float4[25];

        public unsafe Derivatives(int sizeSrcBlockX, int sizeSrcBlockY, IntPtr buffer, int stride, int radius, Int32Thickness borderInMem, float sharpness, float flatness)
        {
            this.SizeX = sizeSrcBlockX;
            this.SizeY = sizeSrcBlockY;
            this.SourceBuffer = buffer;
            this.SourceBufferStride = stride;
            // Stride expressed in float4 elements; integer division drops any remainder, so the
            // stride is expected to be a multiple of sizeof(float4).
            this.SourcePitch = this.SourceBufferStride / sizeof(float4);

            this.BorderInMem = borderInMem;

            w1 = new float[NoClipCountBins];
            w2 = new float[NoClipCountBins];

            // Must run before the native call below, which reads gamutlessImpact.
            this.calculateWeight(sharpness, flatness);

            // All nine images share the block size and border, so pixel positions line up across
            // them.
            this.source = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, this.BorderInMem, true);
            this.dx = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, this.BorderInMem, true);
            this.dy = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, this.BorderInMem, true);
            this.dxx = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, this.BorderInMem, true);
            this.dyy = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, this.BorderInMem, true);
            this.dxy = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C4, this.BorderInMem, true);

            this.grayBlur = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, this.BorderInMem, true);
            this.offsets = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, this.BorderInMem, true);
            this.gray = new IppImage(SizeX, SizeY, IppFormat.ippFormat_32f_C1, this.BorderInMem, true);

            // The native call takes one stride for the four-channel group and one for the
            // one-channel group, so each group must share a stride.
            this.SmallBufferStride = this.grayBlur.Stride;
            this.BigBufferStride = this.source.Stride;

            // Packs the four border widths into one byte each, left lowest; a width over 255 would
            // spill into the next field. Left 2, top 3, right 2, bottom 3 give 0x03020302.
            uint borderThickness = (uint)(
                this.BorderInMem.Left |
                this.BorderInMem.Top << 8 |
                this.BorderInMem.Right << 16 |
                this.BorderInMem.Bottom << 24);

            var imageSize = new Int32Size(this.SizeX, this.SizeY);
            // Fills all nine images from SourceBuffer in one pass, using the packed border and
            // gamutlessImpact.
            SSE.XMImageCalcBuffers_Rgb128F_SSE2(
                this.SourceBuffer, this.SourceBufferStride, ref imageSize,
                borderThickness,
                source.Buffer, dx.Buffer, dy.Buffer, dxx.Buffer, dyy.Buffer, dxy.Buffer, this.BigBufferStride,
                gray.Buffer, grayBlur.Buffer, offsets.Buffer, this.SmallBufferStride, this.gamutlessImpact);
        }

        /// <summary>
        /// Seven-entry tables indexed by the integer part of (1 - contrast) * 6, 0 to 6. The tables
        /// with doubled s are blended in by tolerance.
        /// </summary>
        static readonly float[] blacks = { 16.00f, 6.00f, 4.0f, 2, 1.00f, 0.50f, 0.1f };
        static readonly float[] highlights = { 8.00f, 7.50f, 7.0f, 5, 3.00f, 2.00f, 1.0f };
        static readonly float[] shadows = { 6.00f, 5.50f, 5.0f, 4.5f, 4.00f, 3.00f, 2.0f };
        static readonly float[] whites = { 4.00f, 4.00f, 3.5f, 2.5f, 1.50f, 1.20f, 1.0f };

        static readonly float[] gamutlesss = { 12.00f, 5.00f, 2.5f, 1, 0.50f, 0.10f, 0.01f };
        static readonly float[] highlightss = { 8.00f, 7.00f, 5, 3,     2, 1.00f, 1.0f };
        static readonly float[] shadowss = { 6.00f, 5.00f, 4.5f, 4,     3,          2, 2 };
        static readonly float[] whitess = { 4.00f, 3.50f, 2.5f, 1.5f,  1.2f,         1, 1 };
        
        /// <summary>
        /// Start of the offsets image.
        /// </summary>
        public IntPtr WorkMaskBuffer
        {
            get { return this.GetSmallBufferRoi(this.offsets); }
        }

        /// <summary>
        /// Returns buffer.Buffer unchanged; no region offset is applied.
        /// </summary>
        public IntPtr GetSmallBufferRoi(IppImage buffer)
        {
            return buffer.Buffer;
        }

        public IntPtr GetBigBufferRoi(IppImage buffer)
        {
            return buffer.Buffer;
        }

        /// <summary>
        /// Clamps both inputs to [0, 1], then interpolates linearly between adjacent table entries.
        /// Contrast 0.75 gives fIntensity 1.5, index 1 and fraction 0.5, so the blacks value is 0.5
        /// * 6 + 0.5 * 4 = 5.
        /// </summary>
        private void calculateWeight(float contrast, float tolerance)
        {
            if (contrast < 0)
            {
                contrast = 0;
            }
            else if (contrast > 1)
            {
                contrast = 1;
            }

            if (tolerance < 0)
            {
                tolerance = 0.0f;
            }
            else if (tolerance > 1)
            {
                tolerance = 1.0f;
            }

            float fIntensity = (float)(((1.0) - contrast) * 6.0);
            float intensity;
            int iIntensity = (int)fIntensity;
            intensity = fIntensity - iIntensity;
            // Capped at 6 so contrast 0, which gives index 6 and fraction 0, still reads a valid
            // entry.
            int iIntensity1 = Math.Min(iIntensity + 1, 6);

            this.gamutlessTolerance = 1.0f - tolerance;

            float normalImpact = (float)((1.0 - intensity) * blacks[iIntensity] + intensity * blacks[iIntensity1]);
            this.gamutlessImpact = (float)((1.0 - intensity) * gamutlesss[iIntensity] + intensity * gamutlesss[iIntensity1]);
            // Tolerance 1 keeps the gamutless value and tolerance 0 the blacks value, with a
            // linear mix in between. The highlight, shadow and white impacts below follow the same
            // pattern.
            this.gamutlessImpact = (float)((double)this.gamutlessImpact * tolerance + normalImpact * (1.0 - tolerance));

            float normalHighlights = (float)((1.0 - intensity) * highlights[iIntensity] + intensity * highlights[iIntensity1]);
            float highlightImpact = (float)(((1.0 - intensity) * highlightss[iIntensity] + intensity * highlightss[iIntensity1]) * tolerance + normalHighlights * (1.0 - tolerance));

            float normalShadows = (float)((1.0 - intensity) * shadows[iIntensity] + intensity * shadows[iIntensity1]);
            float shadowImpact = (float)(((1.0 - intensity) * shadowss[iIntensity] + intensity * shadowss[iIntensity1]) * tolerance + normalShadows * (1.0 - tolerance));

            float normalWhites = (float)((1.0 - intensity) * whites[iIntensity] + intensity * whites[iIntensity1]);
            float whiteImpact = (float)(((1.0 - intensity) * whitess[iIntensity] + intensity * whitess[iIntensity1]) * tolerance + normalWhites * (1.0 - tolerance));

            for (int i = 0; i < NoClipCountBins; i++)
            {
                // input runs from 0 to 0.999.
                var input = i / (float)(NoClipCountBins);
                var oneMinusInput = 1.0f - input;
                if (oneMinusInput < 0)
                    oneMinusInput = 0.0f;

                // weight1 相当于暗部强度, weight2 相当于亮部强度

                var weight1 = (float)Math.Pow((oneMinusInput) * (oneMinusInput) * (3.0 - 2.0 * (oneMinusInput)), whiteImpact);
                // weight1 is the smoothstep s²(3 - 2s) of s = 1 - input, raised to whiteImpact; at
                // input 0.5 it is 0.5 before the power.
                this.w1[i] = weight1;
                var weight2 = (float)Math.Pow(input, shadowImpact);
                var weight22 = (float)(1 + ((highlightImpact) * (weight2)));
                // w2 is 1 at input 0 and grows toward 1 + highlightImpact as input nears 1.
                this.w2[i] = weight22;
            }
        }

        public int SizeX { get; private set; }
        public int SizeY { get; private set; }

        public Int32Thickness BorderInMem { get; private set; }

        public int BigBufferStride { get; private set; }
        public int SmallBufferStride { get; private set; }
        public int SourceBufferStride { get; private set; }
        public IntPtr SourceBuffer { get; private set; }

        public int SourcePitch { get; private set; }

        /// <summary>
        /// Full width of each working image in memory, interior plus left and right border.
        /// </summary>
        public int SizeXIncludingBorder
        {
            get { return this.SizeX + this.BorderInMem.Left + this.BorderInMem.Right; }
        }

        public int SizeYIncludingBorder
        {
            get { return this.SizeY + this.BorderInMem.Top + this.BorderInMem.Bottom; }
        }

        // pre-buffer
        internal IppImage source, dx, dy, dxx, dyy, dxy, gray, grayBlur, offsets;

        /// <summary>
        /// Releases the nine images; SourceBuffer is not released here.
        /// </summary>
        public void Dispose()
        {
            source.Dispose();
            dx.Dispose();
            dy.Dispose();
            dxx.Dispose();
            dyy.Dispose();
            dxy.Dispose();
            grayBlur.Dispose();
            offsets.Dispose();
            gray.Dispose();
        }
    }
}
