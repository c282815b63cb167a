/*
 * Declares P/Invoke bindings to a native image-processing library and records, when the type
 * loads, whether that library reports SSE, SSE2 and SSE4 support. The static constructor calls the
 * three native probes in turn, each in its own try block. A load or entry-point failure only
 * clears the matching flag, and the first exception is kept in Error. Callers read IsSSE2Supported
 * or CheckSupportAndAlignments before choosing a routine, because no declaration here checks the
 * flags itself. The image routines work on caller-owned buffers passed as raw addresses with
 * strides and sizes, either in place or from a source region into a destination region.
 */
using System.Runtime.InteropServices;
using System;
using System.Windows;

namespace Calretec.Imaging
{
    /// <summary>
    /// Static, so the probe results and the stored error are process-wide, and the probes run once
    /// per application domain. Every extern below names the same native module and the stdcall
    /// convention. On x64 the runtime ignores the convention, so the declared parameter types alone
    /// must match the native exports.
    /// </summary>
    public static class SSE
    {
        /// <summary>
        /// Written only by the static constructor, from the native SSE probe, and never changed
        /// afterwards. It is false when the probe returned false or threw.
        /// </summary>
        private static bool _isSSESupported;
        /// <summary>
        /// Read by CheckSupportAndAlignments together with the SSE flag. It stays false if the SSE2
        /// probe threw, even when the SSE probe succeeded.
        /// </summary>
        private static bool _isSSE2Supported;
        /// <summary>
        /// Surfaced only through IsSSE4Supported. CheckSupportAndAlignments does not read it, so a
        /// false value here never blocks the alignment check.
        /// </summary>
        private static bool _isSSE4Supported;
        /// <summary>
        /// Holds the earliest exception raised by any of the three probes, or null when all three
        /// returned normally. The public Error setter can overwrite or clear it, and doing so
        /// leaves all three flags unchanged.
        /// </summary>
        private static Exception _error;

        /// <summary>
        /// Because the class declares an explicit static constructor, the constructor runs before
        /// the first access to any static member, including the first call to any extern method
        /// here. The flags are therefore settled before any native routine is reached through this
        /// class. Catching inside the constructor keeps a missing native library from becoming a
        /// TypeInitializationException, which would make every member of the class unusable for the
        /// rest of the process.
        /// </summary>
        static SSE()
        {
            // A try block per probe: the calls are independent, and a throw here must not skip the
            // SSE2 and SSE4 probes that follow.
            try
            {
                // This is the first call into the native module, so the module is loaded here. If
                // it cannot be found, the runtime throws DllNotFoundException. If the export is
                // absent, it throws EntryPointNotFoundException. Both are caught below.
                _isSSESupported = VerifySSESupport();
            }
            catch (Exception error)
            {
                // The null-coalescing assignment keeps the earliest failure. This probe runs
                // first, so when the module is missing entirely all three probes throw, and Error
                // ends up holding this first exception rather than the last one.
                _error = _error ?? error;
                // Leaves the flag false after a failure, which is also the value the field held
                // before the call.
                _isSSESupported = false;
            }

            // Runs even if the SSE probe threw, so a single missing export does not hide the
            // result of the other probes.
            try
            {
                // The probes always run in the fixed order SSE, SSE2, SSE4, and that order decides
                // which exception Error keeps.
                _isSSE2Supported = VerifySSE2Support();
            }
            catch (Exception error)
            {
                // Recorded only if the SSE probe did not already fail. For example, if SSE returns
                // true and SSE2 throws EntryPointNotFoundException, Error holds that exception and
                // _isSSE2Supported is false.
                _error = _error ?? error;
                // A false value here makes CheckSupportAndAlignments return false for every input,
                // whatever the alignment.
                _isSSE2Supported = false;
            }

            // The last probe. Its failure can only set Error when both earlier probes returned
            // normally.
            try
            {
                // Its result feeds only IsSSE4Supported, not the combined check at the end of the
                // class.
                _isSSE4Supported = VerifySSE4Support();
            }
            catch (Exception error)
            {
                // Same first-failure rule as the two blocks above.
                _error = _error ?? error;
                // Leaves SSE4 reported as unsupported while the SSE and SSE2 flags keep whatever
                // values their own probes produced.
                _isSSE4Supported = false;
            }
        }


        /// <summary>
        /// No EntryPoint is given, so the native export looked up is the method name itself, and it
        /// is resolved on the first call rather than at load. Renaming any of these methods makes
        /// that first call throw EntryPointNotFoundException. The ref struct parameters pass the
        /// address of the caller's variables, so the variables must be assigned before the call.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageAlphaBlend(nint pSrc, int srcStride, ref Int32Size srcSize, nint pDstRoi, int dstStride, ref Int32Rect dstRect, ref XMMatrixF transform);

        /// <summary>
        /// The same parameter list as XMImageAlphaBlend, with three trailing floats r, g and b
        /// passed by value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageColorAlphaBlend(nint pSrc, int srcStride, ref Int32Size srcSize, nint pDstRoi, int dstStride, ref Int32Rect dstRect, ref XMMatrixF transform, float r, float g, float b);

        /// <summary>
        /// The bool linear uses the runtime's default P/Invoke boolean marshaling, a four-byte
        /// value, so the native parameter must be a 32-bit boolean type. blendMode is an unsigned
        /// integer whose meaning is defined on the native side.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageBlend(nint pSrc, int srcStride, ref Int32Size srcSize, nint pDstRoi, int dstStride, ref Int32Rect dstRect, ref XMMatrixF transform, uint blendMode, float opacity, bool linear);

        /// <summary>
        /// The out parameter lets the native code fill the result struct, so the caller does not
        /// have to initialize it before the call. The buffer address and stride are plain integers,
        /// so the buffer must stay valid and unmoved for the whole call.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAnalyze_Rgba64_SSE2(nint pDstRoi, int dstStride, ref Int32Size dstRoiSize, out AnalizeData data);

        /// <summary>
        /// Separate source and destination buffers, each with its own stride, share one roiSize, so
        /// both must hold at least that many rows and columns. thickness is passed by reference as
        /// a struct.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageDenoise_Rgba128F_SSE2(nint pSrcRoi, int srcStride,
            nint pDstRoi, int dstStride, ref Int32Size roiSize, ref XMThickness thickness,
            float sigma, int patchRadius, int searchRadius, float k);

        /// <summary>
        /// Works in place on a single buffer and returns nothing, so no status is reported back to
        /// the caller.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageLevels_Rgba128F_SSE2(nint pDstRoi, int dstStride, ref Int32Size dstRoiSize,
            float min, float max);

        /// <summary>
        /// Declared unsafe because the hue table and colour matrix are raw float pointers. Callers
        /// must pin managed arrays with fixed, or use unmanaged memory, for the duration of the
        /// call. Only one count is passed, so the size of the second table is fixed on the native
        /// side.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void XMImageSelectiveColor(nint pDstRoi, int dstStride, ref Int32Size dstRoiSize,
            float* pHueToSaturation, int hueToSaturationCount, float* pColorMatrix);

        /// <summary>
        /// Source and destination each have their own stride but share dstRoiSize. Passing the same
        /// address and stride for both gives an in-place call, if the native side allows it.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void LuminanceToAlpha_Rgba128F(nint pSrcRoi, int srcStride, nint pDstRoi, int dstStride,
            ref Int32Size dstRoiSize);


        /// <summary>
        /// Takes a raw pointer to a run of descriptor structs plus an integer named nStops. Nothing
        /// else describes the block, so the pointer and count must agree.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SpotRemoval_Rgba128F_SSE2(IP_SPOT_DESC* pSpots, int nStops);

        /// <summary>
        /// Both image descriptors and the parameter struct go by reference. Its signature is
        /// identical to LinearTiltShift_Rgba128F further down, so a caller can switch between the
        /// two by flag without changing its arguments.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void LinearTiltShift_Rgba128F_SSE2(
            ref IP_IMAGE_DESC image,
            ref IP_IMAGE_DESC dest,
            ref IP_LINEAR_TILT_SHIFT_PARAMETERS parameters
        );

        /// <summary>
        /// Three descriptor arrays are each passed as a pointer followed by its own count, so each
        /// pointer must address at least as many structs as its count states. All of them must stay
        /// pinned until the call returns.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void LocalGaussianBlur_Rgba128F_SSE2(
            ref IP_IMAGE_DESC image,
            ref IP_IMAGE_DESC dest,
            float maxSigma,
            IPFI_GRADUATED_FILTER_DESC* pGraduatedFilters,
            int nGraduatedFilters,
            IPFI_RADIAL_FILTER_DESC* pRadialFilters,
            int nRadialFilters,
            IPFI_PAINT_FILTER_DESC* pPaintFilters,
            int nPaintFilters);

        /// <summary>
        /// Unlike most routines here, the region size arrives as separate width and height integers
        /// rather than a size struct. The mask buffer has its own stride. The parameter name
        /// pMaskRoit is used as declared.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void MaskedGaussianBlur_Rgba128F_SSE2(nint pSrcRoi, int srcStride,
            nint pDstRoi, int dstStride, float maxSigma, int width, int height,
            nint pMaskRoit, int maskStride);

        /// <summary>
        /// sigma is an integer here, unlike the float sigma of other blur routines, so fractional
        /// values must be rounded by the caller before the call.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void FastGaussianBlur_Rgba128F_SSE2(nint pSrcRoi, int srcStride, nint pDstRoi, int dstStride, ref Int32Size dstRoiSize, int sigma);

        /// <summary>
        /// Adds a mask buffer with its own stride and a padding struct passed by reference, on top
        /// of the FastGaussianBlur parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void HexaBlur_Rgba128F_SSE2(nint pSrcRoi, int srcStride, nint pDstRoi, int dstStride, nint pMaskRoi, int maskStride, ref Int32Size dstRoiSize, int sigma, ref XMThickness padding);

        /// <summary>
        /// The same buffer and mask layout as HexaBlur without the padding argument. sigma is again
        /// an integer.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void VariableGaussianBlur_Rgba128F_SSE2(nint pSrcRoi, int srcStride, nint pDstRoi, int dstStride, 
            nint pMaskRoi, int maskStride, ref Int32Size dstRoiSize, int sigma);

        /// <summary>
        /// Takes one image descriptor and one adjustments struct by reference, plus two descriptor
        /// arrays, each given as a pointer and a count.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SSE2_LocalAdjust_Rgba128F(ref IPFI_IMAGE_DESC image, ref IPFI_ADJUSTMENTS_DESC adjustments,
            IPFI_GRADUATED_FILTER_DESC* pGraduatedFilters, int nGraduatedFilters,
            IPFI_RADIAL_FILTER_DESC* pRadialFilters, int nRadialFilters);

        /// <summary>
        /// Works in place on the described image. All geometry and coefficients are scalar floats
        /// passed by value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DeVignetting_Rgba128F_SSE2(ref IPFI_IMAGE_DESC image,
            float normScaleX, float normScaleY, float centerX, float centerY, float k1, float k2, float k3);

        /// <summary>
        /// Source and destination descriptors are separate references. The distortion and
        /// vignetting parameters travel as structs by reference, after the scalar centre and scale
        /// values.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void LensCorrection_Rgba128F_SSE2(ref IPFI_IMAGE_DESC source,
            ref IPFI_IMAGE_DESC destination,
            float normScale, float normScale2, float centerX, float centerY, ref IP_DISTORTION_DESC distortion,
            ref IP_VIGNETTING_DESC vignetting);

        /// <summary>
        /// The three probes are public and can be called directly, but a direct call bypasses the
        /// exception handling of the static constructor and updates none of the cached flags. The
        /// bool result uses the default four-byte marshaling.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool VerifySSESupport();

        /// <summary>
        /// Its result is cached in _isSSE2Supported, which CheckSupportAndAlignments requires.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool VerifySSE2Support();

        /// <summary>
        /// Its result is cached in _isSSE4Supported, which nothing in this class reads apart from
        /// IsSSE4Supported.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool VerifySSE4Support();

        /// <summary>
        /// Operates on a raw byte pointer described by w, h and stride, with a float pointer for
        /// the matrix. The saturate flag is a four-byte boolean. The bool result is returned to the
        /// caller unchecked.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern bool MatrixMult(byte* array, int w, int h, int stride, float* mat, bool saturate);

        /// <summary>
        /// Has exactly the same signature as MatrixMult, so the two are interchangeable at the call
        /// site.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern bool MatrixMult_2(byte* array, int w, int h, int stride, float* mat, bool saturate);

        /// <summary>
        /// Works in place on the byte buffer and returns a bool that this class does not examine.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern bool Adjust_Rgba64_SSE(byte* array, int w, int h, int stride, float exposure);

        /// <summary>
        /// The same buffer triple as Adjust_Rgba64_SSE, followed by six scalar adjustment values,
        /// and returns nothing.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Adjust_Rgba128F_SSE(byte* array, int w, int h, int stride, float exposure, float brightness,
            float contrast, float saturation, float vibrancy, float highlights);

        /// <summary>
        /// The lookup table is passed only as a pointer with no length, so its size is fixed by the
        /// native side. The caller must keep it pinned during the call.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Adjust_HSL_Rgba128F_SSE(byte* array, int w, int h, int stride, float4* lut);

        /// <summary>
        /// Shares its signature with Adjust_HSL_Rgba128F_SSE, so either can be called with the same
        /// arguments.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void Adjust_HSL_V2_Rgba128F_SSE(byte* array, int w, int h, int stride, float4* lut);


        /// <summary>
        /// Padding here is an int pointer rather than a struct reference. kernelSize is the only
        /// length given for pKernel.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void GaussianBlur_Rgba128F_SSE(byte* pSource, int sourceStride, byte* pDest, int destStride, int width, int height,
            float* pKernel, int kernelSize, int* padding);

        /// <summary>
        /// Like GaussianBlur_Rgba128F_SSE, but padding is a struct by reference. It adds amount and
        /// mask values and two four-byte boolean switches.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SSE2_UnsharpMask_Rgba128F(byte* pSource, int sourceStride, byte* pDest, int destStride, int width, int height,
            float amount, float mask, float* pKernel, int kernelSize, ref XMThickness padding, bool morePrecise, bool luminosityOnly);

        /// <summary>
        /// Source and destination each carry a rectangle by reference, so their regions may differ
        /// in size. The transform matrix is also passed by reference.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void Transform_Rgba128F_SSE(nint pSource, int sourceStride, ref Int32Rect sourceRect,
            nint pDest, int destStride, ref Int32Rect destRect, ref XMMatrixF transform);

        /// <summary>
        /// Recolours a buffer in place. The three floats r, g, b and a four-byte preserveLuminosity
        /// flag follow the buffer description.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SSE_Colorize_Rgba128F(nint buffer, int stride, int width, int height,
            float r, float g, float b, bool preserveLuminosity);

        /// <summary>
        /// The same signature as SSE_Colorize_Rgba128F, so the two variants can be swapped without
        /// changing the arguments.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SSE_Colorize_Rgba128F_sRGB(nint buffer, int stride, int width, int height,
            float r, float g, float b, bool preserveLuminosity);

        /// <summary>
        /// Takes two colours as six separate floats, in the order r, g, b, r2, g2, b2.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SSE_DoubleColorize_Rgba128F_sRGB(nint buffer, int stride, int width, int height,
            float r, float g, float b, float r2, float g2, float b2, bool preserveLuminosity);

        /// <summary>
        /// Takes three colours as nine floats, in the same ordering pattern as the double variant.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SSE_TripleColorize_Rgba128F_sRGB(nint buffer, int stride, int width, int height,
            float r, float g, float b, float r2, float g2, float b2, float r3, float g3, float b3, bool preserveLuminosity);


        /// <summary>
        /// Shares its signature with SSE_DoubleColorize_Rgba128F_sRGB.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SSE_DoubleColorize_Rgba128F(nint buffer, int stride, int width, int height,
            float r, float g, float b, float r2, float g2, float b2, bool preserveLuminosity);

        /// <summary>
        /// Shares its signature with SSE_TripleColorize_Rgba128F_sRGB.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SSE_TripleColorize_Rgba128F(nint buffer, int stride, int width, int height,
            float r, float g, float b, float r2, float g2, float b2, float r3, float g3, float b3, bool preserveLuminosity);

        /// <summary>
        /// Source and destination dimensions are separate integers, so the scale ratio is set only
        /// by the two sizes the caller passes.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SSE_DownScale_Rgba64(nint pSource, int sourceStride, int sourceWidth, int sourceHeight,
            nint pDest, int destStride, int destWidth, int destHeight);

        /// <summary>
        /// The same parameter shape as SSE_DownScale_Rgba64, for a different pixel layout.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageDownScale_Bgr32(nint pSource, int sourceStride, int sourceWidth, int sourceHeight,
            nint pDest, int destStride, int destWidth, int destHeight);

        /// <summary>
        /// Also shares that shape, so the downscale routines differ only in the pixel format the
        /// native side expects.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageDownScale_Bgra32(nint pSource, int sourceStride, int sourceWidth, int sourceHeight,
            nint pDest, int destStride, int destWidth, int destHeight);

        /// <summary>
        /// The same shape again, for single-channel 8-bit data.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageDownScale_Gray8(nint pSource, int sourceStride, int sourceWidth, int sourceHeight,
            nint pDest, int destStride, int destWidth, int destHeight);

        /// <summary>
        /// Works in place on the source buffer. The tone table is a ushort pointer without a
        /// length, and the colour matrix is passed by reference.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void SSE_Linearize_Rgba64(nint pSource, int sourceStride, int sourceWidth, int sourceHeight,
            ushort* trc, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// Unlike the other conversion routines, this one passes the colour transform as a raw
        /// float pointer rather than a matrix struct, so the caller must pin a float block of the
        /// size the native side reads.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ImageConvert_Bgr24_Rgba128F(nint pSource, int sourceStride, nint pDest, int destStride, int sourceWidth, int sourceHeight,
            byte* trc, float* colorTransform);

        /// <summary>
        /// One count is shared by the red, green and blue curve pointers, so each of the three
        /// arrays must hold at least count floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void
            SSE2_ToneCurveRGB_Rgba128F(nint buffer, int stride, int width, int height, float* pRed, float* pGreen, float* pBlue, int count);

        /// <summary>
        /// The single master curve follows the same count rule as the per-channel variant.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void
            SSE2_ToneCurveMaster_Rgba128F(nint buffer, int stride, int width, int height, float* pMaster, int count);

        /// <summary>
        /// Single-channel, in place, with one scalar alpha.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void LocalLaplacian_Gray32F(nint buffer, int stride, ref Int32Size roiSize, float alpha);

        /// <summary>
        /// The four-channel counterpart adds integer pyrLevels and intensityLevels after alpha.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void LocalLaplacian_Rgba128F(nint buffer, int stride, ref Int32Size roiSize, float alpha, int pyrLevels, int intensityLevels);

        /// <summary>
        /// Works in place. Two spatial and range sigmas come first, followed by four tonal floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void BilateralFilter_Rgba128F(nint buffer, int stride, ref Int32Size roiSize, float sigmaS, float sigmaR, float contrast, float clarity,
            float shadows, float highlights);

        /// <summary>
        /// Separate source and destination buffers with one shared region size.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void Rgba128F_To_Gray32F_Gamma2_Vec4(nint srcRoi, int srcStride, nint dstRoi, int dstStride, ref Int32Size roiSize);

        /// <summary>
        /// The same signature as LinearTiltShift_Rgba128F_SSE2. The entry point, chosen by method
        /// name, is the only difference between them.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void LinearTiltShift_Rgba128F(
            ref IP_IMAGE_DESC image,
            ref IP_IMAGE_DESC dest,
            ref IP_LINEAR_TILT_SHIFT_PARAMETERS parameters
        );

        /// <summary>
        /// The mask address and stride come last, so the caller supplies both the image and a mask
        /// of at least the same region.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAdjustSaturation_Rgba128F_SSE2(nint buffer, int stride, int width, int height, float sat, float vib, nint mask, int maskStride);

        /// <summary>
        /// exposure and brightness are AdjustParameter structs by reference, while blacks and
        /// whites are plain floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAdjustExposureEtc_Rgba128F_SSE2(nint buffer, int stride, int width, int height, ref AdjustParameter exposure,
            ref AdjustParameter brightness, float blacks, float whites);

        /// <summary>
        /// Writes into a single-channel float buffer over the given rectangle. start and end points
        /// are passed by reference, and invert is a four-byte boolean.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageLinearGradient_Gray32F_SSE2_X4Y1(nint buffer, int stride, ref Int32Rect rect, ref XMPointF start, ref XMPointF end, float midPoint, bool invert);

        /// <summary>
        /// Shares its signature with the linear gradient, so the gradient kind is chosen only by
        /// the entry point.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageReflectedGradient_Gray32F_SSE2_X4Y1(nint buffer, int stride, ref Int32Rect rect, ref XMPointF start, ref XMPointF end, float midPoint, bool invert);

        /// <summary>
        /// The same signature as the linear and reflected variants.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageDualGradient_Gray32F_SSE2_X4Y1(nint buffer, int stride, ref Int32Rect rect, ref XMPointF start, ref XMPointF end, float midPoint, bool invert);

        /// <summary>
        /// A centre point by reference with two radii, an angle and a feather. shape is an integer
        /// whose values are defined natively.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageRadialGradient_Gray32F_SSE2_X4Y1(nint buffer, int stride, ref Int32Rect rect, ref XMPointF center, float radiusX, float radiusY, 
            float angle, float feather, bool invert, int shape);

        /// <summary>
        /// The points are a raw pointer with pointCount as the only length, so the pinned block
        /// must hold at least that many points.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ImageStroke_Gray32F_SSE2_X4Y1(nint buffer, int stride, ref Int32Rect rect, XMPointF* points, int pointCount, float radius, float feather, float density);

        /// <summary>
        /// Has the same signature as ImageStroke_Gray32F_SSE2_X4Y1.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ImageStroke2_Gray32F_SSE2_X4Y1(nint buffer, int stride, ref Int32Rect rect, XMPointF* points, int pointCount, float radius, float feather, float density);

        /// <summary>
        /// The size struct is passed by value here, not by reference as in most routines. Changing
        /// it to ref would alter the native call layout. The default for linear is compiled into
        /// each call site, so changing it only affects callers that are recompiled.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void CreateBrush_32f_C1R(nint pDst, int dstStep, Int32Size size, float brushSize, float feather, bool linear = true);
        /// <summary>
        /// Also takes the size by value. The destination is both read and written, with value and
        /// flow as scalars.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void PaintBrush_32f_C1IR(nint pBrush, int brushStep, nint pDst, int dstStep, Int32Size size, float value, float flow);
        /// <summary>
        /// Separate source and destination with a brush buffer, all sharing one size passed by
        /// value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void PaintBrush_32f_C1R(nint pBrush, int brushStep, nint pSrc, int srcStep, nint pDst, int dstStep, Int32Size size, float value, float opacity);
        /// <summary>
        /// Adds a flow buffer with its own stride to the PaintBrush_32f_C1R parameters, and takes
        /// both opacity and flow scalars.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void PaintBrushOpacFlow_32f_C1R(nint pBrush, int brushStep, nint pFlow, int flowStep, nint pSrc, int srcStep, nint pDst, int dstStep, Int32Size size, float value, float opacity, float flow);

        /// <summary>
        /// Combines the stroke parameters with a source buffer and stride, plus a trailing
        /// startLuminance float.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ImageStrokeMasked_Gray32F_SSE2_X4Y1(nint buffer, int stride, ref Int32Rect rect, nint srcRoiBuffer, int srcStride, XMPointF* points, int pointCount, float radius, float feather, float density, float startLuminance);

        /// <summary>
        /// Reads a source buffer and writes the single-channel result over the given rectangle.
        /// start, end and midPoint are plain floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageLuminosityMask_Gray32F_SSE2_X4Y1(nint buffer, int stride, ref Int32Rect rect, nint srcRoiBuffer, int srcStride, float start,
            float end, float midPoint, bool invert);

        /// <summary>
        /// Two buffers with separate strides share one size by reference, with a single scalar
        /// value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAddMasked_Gray32F_SSE2_X4Y1(nint buffer, int stride, nint buffer2, int stride2, ref Int32Size size, float value);

        /// <summary>
        /// Has exactly the same signature as ImageAddMasked_Gray32F_SSE2_X4Y1.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAddMasked_Gray32F_SSE2_X4Y1_Test(nint buffer, int stride, nint buffer2, int stride2, ref Int32Size size, float value);

        /// <summary>
        /// Source and destination share roiSize. Padding and the sharpness parameter are structs by
        /// reference, and the two trailing booleans use four-byte marshaling.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAdjustSharpness_Rgba128F_SSE2(nint srcRoi, int srcStride, 
            nint dstRoi, int dstStride, ref Int32Size roiSize,
            ref XMThickness padding,
            ref AdjustParameter sharpness, float sigma, float mask, bool morePrecise, bool luminosityOnly);

        /// <summary>
        /// Returns an integer that this class passes through without checking. exposure is a struct
        /// by reference, and the five tonal values are floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageAdjustExposureSelective_Rgba128F_SSE2(nint buffer, int stride, ref Int32Size roiSize,
            ref AdjustParameter exposure,
            float blacks, float shadows, float midTones, float highlights, float whites);

        /// <summary>
        /// Source and destination strides are independent, and the padding struct is by reference.
        /// The single roiSize is shared by both buffers as declared.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImagePyramidDown_Gauss5x5_Rgba128F_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride, 
            ref Int32Size roiSize, ref XMThickness padding);

        /// <summary>
        /// The single-channel counterpart, with the same parameter list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImagePyramidDown_Gauss5x5_Gray32F_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride, 
            ref Int32Size roiSize, ref XMThickness padding);
        
        /// <summary>
        /// Works in place on one buffer with two sigma floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageBilateralGridToAlpha_Rgba64_ProPhotoRGB(nint pSource, int stride, ref Int32Size roiSize, float sigmaS, float sigmaR);
        
        /// <summary>
        /// The same signature as the variant above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageBilateralGridToAlpha_Rgba64(nint pSource, int stride, ref Int32Size roiSize, float sigmaS, float sigmaR);
        
        /// <summary>
        /// In place, with a single alpha float.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageLocalLaplacianToAlpha_Rgba64_ProPhotoRGB(nint pSource, int stride, ref Int32Size roiSize, float alpha);

        /// <summary>
        /// In place over the given region size.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAlphaToColor_Rgba128F(nint pSource, int stride, ref Int32Size roiSize);

        /// <summary>
        /// Each ImageConvert pair below takes separate source and destination buffers with one
        /// shared region size. Only the entry point decides the direction of the conversion.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageConvert_Rgba64_Rgba128F(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The reverse direction of the routine above, with the same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageConvert_Rgba128F_Rgba64(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The same parameter shape as the other conversions.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageConvert_Rgba32_Rgba128F(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The reverse of ImageConvert_Rgba32_Rgba128F.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageConvert_Rgba128F_Rgba32(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// Another conversion with the shared five-parameter shape.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageConvert_Bgra32_Rgba128F(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The same parameters as ImageConvert_Bgra32_Rgba128F, but a different entry point and
        /// output format.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageConvert_Bgra32_Prgba128F(nint srcRoi, int srcStride, 
            nint dstRoi, int dstStride, ref Int32Size roiSize);

        /// <summary>
        /// The reverse of ImageConvert_Bgra32_Rgba128F.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageConvert_Rgba128F_Bgra32(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);


        /// <summary>
        /// These conversions return an integer result that the class does not check, unlike the
        /// void conversions above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageConvert_Gray8_Bgra32_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The same shape and integer result as the routine above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageConvert_Gray8_Bgr32_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The same shape again.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageConvert_Gray8_Rgba128F_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The same shape again.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageConvert_Gray8_Rgb128F_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The same shape again.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageConvert_Bgr24_Bgr32_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// The same shape again.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageConvert_Rgb128F_Bgr24_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize);

        /// <summary>
        /// Seven adjustments are passed as structs by reference and the rest as scalars. power and
        /// showMask are integers, and isLocal is a four-byte boolean. The argument order must match
        /// the native export exactly, because every adjustment struct has the same type and
        /// swapping two would still compile.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAdjust_RgbL128F_ProPhotoRGB_SSE2(nint srcRoi, int srcStride, ref Int32Size roiSize,
            ref AdjustParameter exposure, ref AdjustParameter brightness, ref AdjustParameter shadows, 
            ref AdjustParameter highlights, ref AdjustParameter contrast, ref AdjustParameter clarity,
            ref AdjustParameter saturation, float vibrancy, float blacks, float whites, float blackPoint, int power, int showMask,
            bool isLocal);

        /// <summary>
        /// Each plain and SSE2 pair below shares one signature, so the caller can pick the entry
        /// point from IsSSE2Supported without changing its arguments.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAdjustExposure_Rgba128F(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize, float exposure);

        /// <summary>
        /// The SSE2 counterpart of ImageAdjustExposure_Rgba128F.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAdjustExposure_Rgba128F_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize, float exposure);

        /// <summary>
        /// A plain entry point, paired with the SSE2 version below.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAdjustBrightness_Rgba128F(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize, float brightness);

        /// <summary>
        /// The SSE2 counterpart of ImageAdjustBrightness_Rgba128F.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageAdjustBrightness_Rgba128F_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize, float brightness);

        /// <summary>
        /// Fills the region with one float value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageClear_Gray32F_SSE2(nint dstRoi, int dstStride, ref Int32Size roiSize, float color);

        /// <summary>
        /// Shares its signature with ImageClear_Gray32F_SSE2.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageClear_Gray32F_SSE2_V2(nint dstRoi, int dstStride, ref Int32Size roiSize, float color);

        /// <summary>
        /// The tone table is a float pointer with an explicit trcLength, and the colour matrix is
        /// passed by reference. All of the ImageToLinearRGB routines below share this parameter
        /// list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ImageToLinearRGB_Rgba64_SSE2_X2(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameters as the routine above, under a different entry point.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void ImageToLinearRGB_Rgba64_Rgba128F_SSE2_X2(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// From here on the ImageToLinearRGB routines return an integer that is passed through
        /// unchecked.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Rgb48_Rgba128F_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list as the other ImageToLinearRGB routines.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Bgr24_Rgba128F_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Bgr32_Rgba128F_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Bgra32_Rgba128F_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list, with a different output entry point from the routine above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Bgra32_Prgba128F_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Pbgra32_Prgba128F_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Rgb24_Rgba128F_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Gray8_Rgba128F_SSE2_X16(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        #region Conversion to Rgba64

        /// <summary>
        /// These take the same parameters as the ImageToLinearRGB routines above; only the entry
        /// point differs.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Rgb48_Rgba64_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Bgr24_Rgba64_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// The same parameter list.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageToLinearRGB_Rgb24_Rgba64_SSE2_X4(nint srcRoi, int srcStride,
            nint dstRoi, int dstStride, ref Int32Size roiSize, float* pTRC, int trcLength, ref XMMatrix3x3F colorTransform);

        /// <summary>
        /// Takes a region rectangle and the full image size, both by reference, so the native code
        /// can place the region inside the whole image.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int ImageVignetting_Rgba128F_SSE2(nint srcRoi, int srcStride, 
            ref Int32Rect roiRect, ref Int32Size imageSize,
            float amount, float midPoint, float feather);
        #endregion

        /// <summary>
        /// Source, destination and mask each have their own stride and share roiSize. The integer
        /// result is returned unchecked.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageInpaint_Bgra32_SSE2(nint pSrcRoi, int srcStride, nint pDstRoi, int dstStride, nint pMaskRoi, int maskStride,
            ref Int32Size roiSize, int patchRadius);

        /// <summary>
        /// Four buffers, each with its own stride, share one region size.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageNNFRandomize_Bgra32_SSE2(nint pSrcRoi, int srcStride, nint pSrcMaskRoi, int srcMaskStride,
            nint pDstRoi, int dstStride, nint pDstMaskRoi, int dstMaskStride, 
            ref Int32Size roiSize, int patchRadius);

        /// <summary>
        /// In place, with a border width and a 32-bit fill value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageSetBorder_Bgra32(nint pSrcRoi, int srcStride, ref Int32Size roiSize, int border, uint value);

        /// <summary>
        /// The same as the Bgra32 version, but the fill value is a single byte.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageSetBorder_Gray8(nint pSrcRoi, int srcStride, ref Int32Size roiSize, int border, byte value);

        /// <summary>
        /// Source and destination sizes are separate references, so they may differ.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageUpscale_Bgra32(nint pSrcRoi, int srcStride, 
            ref Int32Size srcRoiSize, nint pDstRoi, int dstStride, ref Int32Size dstRoiSize);

        /// <summary>
        /// The same signature as ImageUpscale_Bgra32.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageDownscale_Bgra32(nint pSrcRoi, int srcStride, 
            ref Int32Size srcRoiSize, nint pDstRoi, int dstStride, ref Int32Size dstRoiSize);


        /// <summary>
        /// The same signature again.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageResize_Bgra32(nint pSrcRoi, int srcStride,
            ref Int32Size srcRoiSize, nint pDstRoi, int dstStride, ref Int32Size dstRoiSize);

        /// <summary>
        /// Works in place on the source region.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageGaussian5x5_Bgra32(nint pSrcRoi, int srcStride,
            ref Int32Size srcRoiSize);

        /// <summary>
        /// The same signature as the other Bgra32 resize routines.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageDownscaleMasked4x4_Bgra32(nint pSrcRoi, int srcStride,
            ref Int32Size srcRoiSize, nint pDstRoi, int dstStride, ref Int32Size dstRoiSize);

        /// <summary>
        /// The same signature.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImagePyrDown_Bgra32(nint pSrcRoi, int srcStride,
            ref Int32Size srcRoiSize, nint pDstRoi, int dstStride, ref Int32Size dstRoiSize);

        /// <summary>
        /// The same signature.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImagePyrUp_Bgra32(nint pSrcRoi, int srcStride,
            ref Int32Size srcRoiSize, nint pDstRoi, int dstStride, ref Int32Size dstRoiSize);

        /// <summary>
        /// Three buffers with separate strides share one size, plus an integer radius.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ImageMinimize_Bgra32(nint pSrcRoi, int srcStride,
            nint pDstRoi, int dstStride, nint pPatchRoi, int patchStride,
            ref Int32Size roiSize, int radius);

        /// <summary>
        /// In place on 8-bit data, with an integer sigma.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void ImageFastGaussianBlur_Gray8(nint pSrcRoi, int srcStride, ref Int32Size roiSize, int sigma);

        /// <summary>
        /// The table is passed as an untyped address with an integer size. The caller must keep
        /// that memory valid and unmoved for the call.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImage3DLut_Rgba128F_SSE2(nint buffer, int stride, ref Int32Size roiSize, int size, nint data);

        /// <summary>
        /// In place with two scalar floats. It is marked unsafe although it declares no pointer
        /// parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void XMImageHueSaturation_Rgba128F_SSE2(nint buffer, int stride, ref Int32Size roiSize, float hue, float saturation);

        /// <summary>
        /// In place, with only the buffer description as arguments.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void XMImageLoopLab_Rgba128F_SSE2(nint buffer, int stride, ref Int32Size roiSize);

        /// <summary>
        /// In place with six scalar adjustment values.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern void XMImageAdjust_Lab128F_SSE2(nint buffer, int stride, ref Int32Size roiSize, float brightness, float contrast, 
            float saturation, float shadows, float highlights, float clarity);

        /// <summary>
        /// This conversion and the one that follows both work in place with identical signatures.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageConvertToLab_ProPhotoRgb128F_SSE2(nint buffer, int stride, ref Int32Size roiSize);

        /// <summary>
        /// Takes the same arguments as XMImageConvertToLab_ProPhotoRgb128F_SSE2.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageConvertToProPhotoRGB_Lab128F_SSE2(nint buffer, int stride, ref Int32Size roiSize);

        /// <summary>
        /// In place with two sigma floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageBilateralGridToAlpha2_Rgba128F_SSE2(nint buffer, int stride, ref Int32Size roiSize, float sigmaS, float sigmaR);

        /// <summary>
        /// Separate source and destination buffers, with an integer r and a float eps.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageGuidedFilter_Gray32Float_SSE2(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            ref Int32Size roiSize, int r, float eps);
        
        /// <summary>
        /// In place, with the same r and eps pair as the routine above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageGuidedFilter_ToAlpha_Rgba64_SSE2(nint pSource, int stride, ref Int32Size roiSize, int r, float eps);
        
        /// <summary>
        /// All four RGBToSRGB entry points share this in-place signature.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageRGBToSRGB_Rgb128F_SSE2(nint pSource, int stride, ref Int32Size roiSize);
        
        /// <summary>
        /// Shares the signature above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageRGBToSRGB_Rgb128F_SSE2_2(nint pSource, int stride, ref Int32Size roiSize);

        /// <summary>
        /// Shares the signature above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageRGBToSRGB_Rgb128F_SSE2_Curve(nint pSource, int stride, ref Int32Size roiSize);

        /// <summary>
        /// Shares the signature above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageRGBToSRGB_Rgb128F_SSE2_Curve_2(nint pSource, int stride, ref Int32Size roiSize);

        /// <summary>
        /// Both SRGBToRGB entry points share this in-place signature.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageSRGBToRGB_Rgb128F_SSE2(nint pSource, int stride, ref Int32Size roiSize);

        /// <summary>
        /// Shares the signature above.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageSRGBToRGB_Rgb128F_SSE2_Curve(nint pSource, int stride, ref Int32Size roiSize);

        /// <summary>
        /// The rectangle goes by value, unlike the by-reference size in the neighbouring routines.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void SRGBToRGB_Rgb128F_Lut(nint pSrcDst, int srcDstStride, Int32Rect roiRect);

        /// <summary>
        /// The counterpart of SRGBToRGB_Rgb128F_Lut, with the same signature.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RGBToSRGB_Rgb128F_Lut(nint pSrcDst, int srcDstStride, Int32Rect roiRect);


        /// <summary>
        /// In place with the rectangle passed by value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RGBToYUV_Rgb128F(nint pSrcDst, int srcDstStride, Int32Rect roiRect);
        /// <summary>
        /// The counterpart of RGBToYUV_Rgb128F, with the same in-place signature.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void YUVToRGB_Rgb128F(nint pSrcDst, int srcDstStride, Int32Rect roiRect);

        /// <summary>
        /// Unlike YUVToRGB_Rgb128F, this takes separate source and destination buffers.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void YUVToRGB_32f_C4R(nint pSrc, int srcStride, nint pDst, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// Separate single-channel buffers with one fadeAmount value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void MidTones_32f_C1R(nint pSrc, int srcStride, nint pDst, int dstStride, Int32Rect roiRect, float fadeAmount);

        /// <summary>
        /// In place with five scalar floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageDebug_Rgb128F_SSE2(nint pSource, int stride, ref Int32Size roiSize, float amount1, float amount2, float amount3, float amount4, float amount5);

        /// <summary>
        /// The coordinate and kernel tables are untyped addresses with no lengths passed, so the
        /// caller must size and pin them as the native side reads them. The names kerX and keyY are
        /// used as declared.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageResizeConvFilter_Rgb128F_SSE2(
            nint pSrc,
            int srcStep,
            nint pDst,
            int dstStep,
            ref Int32Rect srcRoi,
            ref Int32Rect dstRoi,
            uint borderInMem,
            float radius,
            nint xcoords,
            nint ycoords,
            nint kerX,
            nint keyY);

        /// <summary>
        /// The same parameters as XMImageResizeConvFilter_Rgb128F_SSE2, for single-channel data.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageResizeConvFilter_Gray32F_SSE2(
            nint pSrc,
            int srcStep,
            nint pDst,
            int dstStep,
            ref Int32Rect srcRoi,
            ref Int32Rect dstRoi,
            uint borderInMem,
            float radius,
            nint xcoords,
            nint ycoords,
            nint kerX,
            nint keyY);

        /// <summary>
        /// In place with one dither value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageGrain_Rgb128F_SSE2(nint pSrc, int srcStep, ref Int32Size dstRoi, float dither);

        /// <summary>
        /// In place, with borderInMem passed as an unsigned integer.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageWorkMaskToAlpha_Rgb128F_SSE2(nint pSrcRoi, int srcStride, ref Int32Size dstRoiSize, uint borderInMem);

        /// <summary>
        /// Six derivative buffers share bigBufferStride, and three more share smallBufferStride, so
        /// each group must use one common row pitch.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageCalcBuffers_Rgb128F_SSE2(nint pSrcRoi, int srcStride,
            ref Int32Size dstRoiSize, uint borderInMem,
            nint pDX, nint pDY,
            nint pD2X, nint pD2Y,
            nint pDXY, nint pD2L,
            int bigBufferStride,
            nint pBaseIntensity, nint pBaseWeights, nint pWorkMask,
            int smallBufferStride, float sharpExp);

        /// <summary>
        /// The same parameter list as XMImageCalcBuffers_Rgb128F_SSE2.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageCalcBuffers_32f_C4R(nint pSrcRoi, int srcStride,
            ref Int32Size dstRoiSize, uint borderInMem,
            nint pDX, nint pDY,
            nint pD2X, nint pD2Y,
            nint pDXY, nint pD2L,
            int bigBufferStride,
            nint pBaseIntensity, nint pBaseWeights, nint pWorkMask,
            int smallBufferStride, float sharpExp);

        /// <summary>
        /// Kernels are untyped addresses, each followed by its own tap count, and the size struct
        /// goes by value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageSepConv_Gray32F_SSE2(nint pSrc, int srcStep,
            nint pDst, int dstStep, Int32Size roiSize,
            nint pKerX, int nx, nint pKerY, int ny,
            uint borderInMem);

        /// <summary>
        /// The longest signature here. Its argument order must match the native export exactly,
        /// because many parameters share a type and a swap would still compile. The integer result
        /// is returned unchecked.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int XMImageMaximizerFineTune(
            nint pSrcRoi, int srcStride, ref Int32Rect srcRoiRect,
            nint pDstRoi, int dstStride, ref Int32Rect dstRoiRect,
            uint borderInMem, nint pMaskRoi, int maskStride,
            nint pIntensityRoi, nint pWeightRoi, int intensityStride,
            nint remapX, nint remapY, float scaleX, float scaleY,
            nint selectKernelX, nint selectKernelY, int radius,
            nint selectDiffTab, nint centerWeightTab, int diffTabLen,
            nint pDX, nint pDY,
            nint pD2X, nint pD2Y,
            nint pDXY, nint pD2L, int d2LStride, float derivF);

        /// <summary>
        /// The same as XMImageMaximizerFineTune without the mask pair and the trailing derivF.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int MaximizerFineTune_32f_C4R(
            nint pSrcRoi, int srcStride, ref Int32Rect srcRoiRect,
            nint pDstRoi, int dstStride, ref Int32Rect dstRoiRect,
            uint borderInMem, 
            nint pIntensityRoi, nint pWeightRoi, int intensityStride,
            nint remapX, nint remapY, float scaleX, float scaleY,
            nint selectKernelX, nint selectKernelY, int radius,
            nint selectDiffTab, nint centerWeightTab, int diffTabLen,
            nint pDX, nint pDY,
            nint pD2X, nint pD2Y,
            nint pDXY, nint pD2L, int d2LStride);

        /// <summary>
        /// Width and height come first as plain integers, before the buffer address.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageReduceNoise_Rgba128F_SSE2(
            int srcW, int srcH, 
            nint pSrcRoi,
            int srcStride, float reduceF, uint borderInMem);

        /// <summary>
        /// Separate source and destination buffers share dstRoiSize.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageEdgeEnhancement_Rgba128F_SSE2(
            nint pSrcRoi, int srcStride, nint pDstRoi, int dstStride, ref Int32Size dstRoiSize,
            float amount, uint borderInMem);

        /// <summary>
        /// The same in-place signature as XMImageWorkMaskToAlpha_Rgb128F_SSE2.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageWorkMaskToAlpha_Bgr32_SSE2(nint pSrcRoi, int srcStride, ref Int32Size dstRoiSize, uint borderInMem);

        /// <summary>
        /// With CharSet.Ansi, the strings are converted to null-terminated ANSI text for the call.
        /// Characters outside the system code page cannot pass through unchanged.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int SetDefaultAppsAssociation(string lpszAppRegistryName, string pszExt);
        /// <summary>
        /// Takes only the registry name, with the same string marshaling.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int SetAllDefaultAppsAssociation(string lpszAppRegistryName);

        /// <summary>
        /// Checks a single extension and returns the native integer result.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CheckDefaultAppsAssociation(string lpszAppRegistryName, string pszExt);

        /// <summary>
        /// Takes only the registry name and returns the native integer result.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int CheckAllDefaultAppsAssociation(string lpszAppRegistryName);
        #region CURVE AND COLOR

        /// <summary>
        /// Two sources and one destination, each with its own stride. The size struct goes by
        /// value.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageLogRatioAdd_Gray32F_SSE2(nint pSrc1Roi, int src1Stride,
            nint pSrc2Roi, int src2Stride, nint pDstRoi, int dstStride, Int32Size roiSize);

        /// <summary>
        /// The same parameter list as XMImageLogRatioAdd_Gray32F_SSE2.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageLogRatioSubtract_Gray32F_SSE2(nint pSrc1Roi, int src1Stride,
            nint pSrc2Roi, int src2Stride,
            nint pDstRoi, int dstStride, Int32Size roiSize);

        /// <summary>
        /// One source scaled by a float into the destination.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageLogRatioScalarMultiply_Gray32F_SSE2(nint pSrcRoi, int srcStride,
            float scalar, nint pDstRoi, int dstStride, Int32Size roiSize);

        /// <summary>
        /// Separate buffers, with the size passed by value.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageSRGBToLab_Rgb128F_SSE2(nint pSrcRoi, int srcStride, nint pDstRoi, int dstStride, Int32Size roiSize);

        /// <summary>
        /// The counterpart of XMImageSRGBToLab_Rgb128F_SSE2, with the same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageLabToSRGB_Rgb128F_SSE2(nint pSrcRoi, int srcStride,
            nint pDstRoi, int dstStride, Int32Size roiSize);

        /// <summary>
        /// The reference white is passed as three separate floats.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageRGBToLab_Rgb128F_SSE2(nint pSrcRoi, int srcStride,
            nint pDstRoi, int dstStride, Int32Size roiSize, float refWhiteX, float refWhiteY, float refWhiteZ);

        /// <summary>
        /// The counterpart of XMImageRGBToLab_Rgb128F_SSE2, with the same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageLabToRGB_Rgb128F_SSE2(nint pSrcRoi, int srcStride,
            nint pDstRoi, int dstStride, Int32Size roiSize, float refWhiteX, float refWhiteY, float refWhiteZ);

        /// <summary>
        /// XMImageSRGBToLAB_Rgb128F_SSE2(const float* pSrcRoi, int srcStride,
        ///float* pDstLRoi, float* pDstARoi, float* pDstBRoi, float* pDstW,
        ///int dstStride, IppiSize roiSize, bool isNormalized);
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageSRGBToLAB_Rgb128F_SSE2(nint pSrcRoi, int srcStride, nint pDstLRoi,
            nint pDstARoi, nint pDstBRoi, nint pDstWRoi,
            int dstStride, Int32Size roiSize, bool isNormalized);

        /// <summary>
        /// XMImageRGBToLAB_Rgb128F_SSE2(const float* pSrcRoi, int srcStride,
        ///float* pDstLRoi, float* pDstARoi, float* pDstBRoi, float* pDstW,
        ///int dstStride, IppiSize roiSize, float refWhiteX, float refWhiteY, float refWhiteZ);
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageRGBToLAB_Rgb128F_SSE2(nint pSrcRoi, int srcStride, nint pDstLRoi,
            nint pDstARoi, nint pDstBRoi, nint pDstWRoi,
            int dstStride, Int32Size roiSize,
            float refWhiteX, float refWhiteY, float refWhiteZ);

        /// <summary>
        /// Reads four separate planes that share srcStride, and writes one interleaved destination.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageLABToSRGB_Rgb128F_SSE2(nint pSrcLRoi,
            nint pSrcARoi, nint pSrcBRoi, nint pSrcWRoi, int srcStride,
            nint pDstRoi, int dstStride, Int32Size roiSize, bool isNormalized);

        /// <summary>
        /// Like XMImageLABToSRGB_Rgb128F_SSE2, but takes the reference white as three floats
        /// instead of the isNormalized flag.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern void XMImageLABToRGB_Rgb128F_SSE2(nint pSrcLRoi,
            nint pSrcARoi, nint pSrcBRoi, nint pSrcWRoi, int srcStride,
            nint pDstRoi, int dstStride, Int32Size roiSize,
            float refWhiteX, float refWhiteY, float refWhiteZ);

        /// <summary>
        /// The enum return is marshaled as its underlying integer, so its values must match those
        /// the native side returns.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus Supersampling_32f_C4R(nint pSrc,
            int srcStep, nint pDst, int dstStep, Int32Rect roiRect, Int32Rect rect, float scaleX, float scaleY);

        /// <summary>
        /// Curve routines ending in R take separate source and destination buffers, while those
        /// ending in IR take one buffer for both. The table is an untyped address with tableCount
        /// as its only length.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_32f_C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The in-place form of Curve_32f_C1R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_32f_C1IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The same parameters as Curve_32f_C1R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_32f_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_32f_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The same parameters as Curve_32f_C1R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_32f_C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_32f_C4IR(nint srcDstRoi, int srcDstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// Has the same signature as Curve_32f_C4IR.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve4_32f_C4IR(nint srcDstRoi, int srcDstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The 16-bit variants follow the same R and IR pattern as the float ones above.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_16u_C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_16u_C1IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The same parameters as Curve_16u_C1R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_16u_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_16u_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The same parameters as Curve_16u_C1R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_16u_C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_16u_C4IR(nint srcDstRoi, int srcDstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The same parameters as Curve_16u_C1R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_16u_AC4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int Curve_16u_AC4IR(nint srcDstRoi, int srcDstStride,
            Int32Rect roiRect, nint pTable, int tableCount);

        /// <summary>
        /// The matrix struct is passed by value, so it is copied into the call, and the caller's
        /// variable is never changed.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTwist_32f_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, XMMatrix3x3F twist);

        /// <summary>
        /// The in-place form of ColorTwist_32f_C3R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTwist_32f_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, XMMatrix3x3F twist);

        /// <summary>
        /// The same parameters as ColorTwist_32f_C3R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTwist_32f_C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride,
            Int32Rect roiRect, XMMatrix3x3F twist);

        /// <summary>
        /// Declared without CharSet, which has no effect here because no strings are passed.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTwist_32f_C4IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, XMMatrix3x3F twist);

        /// <summary>
        /// The 16-bit variant, with the same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTwist_16u_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, XMMatrix3x3F twist);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTwist_16u_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, XMMatrix3x3F twist);

        /// <summary>
        /// The same parameters as ColorTwist_16u_C3R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTwist_16u_AC4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, XMMatrix3x3F twist);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTwist_16u_AC4IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, XMMatrix3x3F twist);

        /// <summary>
        /// A float array of primitives is pinned and passed as a pointer to its first element. No
        /// length is sent, so twist must hold as many floats as the native side reads.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTransform_16u_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect,
            nint pGammaDecodeTable, int gammaDecodeTableCount, float[] twist, nint pGammaEncodeTable, int gammaEncodeTableCount);

        /// <summary>
        /// The in-place form of ColorTransform_16u_C3R.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTransform_16u_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect,
            nint pGammaDecodeTable, int gammaDecodeTableCount, float[] twist, nint pGammaEncodeTable, int gammaEncodeTableCount);

        /// <summary>
        /// The same parameters as ColorTransform_16u_C3R.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTransform_32f_C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect,
            nint pGammaDecodeTable, int gammaDecodeTableCount, float[] twist, nint pGammaEncodeTable, int gammaEncodeTableCount);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int ColorTransform_32f_C4IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect,
            nint pGammaDecodeTable, int gammaDecodeTableCount, float[] twist, nint pGammaEncodeTable, int gammaEncodeTableCount);

        /// <summary>
        /// dstOrder is passed as a pointer to its first element, with no length. The array must
        /// hold as many entries as the native side reads for the channel count.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_8u_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_8u_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The same parameters as Swizzle_8u_C3R.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_16u_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_16u_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_32f_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_32f_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The same parameters, for four channels.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_8u_C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_8u_C4IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_16u_C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_16u_C4IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_32f_C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_32f_C4IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The same parameters, with different channel counts for source and destination.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_8u_C3C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_16u_C3C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_32f_C3C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder);

        /// <summary>
        /// The default val of 255 is compiled into each call site, so changing it here only affects
        /// callers that are recompiled.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_8u_C4C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder, byte val = 255);

        /// <summary>
        /// Same default rule, with 65535.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_16u_C4C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder, ushort val = 65535);

        /// <summary>
        /// Same default rule, with 1.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Swizzle_32f_C4C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int[] dstOrder, float val = 1);

        /// <summary>
        /// The address array is marshaled as a pointer to its first element. All entries share one
        /// srcStride, and no count is passed.
        /// </summary>
        [DllImport("Calretec.2.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int YCbCrToRGB32f_P3C3R(nint[] srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The same parameters as YCbCrToRGB32f_P3C3R.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int YCbCrToRGB_32f_P3C3R_Full(nint[] srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// Separate buffers with one rectangle passed by value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int YCbCrToRGB_32f_C3R_Full(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int YCbCrToRGB_32f_C3IR_Full(nint srcDstRoi, int srcDstStride, Int32Rect roiRect);

        /// <summary>
        /// Separate buffers with one rectangle passed by value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToCMYK_32f_C3C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToCMYK_32f_C4R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToCMYK_32f_C4IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToCMY_32f_C3R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The in-place form.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToCMY_32f_C3IR(nint srcDstRoi, int srcDstStride, Int32Rect roiRect);
        #endregion
        #region IMAGE COMPOSITOR

        /// <summary>
        /// Separate single-channel buffers with an integer radius.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Mean_32f_C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int radius);

        /// <summary>
        /// Adds a float factor to the Mean_32f_C1R parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Variance_32f_C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int radius, float factor);

        /// <summary>
        /// Adds a float sigma to the Mean_32f_C1R parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SigmaFilter_32f_C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int radius, float sigma);

        /// <summary>
        /// Both float arrays are passed without lengths, so each must hold the count the native
        /// side reads.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SigmaFilter_32f_C3R(nint srcRoi, int srcStep, nint pSrcDst, int srcDstStep, Int32Rect roiRect, float[] sigma, float[] blend);

        /// <summary>
        /// The out double receives a value computed over the rectangle, and the integer status is
        /// returned alongside it.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int MeanSquareError_32f_C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, out double mse);

        /// <summary>
        /// Three arrays are passed as pointers to their first elements, and pointCount is the only
        /// length. Every array must hold at least pointCount entries.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CreateMask_32f8u_C3C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, float2[] centers, float3[] colors, float[] lambda, int pointCount);

        /// <summary>
        /// Separate buffers with an integer radius.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DarkChannel_32f_AC4C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int radius);

        /// <summary>
        /// The same parameters, for 8-bit data.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DarkChannel_8u_C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, int radius);

        /// <summary>
        /// Reduces a three-channel source to one channel.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToMin_8u_C3C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The same parameters as RGBToMin_8u_C3C1R.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToMax_8u_C3C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToMin_8u_AC4C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The same parameters.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RGBToMax_8u_AC4C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect);

        /// <summary>
        /// The histogram buffer is an untyped address that the caller must allocate at the size the
        /// native side writes.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Histogram_8u_C1R(nint srcRoi, int srcStride, Int32Rect roiRect, nint histo);

        /// <summary>
        /// The attributes declare the array with a size of three and mark it Out. The caller passes
        /// an array of at least three bytes, which receives the native result.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int EstimateAtmosphericLight_8u_C3C1R(nint srcRoi, int srcStride, nint dcRoi, int dcStride, Int32Rect roiRect,
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 3)][Out] byte[] airlight);

        /// <summary>
        /// The byte array is passed as a pointer with no length.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RoughtTransmissionMap_8u32f_C1R(nint dcRoi, int dcStride, nint tmRoi, int tmStride, Int32Rect roiRect, byte[] airlight);

        /// <summary>
        /// The default w of 0.9 is compiled into each call site.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RoughtTransmissionMap_32f_C1R(nint dcRoi, int dcStride, nint tmRoi, int tmStride, Int32Rect roiRect, float[] airlight, float w = 0.9f);

        /// <summary>
        /// Takes a single float airlight instead of an array, with the same default rule for w.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int RoughtTransmissionMap_8u_C1R(nint dcRoi, int dcStride, nint tmRoi, int tmStride, Int32Rect roiRect, float airlight, float w = 0.9f);

        /// <summary>
        /// The default t0 of 0.1 is compiled into each call site. airlight is an unsized float
        /// array.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int Dehaze_32f_AC4R(nint srcRoi, int srcStride, nint tmRoi, int tmStride, nint dstRoi, int dstStride, Int32Rect roiRect, float[] airlight, float t0 = 0.1f);

        /// <summary>
        /// easingFunction is an integer whose values are defined on the native side.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LuminosityMask_32f_AC4C1R(nint srcRoi, int srcStride, nint dstRoi, int dstStride, Int32Rect roiRect, float a, float b, float c, float d, int easingFunction);

        /// <summary>
        /// exposureMin and exposureMax default to minus five and five at each call site.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int MaskedExposure_32f_C4R(nint pSrc, int srcStride, nint pDst, int dstStride, nint pExpMask, int expMaskStride, Int32Rect roiRect, float exposure, float exposureMin = -5, float exposureMax = 5);

        /// <summary>
        /// A managed wrapper rather than an import. It makes the in-place form by sending one
        /// buffer as both source and destination, and like every method here it does not check the
        /// SSE flags.
        /// </summary>
        public static int MaskedExposure_32f_C4IR(nint pSrcDst, int srcDstStep, nint pExpMask, int expMaskStride, Int32Rect roiRect, float exposure, float exposureMin = -5, float exposureMax = 5)
        {
            // The same address and stride are passed twice. The defaults are forwarded, so a call
            // with no limits sends minus five and five, and the native integer result is returned
            // as is.
            return MaskedExposure_32f_C4R(pSrcDst, srcDstStep, pSrcDst, srcDstStep, pExpMask, expMaskStride, roiRect, exposure, exposureMin, exposureMax);
        }


        /// <summary>
        /// In place, with r, g and b as scalars.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void Colorize_32f_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, float r, float g, float b, bool preserveLuminosity);


        /// <summary>
        /// The colours arrive as float arrays with no lengths passed.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DoubleColorize_32f_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, float[] rgb1, float[] rgb2, bool preserveLuminosity);


        /// <summary>
        /// Three unsized colour arrays follow the same rule.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void TripleColorize_32f_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, float[] rgb1, float[] rgb2, float[] rgb3, bool preserveLuminosity);

        /// <summary>
        /// Source, destination and mask each have their own stride, with one threshold value.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PurpleFringing_32f_AC4MR(nint srcRoi, int srcStride, nint dstRoi, int dstStride, nint pMask, int maskStride, Int32Rect roiRect, float threshold);

        /// <summary>
        /// The same parameters as PurpleFringing_32f_AC4MR.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PurpleFringing_32f_C3MR(nint srcRoi, int srcStride, nint dstRoi, int dstStride, nint pMask, int maskStride, Int32Rect roiRect, float threshold);

        /// <summary>
        /// Adds an nsr buffer and stride plus several float ranges. flag defaults to zero at each
        /// call site.
        /// </summary>
        [DllImport("Calretec.2.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int PurpleFringing_32f_AC4MR_V2(nint srcRoi, int srcStride, nint dstRoi, int dstStride, nint pMask, int maskStride, nint pNsr, int nsrStride, Int32Rect roiRect, float intensity, float purplemin, float purplemax, float greenmin, float greenmax, float nsr, float grad, int flag = 0);
        
        #endregion

        /// <summary>
        /// The only member that can change state after load, and it changes only the stored
        /// exception, never the flags.
        /// </summary>
        public static Exception Error
        {
            // Null when every probe returned normally, or when a caller has cleared it.
            get { return _error; }
            // Accepts any value, including null, with no effect on the support flags.
            set { _error = value; }
        }

        /// <summary>
        /// Reports the cached result of the SSE probe, or false if that probe threw.
        /// </summary>
        public static bool IsSSESupported
        {
            get { return _isSSESupported; }
        }

        /// <summary>
        /// Reports the cached result of the SSE2 probe, or false if it threw.
        /// </summary>
        public static bool IsSSE2Supported
        {
            get { return _isSSE2Supported; }
        }

        /// <summary>
        /// Reports the cached SSE4 result. Nothing else in the class reads it.
        /// </summary>
        public static bool IsSSE4Supported
        {
            get { return _isSSE4Supported; }
        }

        /// <summary>
        /// True when x is a multiple of 16, meaning its low four bits are zero. For example, 0x1000
        /// gives true and 0x1008 gives false.
        /// </summary>
        public static bool CheckAlignment(long x)
        {
            // Masking with binary 1111, which is 15, keeps the remainder modulo 16, so zero means
            // 16-byte alignment. Negative values follow the two's-complement bits.
            return ((x & 0b1111) == 0);
        }

        /// <summary>
        /// Combines both flag checks with two 16-byte alignment tests. SSE4 support is not
        /// required.
        /// </summary>
        public static bool CheckSupportAndAlignments(long x, long y)
        {
            // Short-circuits left to right, so a false flag returns false before any address is
            // tested. For example, with both flags true, x of 0x2000 and y of 0x2004 give false.
            return _isSSESupported && _isSSE2Supported && ((x & 0b1111) == 0) && ((y & 0b1111) == 0);
        }
    }

}
