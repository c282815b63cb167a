/*
 * Declares P/Invoke entry points into a native image-processing library and wraps several of them
 * in typed helper methods. Images cross the boundary as a raw pointer, a row step and an Int32Rect
 * region of interest, and each buffer's pixel format travels as an integer type code that
 * CV_MAKETYPE builds from a depth and a channel count. The helpers fix those type codes for their
 * suffix, scale eps for most 8-bit inputs and forward to the matching extern. The polygon helpers
 * turn double-precision points into pinned fixed-point integer arrays, call the native fill and
 * then unpin them. The only shared state is the static type-code fields, which the properties and
 * masks read again on every access.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace Calretec.Imaging
{
    /// <summary>
    /// CV関連のラッパー
    /// IplImageなどのヘッダは省略し
    /// CV_8UC1などのマクロ定数はプロパティ/メソッド化
    /// 引数はAPI化するとこに限定
    /// </summary>
    public static class CV
    {
        /// <summary>
        /// Each image goes in as pointer, row step and integer type code, and all three share
        /// roiRect. The defaults 0.25 and 3 are C# optional values filled in at each call site, so
        /// changing them here affects only callers that are recompiled against this declaration.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastGlobalSmootherFilter(
            IntPtr pGuide, int guideStep, int guideType,
            IntPtr pSrc, int srcStep, int srcType,
            IntPtr pDst, int dstStep, int dstType,
            Int32Rect roiRect,
            double lambda, double sigma_color,
            double lambda_attenuation = 0.25, int num_iter = 3
        );
        /// <summary>
        /// Works in place, because pSrcDst is both input and output, and it also takes a mask
        /// buffer with its own step and type. Both LocalGuidedFilter helpers below pass CV_32FC1 as
        /// the mask type.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LocalGuidedFilter(
            IntPtr pGuide, int guideStep, int guideType,
            IntPtr pSrcDst, int srcDstStep, int srcDstType,
            IntPtr pMask, int maskStep, int maskType,
            Int32Rect roiRect,
            int radius, double eps
        );
        /// <summary>
        /// dDepth defaults to -1. GuidedFilter_8u16u_C3C1R and GuidedFilter_8u32f_C3C1R pass CV_16U
        /// and CV_32F instead, together with a matching destination type code.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GuidedFilter(
            IntPtr pGuide, int guideStep, int guideType,
            IntPtr pSrc, int srcStep, int srcType,
            IntPtr pDst, int dstStep, int dstType,
            Int32Rect roiRect,
            int radius, double eps, int dDepth = -1
        );
        /// <summary>
        /// Same pointer, step and type layout as GuidedFilter but with no output-depth argument, so
        /// only the destination type code describes pDst.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void VariableGuidedFilter(
            IntPtr pGuide, int guideStep, int guideType,
            IntPtr pSrc, int srcStep, int srcType,
            IntPtr pDst, int dstStep, int dstType,
            Int32Rect roiRect,
            int radius, double eps
        );
        /// <summary>
        /// s is an extra double with default 4.0. Both FastGuidedFilter helpers make callers supply
        /// it explicitly rather than relying on this default.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastGuidedFilter(
            IntPtr pGuide, int guideStep, int guideType,
            IntPtr pSrc, int srcStep, int srcType,
            IntPtr pDst, int dstStep, int dstType,
            Int32Rect roiRect,
            int radius, double eps, double s = 4.0
        );
        /// <summary>
        /// Array form of FastGlobalSmootherFilter: pSrc and pDst hold one pointer per plane, and
        /// all planes share one step and one type. SizeParamIndex = 9 refers to the zero-based
        /// parameter count. FastGlobalSmootherFilter_32f_P3R is the caller in this class and passes
        /// 3.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastGlobalSmootherFilters(
               IntPtr pGuide, int guideStep, int guideType,
               [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 9)] IntPtr[] pSrc, int srcStep, int srcType,
               [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 9)] IntPtr[] pDst, int dstStep, int dstType,
               int count,
               Int32Rect roiRect,
               double lambda, double sigma_color,
               double lambda_attenuation = 0.25, int num_iter = 3
        );
        /// <summary>
        /// Takes a source region and a label buffer, each with its own step, plus clusterCount,
        /// attempts and flags. pCenters, pStdDev and pCount are further raw pointers that the
        /// caller must supply, and the result comes back as an int.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int KMeans2_32f_C3R(
            IntPtr pSrc, int srcStep,
            IntPtr pLabel, int labelStep,
            Int32Rect roiRect,
            int clusterCount, int attempts, int flags,
            IntPtr pCenters,
            IntPtr pStdDev,
            IntPtr pCount
        );
        /// <summary>
        /// Unlike the image imports, this one takes a flat buffer described by dims and count, with
        /// no step or ROI, and returns a double.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double KMeans(
            IntPtr pInput, int dims, int count,
            IntPtr pClusters, int K, int attempts, int flags,
            IntPtr pCenters);
        /// <summary>
        /// Both histograms are plain pointers that share one element count. method is a managed
        /// enum and is marshalled as its underlying integer.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double CompareHist(
            IntPtr pHist1, IntPtr pHist2, int count,
            HistCompMethods method // = HistCompMethods.CORREL を渡す
        );
        /// <summary>
        /// Three-channel 8-bit source and one-channel 8-bit destination, both limited to roiRect.
        /// Unlike the Init and Eval variants, no model pointers are passed.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCut_8u_C3C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            int iterations
        );
        /// <summary>
        /// Same buffers as GrabCut_8u_C3C1R plus two model pointers. The caller owns the memory
        /// behind them and must keep it valid for the whole call.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutInit_8u_C3C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            IntPtr pBgdModel, IntPtr pFgdModel, // cv::Mat 型
            int iterations
        );
        /// <summary>
        /// Same signature as GrabCutInit_8u_C3C1R and only the native entry point differs, so
        /// mixing the two up still compiles.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutEval_8u_C3C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            IntPtr pBgdModel, IntPtr pFgdModel, // cv::Mat 型
            int iterations
        );
        /// <summary>
        /// Four-channel 8-bit source counterpart of GrabCut_8u_C3C1R, with the same one-channel
        /// destination.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCut_8u_C4C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            int iterations
        );
        /// <summary>
        /// Four-channel source counterpart of GrabCutInit_8u_C3C1R, taking the same model-pointer
        /// arguments.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutInit_8u_C4C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            IntPtr pBgdModel, IntPtr pFgdModel, // cv::Mat 型
            int iterations
        );
        /// <summary>
        /// Four-channel source counterpart of GrabCutEval_8u_C3C1R, again sharing its signature
        /// with the Init form.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutEval_8u_C4C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            IntPtr pBgdModel, IntPtr pFgdModel, // cv::Mat 型
            int iterations
        );
        /// <summary>
        /// Takes a single buffer with its step and ROI, two scale factors and an integer mode; no
        /// destination buffer is passed.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Resize(
            IntPtr pSrc, int srcStep, Int32Rect roiRect,
            double fx, double fy, int mode);
        /// <summary>
        /// Raw entry point behind the two managed FillPoly_32f_C1R overloads. pts holds one pointer
        /// per contour to a pinned Int32Point array and npts holds the matching point counts.
        /// SizeParamIndex = 5 refers to contours. Both the coordinates and the offset arrive as
        /// integers already scaled by 2^shift.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FillPoly_32f_C1R(
                IntPtr pDst, int dstStep, Int32Size dstSize,
                [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] IntPtr[] pts,
                [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] int[] npts,
                int contours, float color, bool antialiased, int shift, Int32Point offset
            );
        /// <summary>
        /// Source and destination each pass their own size and step, while the mask and blend
        /// buffers pass only a pointer and a step. p is a single placement point, and the result is
        /// an int.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SeamlessClone_8u_C3R(
            IntPtr pSrc, Int32Size srcSize, int srcStep,
            IntPtr pDst, Int32Size dstSize, int dstStep,
            IntPtr pMask, int maskStep,
            Int32Point p, IntPtr pBlend, int blendStep,
            SeamlessCloneFlags flags
        );
        /// <summary>
        /// Same argument list as SeamlessClone_8u_C3R, including the SeamlessCloneFlags value, but
        /// bound to a different native entry point.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int NormalClone_8u_C3R(
            IntPtr pSrc, Int32Size srcSize, int srcStep,
            IntPtr pDst, Int32Size dstSize, int dstStep,
            IntPtr pMask, int maskStep,
            Int32Point p, IntPtr pBlend, int blendStep,
            SeamlessCloneFlags flags
        );
        /// <summary>
        /// Source, mask and destination each pass pointer, size and step. The three float factors
        /// follow in red, green, blue parameter order.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ColorChange_8u_C3R(
            IntPtr pSrc, Int32Size srcSize, int srcStep,
            IntPtr pMask, Int32Size maskSize, int maskStep,
            IntPtr pDst, Int32Size dstSize, int dstStep,
            float red_mul, float green_mul, float blue_mul
        );
        /// <summary>
        /// Unlike every other import here, neither buffer comes with a step, size or ROI; only
        /// connectivity and an integer label type go with the two pointers.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConnectedComponents(IntPtr pSrc, IntPtr pDst, int connectivity, int ltype);
        /// <summary>
        /// Three-channel 8-bit source; a saliency map and a binary map are written through separate
        /// pointers with their own steps, inside roiRect.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencyFineGrained_8u_C3C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pSaliencyMap, int saliencyMapStep,
            IntPtr pBinaryMap, int binaryMapStep,
            Int32Rect roiRect
        );
        /// <summary>
        /// Same argument layout as StaticSaliencyFineGrained_8u_C3C1R; only the native entry point
        /// differs.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencySpectralResidual_8u32f8u_C3C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pSaliencyMap, int saliencyMapStep,
            IntPtr pBinaryMap, int binaryMapStep,
            Int32Rect roiRect
        );
        /// <summary>
        /// One source and one output buffer, each with its own step, both bounded by roiRect.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencyFineGrainedBinaryMap_8u_C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect
        );
        /// <summary>
        /// Same layout as StaticSaliencyFineGrainedBinaryMap_8u_C1R, bound to a different entry
        /// point.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencySpectralResidualBinaryMap_8u_C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect
        );
        /// <summary>
        /// mode, rad and neighbors are forwarded unchanged as integers. No type codes are passed
        /// for either buffer.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LBP(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            int mode, int rad, int neighbors
            );
        /// <summary>
        /// numPatterns, the two grid counts and overlap are plain ints. As with LBP, the buffers
        /// carry no type codes.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void spatial_histogram(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            int numPatterns,
            int gridX, int gridY, int overlap);
        /// <summary>
        /// Same shape as spatial_histogram without the grid and overlap arguments.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void histogram(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            int numPatterns);
        /// <summary>
        /// Takes two buffers within one roiRect and returns a double rather than writing an image.
        /// </summary>
        [DllImport("Calretec.3.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double chi_square(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect);

        /// <summary>
        /// These are mutable static fields, not constants, and static initializers run in textual
        /// order. CV_DEPTH_MAX reads CV_CN_SHIFT, so it must stay below it. CV_CN_MAX = 512 sets
        /// the width of CV_MAT_CN_MASK.
        /// </summary>
        public static int CV_CN_MAX = 512;
        public static int CV_CN_SHIFT = 3;
        /// <summary>
        /// 1 &lt;&lt; 3 = 8 depth slots, so the low three bits of every type code hold the depth.
        /// </summary>
        public static int CV_DEPTH_MAX = (1 << CV_CN_SHIFT);

        /// <summary>
        /// Depth codes 0 through 6, each of which fits in the three depth bits.
        /// </summary>
        public static int CV_8U = 0;
        public static int CV_8S = 1;
        public static int CV_16U = 2;
        public static int CV_16S = 3;
        public static int CV_32S = 4;
        public static int CV_32F = 5;
        public static int CV_64F = 6;

        /// <summary>
        /// 8 - 1 = 7, binary 111. It is initialized after CV_DEPTH_MAX, which it depends on.
        /// </summary>
        public static int CV_MAT_DEPTH_MASK = (CV_DEPTH_MAX - 1);
        /// <summary>
        /// Keeps only the low three bits. For CV_32FC3 (21) this gives 21 &amp; 7 = 5, which is
        /// CV_32F.
        /// </summary>
        public static int CV_MAT_DEPTH(int flags)
        {
            return (flags & CV_MAT_DEPTH_MASK);
        }

        /// <summary>
        /// Puts the depth in the low bits and channels minus one above them. For example, CV_8U
        /// with 3 channels gives 0 + (2 &lt;&lt; 3) = 16, and CV_32F with 3 gives 5 + 16 = 21.
        /// Because depth is masked first, a full type code passed as depth contributes only its
        /// depth. A cn of 0 adds -1 &lt;&lt; 3 = -8, which makes the code negative.
        /// </summary>
        public static int CV_MAKETYPE(int depth, int cn)
        {
            return (CV_MAT_DEPTH(depth) + ((cn-1) << CV_CN_SHIFT));
        }

        /// <summary>
        /// Recomputed from the fields above on every access instead of being stored. CV_8UC1 is 0,
        /// CV_8UC3 is 16 and CV_8UC4 is 24.
        /// </summary>
        public static int CV_8UC1 => CV_MAKETYPE(CV_8U, 1);
        public static int CV_8UC2 => CV_MAKETYPE(CV_8U, 2);
        public static int CV_8UC3 => CV_MAKETYPE(CV_8U, 3);
        public static int CV_8UC4 => CV_MAKETYPE(CV_8U, 4);
        /// <summary>
        /// General form for any channel count n; CV_8UC(3) equals CV_8UC3.
        /// </summary>
        public static int CV_8UC(int n) => CV_MAKETYPE(CV_8U, (n));
        public static int CV_8SC1 => CV_MAKETYPE(CV_8S, 1);
        public static int CV_8SC2 => CV_MAKETYPE(CV_8S, 2);
        public static int CV_8SC3 => CV_MAKETYPE(CV_8S, 3);
        public static int CV_8SC4 => CV_MAKETYPE(CV_8S, 4);
        public static int CV_8SC(int n) => CV_MAKETYPE(CV_8S, (n));
        /// <summary>
        /// CV_16UC1 is 2 and CV_16UC3 is 2 + 16 = 18; these are the codes GuidedFilter_16u_C3C1R
        /// passes.
        /// </summary>
        public static int CV_16UC1 => CV_MAKETYPE(CV_16U, 1);
        public static int CV_16UC2 => CV_MAKETYPE(CV_16U, 2);
        public static int CV_16UC3 => CV_MAKETYPE(CV_16U, 3);
        public static int CV_16UC4 => CV_MAKETYPE(CV_16U, 4);
        public static int CV_16UC(int n) => CV_MAKETYPE(CV_16U, (n));

        /// <summary>
        /// Signed 16-bit codes start at 3, so CV_16SC3 is 3 + 16 = 19.
        /// </summary>
        public static int CV_16SC1 => CV_MAKETYPE(CV_16S, 1);
        public static int CV_16SC2 => CV_MAKETYPE(CV_16S, 2);
        public static int CV_16SC3 => CV_MAKETYPE(CV_16S, 3);
        public static int CV_16SC4 => CV_MAKETYPE(CV_16S, 4);
        public static int CV_16SC(int n) => CV_MAKETYPE(CV_16S, (n));
        public static int CV_32SC1 => CV_MAKETYPE(CV_32S, 1);
        public static int CV_32SC2 => CV_MAKETYPE(CV_32S, 2);
        public static int CV_32SC3 => CV_MAKETYPE(CV_32S, 3);
        public static int CV_32SC4 => CV_MAKETYPE(CV_32S, 4);
        public static int CV_32SC(int n) => CV_MAKETYPE(CV_32S, (n));
        /// <summary>
        /// CV_32FC1 is 5 and CV_32FC3 is 21; these are the codes the float helpers below pass.
        /// </summary>
        public static int CV_32FC1 => CV_MAKETYPE(CV_32F, 1);
        public static int CV_32FC2 => CV_MAKETYPE(CV_32F, 2);
        public static int CV_32FC3 => CV_MAKETYPE(CV_32F, 3);
        public static int CV_32FC4 => CV_MAKETYPE(CV_32F, 4);
        public static int CV_32FC(int n) => CV_MAKETYPE(CV_32F, (n));
        /// <summary>
        /// CV_64FC1 is 6 and CV_64FC4 is 6 + (3 &lt;&lt; 3) = 30.
        /// </summary>
        public static int CV_64FC1 => CV_MAKETYPE(CV_64F, 1);
        public static int CV_64FC2 => CV_MAKETYPE(CV_64F, 2);
        public static int CV_64FC3 => CV_MAKETYPE(CV_64F, 3);
        public static int CV_64FC4 => CV_MAKETYPE(CV_64F, 4);
        public static int CV_64FC(int n) => CV_MAKETYPE(CV_64F, (n));
        /// <summary>
        /// (512 - 1) &lt;&lt; 3 = 4088, which covers the nine bits just above the depth bits.
        /// </summary>
        public static int CV_MAT_CN_MASK => ((CV_CN_MAX - 1) << CV_CN_SHIFT);
        /// <summary>
        /// Reverses the channel part of CV_MAKETYPE. For 21: 21 &amp; 4088 = 16, 16 &gt;&gt; 3 = 2,
        /// plus 1 gives 3 channels.
        /// </summary>
        public static int CV_MAT_CN(int flags) => (((flags & CV_MAT_CN_MASK) >> CV_CN_SHIFT) + 1);
        /// <summary>
        /// 8 * 512 - 1 = 4095, the twelve low bits that together hold depth and channels.
        /// </summary>
        public static int CV_MAT_TYPE_MASK => (CV_DEPTH_MAX * CV_CN_MAX - 1);
        /// <summary>
        /// Clears any flag bits above bit 11, such as the continuity flag at bit 14, so 16384 + 21
        /// gives 21.
        /// </summary>
        public static int CV_MAT_TYPE(int flags) => (flags & CV_MAT_TYPE_MASK);

        /// <summary>
        /// Bit 14, so CV_MAT_CONT_FLAG is 16384.
        /// </summary>
        public static int CV_MAT_CONT_FLAG_SHIFT => 14;
        public static int CV_MAT_CONT_FLAG => (1 << CV_MAT_CONT_FLAG_SHIFT);
        /// <summary>
        /// Returns the masked int, not a bool: 16384 when the flag is set and 0 otherwise, so
        /// callers must compare it with zero. Both names compute the same value.
        /// </summary>
        public static int CV_IS_MAT_CONT(int flags) => (((flags) & CV_MAT_CONT_FLAG));
        public static int CV_IS_CONT_MAT(int flags) => (((flags) & CV_MAT_CONT_FLAG));

        /// <summary>
        /// Bit 15, so CV_SUBMAT_FLAG is 32768; no method in this class reads it.
        /// </summary>
        public static int CV_SUBMAT_FLAG_SHIFT => 15;
        public static int CV_SUBMAT_FLAG => (1 << CV_SUBMAT_FLAG_SHIFT);

        /// <summary>
        /// 1要素のbyteサイズを取得
        /// </summary>
        /// <param name="type">CV_Type</param>
        /// <returns>byte size of 1-channel</returns>
        public static int CV_ELEM_SIZE1(int type)
        {
            // The constant packs one 4-bit size per depth. Multiplication binds tighter than >>,
            // so the shift is depth * 4, and & 15 picks that depth's nibble. Channel bits are
            // ignored because only CV_MAT_DEPTH is used.
            return (0x48442211 >> CV_MAT_DEPTH(type) * 4) & 15;
        }

        /// <summary>
        /// 1要素(CHANNEL含む)のbyteサイズを取得
        /// </summary>
        /// <param name="type">CV_Type</param>
        /// <returns>byte size of element</returns>
        public static int CV_ELEM_SIZE(int type)
        {
            // A 2-bit field per depth is read from the packed constant by shifting depth * 2 and
            // masking with 3. The channel count is then shifted left by that amount, which
            // multiplies it by a power of two.
            return CV_MAT_CN(type) << ((0xba50 >> CV_MAT_DEPTH(type) * 2) & 3);
        }

        #region Helper Methods
        /// <summary>
        /// 誘導は8UC3 固定, 対象は8UC1, マスクは32FC1
        /// 入出力 8U / 出力 8U / 最速版
        /// </summary>
        /// <param name="pGuide"></param>
        /// <param name="guideStep"></param>
        /// <param name="pSrcDst"></param>
        /// <param name="srcDstStep"></param>
        /// <param name="pMask"></param>
        /// <param name="maskStep"></param>
        /// <param name="roiRect"></param>
        /// <param name="radius"></param>
        /// <param name="eps"></param>
        public static void LocalGuidedFilter_8u_C3C1R(
            IntPtr pGuide, int guideStep,
            IntPtr pSrcDst, int srcDstStep,
            IntPtr pMask, int maskStep,
            Int32Rect roiRect, int radius, double eps
        )
        {
            // eps is multiplied by 255 * 255 = 65025, so an eps of 0.01 reaches the native call as
            // 650.25. Most of the 8-bit-guide helpers below apply the same factor.
            LocalGuidedFilter(
                pGuide, guideStep, CV_8UC3,
                pSrcDst, srcDstStep, CV_8UC1,
                pMask, maskStep, CV_32FC1,
                roiRect, radius, eps * (255.0 * 255.0)
            );
        }
        /// <summary>
        /// 誘導・対象・マスクとも32FC1
        /// 入出力 32F
        /// </summary>
        public static void LocalGuidedFilter_32f_C1R(
            IntPtr pGuide, int guideStep,
            IntPtr pSrcDst, int srcDstStep,
            IntPtr pMask, int maskStep,
            Int32Rect roiRect, int radius, double eps
        )
        {
            // All three buffers use CV_32FC1 (5), and eps is passed through unscaled.
            LocalGuidedFilter(
                pGuide, guideStep, CV_32FC1,
                pSrcDst, srcDstStep, CV_32FC1,
                pMask, maskStep, CV_32FC1,
                roiRect, radius, eps
            );
        }
        /// <summary>
        /// The guide is CV_8UC3 (16), the source and destination are CV_8UC1 (0), eps is scaled by
        /// 65025 and dDepth is -1.
        /// </summary>
        public static void GuidedFilter_8u_C3C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps
         )
        {
            GuidedFilter(
                pGuide, guideStep, CV_8UC3,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_8UC1,
                roiRect, radius, eps * (255.0 * 255.0),
                -1);
        }
        public static void GuidedFilter_8u16u_C3C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps
         )
        {
            // The last argument is the output depth; -1 in the other overloads keeps the source
            // depth, while this one passes CV_16U.
            GuidedFilter(
                pGuide, guideStep, CV_8UC3,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_16UC1,
                roiRect, radius, eps * (255.0 * 255.0),
                CV_16U);
        }
        /// <summary>
        /// The destination is CV_32FC1 with dDepth CV_32F (5), and eps is passed as given rather
        /// than scaled.
        /// </summary>
        public static void GuidedFilter_8u32f_C3C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps
         )
        {
            GuidedFilter(
                pGuide, guideStep, CV_8UC3,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_32FC1,
                roiRect, radius, eps,
                CV_32F);
        }
        /// <summary>
        /// Guide and source are 16-bit unsigned (CV_16UC3 = 18, CV_16UC1 = 2), and eps still gets
        /// the 65025 factor.
        /// </summary>
        public static void GuidedFilter_16u_C3C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps
         )
        {
            GuidedFilter(
                pGuide, guideStep, CV_16UC3,
                pSrc, srcStep, CV_16UC1,
                pDst, dstStep, CV_16UC1,
                roiRect, radius, eps * (255.0 * 255.0),
                -1);
        }
        /// <summary>
        /// Float guide and data: a CV_32FC3 (21) guide and CV_32FC1 (5) source and destination,
        /// with eps unscaled.
        /// </summary>
        public static void GuidedFilter_32f_C3C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps
         )
        {
            GuidedFilter(
                pGuide, guideStep, CV_32FC3,
                pSrc, srcStep, CV_32FC1,
                pDst, dstStep, CV_32FC1,
                roiRect, radius, eps, -1);
        }
        /// <summary>
        /// Single-channel guide form: guide, source and destination are all CV_8UC1 (0).
        /// </summary>
        public static void GuidedFilter_8u_C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps
         )
        {
            GuidedFilter(
                pGuide, guideStep, CV_8UC1,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_8UC1,
                roiRect, radius, eps * (255.0 * 255.0),
                -1);
        }
        /// <summary>
        /// Same type codes and eps scaling as GuidedFilter_8u_C3C1R, but routed to
        /// VariableGuidedFilter, which takes no dDepth.
        /// </summary>
        public static void VariableGuidedFilter_8u_C3C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps
         )
        {
            VariableGuidedFilter(
                pGuide, guideStep, CV_8UC3,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_8UC1,
                roiRect, radius, eps * (255.0 * 255.0));
        }
        /// <summary>
        /// Single-channel-guide form of VariableGuidedFilter_8u_C3C1R, with all three type codes
        /// set to CV_8UC1.
        /// </summary>
        public static void VariableGuidedFilter_8u_C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps
         )
        {
            VariableGuidedFilter(
                pGuide, guideStep, CV_8UC1,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_8UC1,
                roiRect, radius, eps * (255.0 * 255.0));
        }
        /// <summary>
        /// s has no default here and is forwarded as given; eps is scaled by 65025.
        /// </summary>
        public static void FastGuidedFilter_8u_C3C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps, double s
         )
        {
            FastGuidedFilter(
                pGuide, guideStep, CV_8UC3,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_8UC1,
                roiRect, radius, eps * (255.0 * 255.0),
                s);
        }
        /// <summary>
        /// Single-channel-guide form of FastGuidedFilter_8u_C3C1R.
        /// </summary>
        public static void FastGuidedFilter_8u_C1R(
             IntPtr pGuide, int guideStep,
             IntPtr pSrc, int srcStep,
             IntPtr pDst, int dstStep,
             Int32Rect roiRect, int radius, double eps, double s
         )
        {
            FastGuidedFilter(
                pGuide, guideStep, CV_8UC1,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_8UC1,
                roiRect, radius, eps * (255.0 * 255.0),
                s);
        }
        /// <summary>
        /// 8-bit three-channel guide with 8-bit single-channel data. lambda and sigma_color pass
        /// through unscaled, and the optional defaults match those on the import.
        /// </summary>
        public static void FastGlobalSmootherFilter_8u_C3C1R(
            IntPtr pGuide, int guideStep,
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            double lambda, double sigma_color,
            double lambda_attenuation = 0.25, int num_iter = 3
        )
        {
            FastGlobalSmootherFilter(
                pGuide, guideStep, CV_8UC3,
                pSrc, srcStep, CV_8UC1,
                pDst, dstStep, CV_8UC1,
                roiRect,
                lambda, sigma_color,
                lambda_attenuation, num_iter
            );
        }
        /// <summary>
        /// Float single-channel data with a CV_8UC1 guide; every 32f smoother helper uses this
        /// guide type.
        /// </summary>
        public static void FastGlobalSmootherFilter_32f_C1R(
            IntPtr pGuide, int guideStep,
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            double lambda, double sigma_color,
            double lambda_attenuation = 0.25, int num_iter = 3
        )
        {
            FastGlobalSmootherFilter(
                pGuide, guideStep, CV_8UC1,
                pSrc, srcStep, CV_32FC1,
                pDst, dstStep, CV_32FC1,
                roiRect,
                lambda, sigma_color,
                lambda_attenuation, num_iter
            );
        }
        /// <summary>
        /// Three interleaved float channels in one buffer (CV_32FC3 = 21), unlike the planar P3R
        /// form.
        /// </summary>
        public static void FastGlobalSmootherFilter_32f_C3R(
            IntPtr pGuide, int guideStep,
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            double lambda, double sigma_color,
            double lambda_attenuation = 0.25, int num_iter = 3
        )
        {
            FastGlobalSmootherFilter(
                pGuide, guideStep, CV_8UC1,
                pSrc, srcStep, CV_32FC3,
                pDst, dstStep, CV_32FC3,
                roiRect,
                lambda, sigma_color,
                lambda_attenuation, num_iter
            );
        }
        /// <summary>
        /// Two-channel float data, type code 5 + (1 &lt;&lt; 3) = 13.
        /// </summary>
        public static void FastGlobalSmootherFilter_32f_C2R(
            IntPtr pGuide, int guideStep,
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            double lambda, double sigma_color,
            double lambda_attenuation = 0.25, int num_iter = 3
        )
        {
            FastGlobalSmootherFilter(
                pGuide, guideStep, CV_8UC1,
                pSrc, srcStep, CV_32FC2,
                pDst, dstStep, CV_32FC2,
                roiRect,
                lambda, sigma_color,
                lambda_attenuation, num_iter
            );
        }
        /// <summary>
        /// Four-channel float data, type code 5 + 24 = 29.
        /// </summary>
        public static void FastGlobalSmootherFilter_32f_C4R(
            IntPtr pGuide, int guideStep,
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect,
            double lambda, double sigma_color,
            double lambda_attenuation = 0.25, int num_iter = 3
        )
        {
            FastGlobalSmootherFilter(
                pGuide, guideStep, CV_8UC1,
                pSrc, srcStep, CV_32FC4,
                pDst, dstStep, CV_32FC4,
                roiRect,
                lambda, sigma_color,
                lambda_attenuation, num_iter
            );
        }
        /// <summary>
        /// Planar form: each of the three pointers in pSrc and pDst addresses one CV_32FC1 plane,
        /// and all planes share the same step.
        /// </summary>
        public static void FastGlobalSmootherFilter_32f_P3R(
            IntPtr pGuide, int guideStep,
            IntPtr[] pSrc, int srcStep,
            IntPtr[] pDst, int dstStep,
            Int32Rect roiRect,
            double lambda, double sigma_color,
            double lambda_attenuation = 0.25, int num_iter = 3
        )
        {
            // Exactly three pointers are needed on each side because the plane count passed below
            // is fixed at 3. A null array fails here with NullReferenceException when .Length is
            // read.
            if (pSrc.Length != 3 || pDst.Length != 3)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            FastGlobalSmootherFilters(
                pGuide, guideStep, CV_8UC1,
                pSrc, srcStep, CV_32FC1,
                pDst, dstStep, CV_32FC1,
                3,
                roiRect,
                lambda, sigma_color,
                lambda_attenuation, num_iter
            );
        }
        /// <summary>
        /// Fills several contours in one native call, one contour per inner list of
        /// System.Windows.Point values.
        /// </summary>
        public static void FillPoly_32f_C1R(
            IntPtr pDst,
            int dstStep, Int32Size dstSize,
            List<List<Point>> pts,
            float color, bool antialiased, int shift, Int32Point offset
        )
        {
            // An empty outer list gives contours = 0 and zero-length arrays, which are still
            // passed to the native call.
            var contours = pts.Count;

            // 2^shiftは実倍率
            var shifted = System.Math.Pow(2, shift);

            int i, j;
            // Both arrays are indexed by contour: pInts holds the address of each pinned point
            // array and nInts holds its point count.
            IntPtr[] pInts = new IntPtr[contours];
            int[] nInts = new int[contours];
            // The handles are kept so that every pinned array can be released after the native
            // call.
            var handle = new List<GCHandle>();
            for (i = 0; i < contours; i++)
            {
                int ptsi = pts[i].Count;
                nInts[i] = ptsi;

                var src = new Int32Point[ptsi];
                for (j = 0; j < ptsi; j++)
                {
                    // Converts to fixed point. With shift 2 the factor is 4, so X = 1.3 becomes
                    // Math.Round(5.2) = 5. Math.Round rounds halves to even, so 0.625 * 4 = 2.5
                    // becomes 2.
                    int x = (int)System.Math.Round(pts[i][j].X * shifted);
                    int y = (int)System.Math.Round(pts[i][j].Y * shifted);
                    src[j] = new Int32Point(x, y);
                }
                // Pinning stops the garbage collector from moving src while native code reads it
                // through the raw address. It stays pinned until the Free loop below.
                var ph = GCHandle.Alloc(src, GCHandleType.Pinned);
                handle.Add(ph);
                pInts[i] = ph.AddrOfPinnedObject();
            }
            // Resolves to the extern overload because the points are now IntPtr[] and int[]. The
            // offset is scaled by the same 2^shift factor, so points and offset use the same
            // fixed-point units.
            FillPoly_32f_C1R(pDst,
                dstStep, dstSize,
                pInts, nInts,
                contours,
                color,
                antialiased,
                shift,
                new Int32Point(
                    (int)System.Math.Round(offset.X * shifted),
                    (int)System.Math.Round(offset.Y * shifted)));
            // Unpins every array. This must happen only after the native call returns, because
            // until then native code holds their addresses.
            for (i = 0; i < contours; i++)
            {
                handle[i].Free();
            }
        }
        /// <summary>
        /// Single-contour overload that builds the same one-element pointer and count arrays as the
        /// list version.
        /// </summary>
        public static void FillPoly_32f_C1R(
            IntPtr pDst,
            int dstStep, Int32Size dstSize,
            IList<Point> pts,
            float color, bool antialiased, int shift, Int32Point offset
        )
        {
            // contours is fixed at 1, so every array below has length 1.
            var contours = 1;

            // 2^shiftは実倍率
            var shifted = System.Math.Pow(2, shift);

            int i;
            IntPtr[] pInts = new IntPtr[contours];
            int[] nInts = new int[contours];
            var handle = new List<GCHandle>();
            // An empty point list still sends one contour with 0 points.
            nInts[0] = pts.Count;
            {
                var src = new Int32Point[pts.Count];
                for (i = 0; i < pts.Count; i++)
                {
                    int x = (int)System.Math.Round(pts[i].X * shifted);
                    int y = (int)System.Math.Round(pts[i].Y * shifted);
                    src[i] = new Int32Point(x, y);
                }
                // Pinned for the same reason as in the multi-contour overload, and freed in the
                // loop below, which runs exactly once.
                var ph = GCHandle.Alloc(src, GCHandleType.Pinned);
                handle.Add(ph);
                pInts[0] = ph.AddrOfPinnedObject();
            }
            FillPoly_32f_C1R(pDst,
                dstStep, dstSize,
                pInts, nInts,
                contours,
                color,
                antialiased,
                shift,
                new Int32Point(
                    (int)System.Math.Round(offset.X * shifted),
                    (int)System.Math.Round(offset.Y * shifted)));
            for (i = 0; i < contours; i++)
            {
                handle[i].Free();
            }
        }
        #endregion
    }
}
