/*
 * Smooths noise in a region of the chained source with a fast global smoother guided by an 8-bit
 * copy of the source, picking one of three paths. IsPhotoEditor, checked first, filters three
 * float channels with lambda and sigma, optionally in YCbCr. Otherwise IsPhotoDenoise converts to
 * YCbCr, filters chroma with the color settings and luma with the base settings, and can add
 * Gaussian noise to the filter input. If neither flag is set, all four channels are filtered
 * together. Each path writes color through ConvertPixels and then copies alpha from the source,
 * and DesiredBorder gives the filters margin pixels to read.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    public class DenoisedBitmap : ChainedBitmap
    {
        /// <summary>
        /// lambda and sigma set smoothing strength and edge tolerance for luma or the photo-editor
        /// pass. lambdaColor and sigmaColor do the same for the chroma pass.
        /// </summary>
        private double lambda;
        private double lambdaColor;
        private double sigma;
        private double sigmaColor;
        private double lambdaAttenuation;
        private int iterations;
        private double blend;
        private double blendColor;
        private bool isPhotoDenoise;
        private bool isPhotoEditor;
        private bool isYUV;
        private double addNoise;

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures"), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected DenoisedBitmap()
            : base()
        {
        }

        /// <summary>
        /// Uses the same lambda, sigma and blend for luma and chroma, so both photo-denoise passes
        /// are filtered identically.
        /// </summary>
        public DenoisedBitmap(BitmapSource source, double lambda, double sigmaColor, double blend = 1, double lambdaAttenuation = 0.25, int iterations = 3)
            : base(source)
        {
            this.lambda = this.lambdaColor = lambda;
            this.blend = this.blendColor = blend;
            this.sigma = this.sigmaColor = sigmaColor;
            this.lambdaAttenuation = lambdaAttenuation;
            this.iterations = iterations;
        }

        /// <summary>
        /// Separate luma and chroma settings for the photo-denoise path.
        /// </summary>
        public DenoisedBitmap(BitmapSource source, double lambda, double sigma, double blend, double lambdaColor, double sigmaColor, double blendColor, double lambdaAttenuation = 0.25, int iterations = 3)
            : base(source)
        {
            this.lambda = lambda;
            this.lambdaColor = lambdaColor;
            this.blend = blend;
            this.blendColor = blendColor;
            this.sigma = sigma;
            this.sigmaColor = sigmaColor;
            this.lambdaAttenuation = lambdaAttenuation;
            this.iterations = iterations;
        }

        /// <summary>
        /// Selects the YCbCr luma/chroma path unless IsPhotoEditor is also set, which is checked
        /// first.
        /// </summary>
        public bool IsPhotoDenoise
        {
            get { return this.isPhotoDenoise; }
            set { this.isPhotoDenoise = value; }
        }

        public bool IsPhotoEditor
        {
            get { return this.isPhotoEditor; }
            set { this.isPhotoEditor = value; }
        }
        /// <summary>
        /// Read only by the photo-editor path, where it wraps filtering in an RGB to YCbCr
        /// conversion and back.
        /// </summary>
        public bool IsYUV
        {
            get { return this.isYUV; }
            set { this.isYUV = value; }
        }

        /// <summary>
        /// Standard deviation of Gaussian noise added to the filter input in the photo-denoise
        /// path; 0 or less adds none.
        /// </summary>
        public double AddNoise
        {
            get { return this.addNoise; }
            set { this.addNoise = value; }
        }

        /// <summary>
        /// Margin the filters may read: the larger lambda rounded up, e.g. lambda 3.2 and
        /// lambdaColor 5 give 5.
        /// </summary>
        public override int DesiredBorder
        {
            get { return (int)Math.Ceiling(Math.Max(this.lambda, this.lambdaColor)); }
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Origin-zero rectangle in the memory image's coordinates, covering only the requested
            // pixels without border.
            var sourceArea = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            var border = this.DesiredBorder;
            if (this.IsPhotoEditor)
            {
                using (var src = new IppImage(this.Source, sourceRect, border, IppFormat.ippFormat_32f_C3, true))
                using (var dst = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C3, src.BorderInMem, true))
                {

                    var inflated = sourceArea.Inflate(src.BorderInMem);

                    if (this.IsYUV)
                    {
                        // Converts in place over the bordered area so the margin matches the
                        // interior.
                        IPP.ColorTwist_32f_C3IR((IntPtr)src, src.Stride, inflated, dng_matrices.RGBToYCbCr_Normalized.ToIpp32f_3x4());
                    }
                    using (var src2 = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C3, src.BorderInMem, true)) {
                        // 8-bit copy used as the filter's guide; values 0 to 1 map to 0 to 255.
                        IPP.Scale_32f8u_C3R((IntPtr)src, src.Stride, (IntPtr)src2, src2.Stride, inflated, 0, 1);
                        if (this.sigma > 0) {
                            // sigma is given in 0..1 units and multiplied by 255 to match the
                            // 8-bit guide. lambdaAttenuation and iterations pass straight through.
                            CV.FastGlobalSmootherFilter((IntPtr)src2, src2.Stride, CV.CV_8UC3, (IntPtr)src, src.Stride, CV.CV_32FC3, (IntPtr)dst, dst.Stride, CV.CV_32FC3,
                                inflated, this.lambda, this.sigma * 255, this.lambdaAttenuation, this.iterations);
                        }
                        else {
                            // With no smoothing the pixels are copied unchanged. Only sourceArea
                            // is needed, since nothing outside it is read afterwards.
                            IPP.Copy_32f_C3R((IntPtr)src, src.Stride, (IntPtr)dst, dst.Stride, sourceArea);
                        }
                    }
                        if (this.IsYUV)
                        {
                            // Returns to RGB over the unbordered area only, which is all
                            // ConvertPixels reads.
                            IPP.ColorTwist_32f_C3IR((IntPtr)dst, dst.Stride, sourceArea, dng_matrices.YCbCrToRGB_Normalized.ToIpp32f_3x4());
                        }
                        // Writes the three color channels into the caller's buffer in the bitmap's
                        // pixel format.
                        dst.ConvertPixels(sourceArea, buffer, bufferSize, stride, IPP.GetIppFormat(this.Format), this.Format.IsRGB());
                    }

                // dst has no alpha channel, so alpha is copied separately from the source.
                this.Source.ConvertChannelPixels(sourceRect, Channel.Alpha, buffer, bufferSize, stride, IPP.GetIppFormat(this.Format), Channel.Alpha, this.Format.IsRGB());
            }
            else if (this.IsPhotoDenoise)
            {
                using (var src = new IppImage(this.Source, sourceRect, border, IppFormat.ippFormat_32f_C3, true))
                using (var dst = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C3, src.BorderInMem, true))
                {
                    var inflated = sourceArea.Inflate(src.BorderInMem);
                    // dst is seeded from src before src gets noise and the YCbCr conversion, so
                    // channels the filters don't overwrite keep the seeded values.
                    IPP.Copy_32f_C3R((IntPtr)src, src.Stride, (IntPtr)dst, dst.Stride, inflated);
                    if (this.AddNoise > 0)
                    {
                        // Noise goes only into the filter input. The fixed seed makes repeated
                        // renders of the same region produce the same noise.
                        IPP.AddRandGauss_32f_C3IR((IntPtr)src, src.Stride, inflated, 0, (float)this.AddNoise, 0x7B);
                    }
                    IPP.ColorTwist_32f_C3IR((IntPtr)src, src.Stride, inflated, dng_matrices.RGBToYCbCr_Normalized.ToIpp32f_3x4());

                    // The guide is a fresh 8-bit read of the source, so it carries neither the
                    // added noise nor the YCbCr conversion.
                    using (var src2 = new IppImage(this.Source, sourceRect, border, IppFormat.ippFormat_8u_C3, true)) {
                        if (this.sigmaColor > 0) {
                            using (var temp = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C3, src.BorderInMem, true)) {
                                CV.FastGlobalSmootherFilter((IntPtr)src2, src2.Stride, CV.CV_8UC3, (IntPtr)src, src.Stride, CV.CV_32FC3, (IntPtr)temp, temp.Stride, CV.CV_32FC3,
                                    inflated, this.lambdaColor, this.sigmaColor * 255, this.lambdaAttenuation, this.iterations);

                                // Copy_32f_C3CR copies a single channel. Offsetting both pointers
                                // by 4 and 8 bytes selects the second and third float of each
                                // pixel, Cb and Cr.
                                IPP.Copy_32f_C3CR(temp.Buffer + 4, temp.Stride, dst.Buffer + 4, dst.Stride, sourceArea);
                                IPP.Copy_32f_C3CR(temp.Buffer + 8, temp.Stride, dst.Buffer + 8, dst.Stride, sourceArea);
                            }
                        }

                        if (this.sigma > 0) {
                            using (var temp = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C3, src.BorderInMem, true)) {
                                // Luma pass with lambda and sigma on the same YCbCr input.
                                CV.FastGlobalSmootherFilter((IntPtr)src2, src2.Stride, CV.CV_8UC3, (IntPtr)src, src.Stride, CV.CV_32FC3, (IntPtr)temp, temp.Stride, CV.CV_32FC3,
                                    inflated, this.lambda, this.sigma * 255, this.lambdaAttenuation, this.iterations);

                                // With no offset, this copies only the first channel, Y, from the
                                // luma result.
                                IPP.Copy_32f_C3CR((IntPtr)temp, temp.Stride, (IntPtr)dst, dst.Stride, sourceArea);
                            }
                        }
                    }

                    // Converts the merged Y, Cb and Cr back to RGB before writing out.
                    IPP.ColorTwist_32f_C3IR((IntPtr)dst, dst.Stride, sourceArea, dng_matrices.YCbCrToRGB_Normalized.ToIpp32f_3x4());
                    dst.ConvertPixels(sourceArea, buffer, bufferSize, stride, IPP.GetIppFormat(this.Format), this.Format.IsRGB());
                }

                this.Source.ConvertChannelPixels(sourceRect, Channel.Alpha, buffer, bufferSize, stride, IPP.GetIppFormat(this.Format), Channel.Alpha, this.Format.IsRGB());
            }
            else
            {
                // Four-channel float input and output share one border with the 8-bit
                // three-channel guide. This path pairs lambda with sigmaColor.
                using (var srcF = new IppImage(this.Source, sourceRect, border, IppFormat.ippFormat_32f_C4, true))
                using (var work = new IppImage(srcF.Width, srcF.Height, IppFormat.ippFormat_32f_C4, srcF.BorderInMem, true)) 
                using (var srcC = new IppImage(this.Source, sourceRect, border, IppFormat.ippFormat_8u_C3, true)) 
                {
                    var inflated = sourceArea.Inflate(srcF.BorderInMem);
                    // This path smooths all four channels, alpha included. Alpha is then
                    // overwritten with the source alpha below. sigma is multiplied by 255 because
                    // the guide is 8-bit while sigma is given in 0..1 units.
                    CV.FastGlobalSmootherFilter((IntPtr)srcC, srcC.Stride, CV.CV_8UC3, (IntPtr)srcF, srcF.Stride, CV.CV_32FC4, (IntPtr)work, work.Stride, CV.CV_32FC4,
                                inflated, this.lambda, this.sigmaColor * 255, this.lambdaAttenuation, this.iterations);
                                
                    work.ConvertPixels(sourceArea, buffer, bufferSize, stride, IPP.GetIppFormat(this.Format), this.Format.IsRGB());
                    this.Source.ConvertChannelPixels(sourceRect, Channel.Alpha, buffer, bufferSize, stride, IPP.GetIppFormat(this.Format), Channel.Alpha, this.Format.IsRGB());
                }
            }
        }

        public DenoisedBitmap Clone()
        {
            return (DenoisedBitmap)base.Clone();
        }

        public DenoisedBitmap CloneCurrentValue()
        {
            return (DenoisedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies all twelve settings after the base copy, mode flags and AddNoise included, so a
        /// clone takes the same path.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            var source = (DenoisedBitmap)sourceBitmap;
            this.lambda = source.lambda;
            this.lambdaColor = source.lambdaColor;
            this.sigma = source.sigma;
            this.sigmaColor = source.sigmaColor;
            this.lambdaAttenuation = source.lambdaAttenuation;
            this.iterations = source.iterations;
            this.blend = source.blend;
            this.blendColor = source.blendColor;
            this.isPhotoDenoise = source.isPhotoDenoise;
            this.isPhotoEditor = source.isPhotoEditor;
            this.isYUV = source.isYUV;
            this.addNoise = source.addNoise;
        }
    }
}
