/*
 * Binds image functions from the IPP native libraries and from Calretec.2.dll so managed code can
 * run them on raw pixel buffers. Most public methods are thin wrappers. The caller passes base
 * pointers, row steps in bytes and an Int32Rect. At or AtEach moves each pointer to the
 * rectangle's top-left corner using that function's bytes per pixel, Size turns the rectangle into
 * an IppiSize, and the matching private extern does the work, with its IppStatus handed back as
 * is. The Calretec.2.dll imports instead receive the rectangle or explicit sizes untouched, so any
 * offsetting for them happens on the native side. The Powx wrappers drive a one-dimensional vector
 * function one row at a time.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace Calretec.Imaging;

/// <summary>
/// The Intel IPP entry points the imaging code calls. The public functions take the region as an
/// Int32Rect whose X and Y offset both images from the pointers given (in pixels), and hand the
/// native function the offset pointers and the region size. Functions the program's own native
/// layer adds on top of IPP are declared straight from Calretec.2.dll.
/// </summary>
public static unsafe partial class IPP
{
    /// <summary>
    /// DllImport names only the file, so the runtime's native library search decides which copy is
    /// loaded. Loading happens when a function from that file is first called, not when the class
    /// is first used. A missing file therefore surfaces as a DllNotFoundException at that first
    /// call.
    /// </summary>
    private const string IppcoreLibrary = "ippcore.dll";
    private const string IppiLibrary = "ippi.dll";
    private const string IppsLibrary = "ipps.dll";
    private const string IppccLibrary = "ippcc.dll";
    private const string IppcvLibrary = "ippcv.dll";
    /// <summary>
    /// The Powx vector functions are bound from this library, not from ippi.dll, because they work
    /// on flat arrays rather than on images with a row step.
    /// </summary>
    private const string IppvmLibrary = "ippvm.dll";
    /// <summary>
    /// Every import from this library sets CallingConvention.StdCall explicitly. The IPP imports
    /// leave it out and so get the platform default.
    /// </summary>
    private const string CalretecLibrary = "Calretec.2.dll";

    private static List<string> s_LoadedModules;
    private static IppStatus s_InitStatus;
    private static IppStatus s_GetCpuFeaturesStatus;
    private static IppCPUID s_CpuFeatures;

    /// <summary>
    /// Mirrors the native two-int size structure, so its field order must stay width then height.
    /// Sequential layout keeps the marshaller from reordering the fields, and every IPP wrapper
    /// passes it by value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct IppiSize
    {
        public int width;
        public int height;
    }

    /// <summary>
    /// Only Width and Height are taken; X and Y are consumed separately by At. A rectangle of 0 x 0
    /// therefore reaches the native call as an empty size rather than being filtered out here.
    /// </summary>
    private static IppiSize Size(Int32Rect roiRect) => new IppiSize { width = roiRect.Width, height = roiRect.Height };

    /// <summary>
    /// Moves a base pointer to the first byte of the region: whole rows are skipped by step, whole
    /// pixels within the row by pixelBytes. For example, with step 4096, X = 10, Y = 2 and
    /// pixelBytes 4, the result is p + 8192 + 40 = p + 8232. The offset counts whole pixels only,
    /// so it never lands inside a pixel.
    /// </summary>
    private static nint At(nint p, int step, Int32Rect roiRect, int pixelBytes) => p + roiRect.Y * step + roiRect.X * pixelBytes;

    /// <summary>
    /// Applies the same offset to every plane of a planar image, so all planes must share one step
    /// and one pixel size. Array.ConvertAll returns a new array, and the caller's array of plane
    /// pointers is left as it was.
    /// </summary>
    private static nint[] AtEach(nint[] planes, int step, Int32Rect roiRect, int pixelBytes) => Array.ConvertAll(planes, p => At(p, step, roiRect, pixelBytes));

    /// <summary>
    /// Called directly with no wrapper; its status is returned to the caller rather than checked
    /// here.
    /// </summary>
    [DllImport(IppcoreLibrary, EntryPoint = "ippInit")]
    public static extern IppStatus Init();

    /// <summary>
    /// The second argument would point at a buffer for raw CPUID registers; the public wrapper
    /// below always passes IntPtr.Zero, so only the feature mask is requested.
    /// </summary>
    [DllImport(IppcoreLibrary, EntryPoint = "ippGetCpuFeatures")]
    private static extern IppStatus ippGetCpuFeatures(out ulong pFeaturesMask, nint pCpuidInfoRegs);

    /// <summary>
    /// Returns the status and writes the feature bit mask through the out parameter; the mask is
    /// meaningful only when the status reports success.
    /// </summary>
    public static IppStatus GetCpuFeatures(out ulong featuresMask) => ippGetCpuFeatures(out featuresMask, IntPtr.Zero);

    /// <summary>
    /// The allocator chooses the row stride and reports it through stepBytes. Callers must use that
    /// step for every later row offset instead of assuming it equals widthPixels.
    /// </summary>
    [DllImport(IppiLibrary, EntryPoint = "ippiMalloc_8u_C1")]
    public static extern nint Malloc_8u_C1(int widthPixels, int heightPixels, out int stepBytes);

    /// <summary>
    /// Pairs with Malloc_8u_C1: a pointer obtained there is released here. Freeing it by any other
    /// means does not match the allocator that produced it.
    /// </summary>
    [DllImport(IppiLibrary, EntryPoint = "ippiFree")]
    public static extern void Free(nint ptr);

    /// <summary>
    /// Template for the whole Copy group: source and destination are moved to the same (X, Y) with
    /// one byte per pixel, because C1 8u pixels are single bytes. The native function then copies
    /// Width x Height pixels using each image's own step.
    /// </summary>
    public static IppStatus Copy_8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C1R(At(pSrc, srcStep, roiRect, 1), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect));

    /// <summary>
    /// Three bytes per pixel for three 8-bit channels. For X = 5 the pointers advance 15 bytes
    /// within the row.
    /// </summary>
    public static IppStatus Copy_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    public static IppStatus Copy_8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C4R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    /// <summary>
    /// Mixed channel counts: the source advances 1 byte per pixel and the destination 3. The same X
    /// and Y are still applied to both images, so the region sits at the same pixel position in
    /// each even though the byte offsets differ.
    /// </summary>
    public static IppStatus Copy_8u_C1C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C1C3R(At(pSrc, srcStep, roiRect, 1), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    /// <summary>
    /// The source advances 1 byte per pixel and the destination 4, with the same pixel position
    /// applied to both images.
    /// </summary>
    public static IppStatus Copy_8u_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C1C4R(At(pSrc, srcStep, roiRect, 1), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    /// <summary>
    /// Three-channel source against a single-channel destination; the per-pixel offsets are 3 and 1
    /// bytes.
    /// </summary>
    public static IppStatus Copy_8u_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C3C1R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect));

    public static IppStatus Copy_8u_C4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C4C1R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect));

    /// <summary>
    /// AC4 images are offset as full 4-byte pixels, even though only three channels are copied to
    /// the 3-byte destination.
    /// </summary>
    public static IppStatus Copy_8u_AC4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_AC4C3R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    /// <summary>
    /// The destination keeps its 4-byte pixel offset, so the region lands at the same pixel
    /// position in both images.
    /// </summary>
    public static IppStatus Copy_8u_C3AC4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C3AC4R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    /// <summary>
    /// At adds whole pixels only. When a single channel is to be addressed, that channel's byte
    /// offset must already be part of the pointers passed in.
    /// </summary>
    public static IppStatus Copy_8u_C3CR(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C3CR(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    /// <summary>
    /// Same whole-pixel offsetting as Copy_8u_C3CR, with 4 bytes per pixel.
    /// </summary>
    public static IppStatus Copy_8u_C4CR(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C4CR(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    /// <summary>
    /// 16-bit samples double the byte size: one channel is 2 bytes per pixel, so X = 5 moves the
    /// pointers 10 bytes.
    /// </summary>
    public static IppStatus Copy_16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C1R(At(pSrc, srcStep, roiRect, 2), srcStep, At(pDst, dstStep, roiRect, 2), dstStep, Size(roiRect));

    /// <summary>
    /// Six bytes per pixel, three channels of 2 bytes each.
    /// </summary>
    public static IppStatus Copy_16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C3R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect));

    /// <summary>
    /// Eight bytes per pixel for four 16-bit channels.
    /// </summary>
    public static IppStatus Copy_16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C4R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect));

    public static IppStatus Copy_16u_C1C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C1C3R(At(pSrc, srcStep, roiRect, 2), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect));

    public static IppStatus Copy_16u_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C1C4R(At(pSrc, srcStep, roiRect, 2), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect));

    public static IppStatus Copy_16u_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C3C1R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 2), dstStep, Size(roiRect));

    public static IppStatus Copy_16u_C4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C4C1R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 2), dstStep, Size(roiRect));

    /// <summary>
    /// The 16-bit alpha layout is 8 bytes per pixel on the source and 6 on the destination.
    /// </summary>
    public static IppStatus Copy_16u_AC4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_AC4C3R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect));

    public static IppStatus Copy_16u_C3AC4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C3AC4R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect));

    public static IppStatus Copy_16u_C3CR(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C3CR(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect));

    public static IppStatus Copy_16u_C4CR(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_16u_C4CR(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect));

    /// <summary>
    /// Float samples take 4 bytes each, so the single-channel 32f pixel size equals the 8-bit
    /// four-channel one.
    /// </summary>
    public static IppStatus Copy_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C1R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C3R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect));

    /// <summary>
    /// Four float channels make 16 bytes per pixel; at X = 3 the pointers advance 48 bytes in the
    /// row.
    /// </summary>
    public static IppStatus Copy_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C4R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_C1C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C1C3R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C1C4R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C3C1R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_C4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C4C1R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_AC4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_AC4C3R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_C3AC4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C3AC4R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_C3CR(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C3CR(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect));

    public static IppStatus Copy_32f_C4CR(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C4CR(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect));

    /// <summary>
    /// Interleaved to planar: the source is offset as 3-byte pixels and each destination plane as
    /// 1-byte pixels. AtEach builds a fresh pointer array, so the caller's plane array still points
    /// at the image origins afterwards.
    /// </summary>
    public static IppStatus Copy_8u_C3P3R(nint pSrc, int srcStep, nint[] pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_C3P3R(At(pSrc, srcStep, roiRect, 3), srcStep, AtEach(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect));

    /// <summary>
    /// Planar to interleaved: every source plane uses srcStep, so all three planes must have the
    /// same row step.
    /// </summary>
    public static IppStatus Copy_8u_P3C3R(nint[] pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_8u_P3C3R(AtEach(pSrc, srcStep, roiRect, 1), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    /// <summary>
    /// Each float plane is offset with 4 bytes per pixel, while the interleaved source uses 16.
    /// </summary>
    public static IppStatus Copy_32f_C4P4R(nint pSrc, int srcStep, nint[] pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_C4P4R(At(pSrc, srcStep, roiRect, 16), srcStep, AtEach(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    /// <summary>
    /// The reverse of Copy_32f_C4P4R: four float planes sharing srcStep are interleaved into a
    /// 16-byte-per-pixel destination.
    /// </summary>
    public static IppStatus Copy_32f_P4C4R(nint[] pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiCopy_32f_P4C4R(AtEach(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect));

    /// <summary>
    /// Takes no range arguments: the native call converts the full 8-bit range to 16 bits on its
    /// own.
    /// </summary>
    public static IppStatus Scale_8u16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiScale_8u16u_C1R(At(pSrc, srcStep, roiRect, 1), srcStep, At(pDst, dstStep, roiRect, 2), dstStep, Size(roiRect));

    /// <summary>
    /// Maps the 8-bit range onto [vMin, vMax]. With the defaults 0 and 1, a byte of 51 becomes 0.2
    /// and 255 becomes 1.0.
    /// </summary>
    public static IppStatus Scale_8u32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_8u32f_C1R(At(pSrc, srcStep, roiRect, 1), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect), vMin, vMax);

    /// <summary>
    /// Narrowing from 16 to 8 bits takes an algorithm hint instead of a range; the default asks for
    /// the accurate variant.
    /// </summary>
    public static IppStatus Scale_16u8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppHintAlgorithm hint = IppHintAlgorithm.ippAlgHintAccurate)
        => ippiScale_16u8u_C1R(At(pSrc, srcStep, roiRect, 2), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect), hint);

    /// <summary>
    /// The float range [vMin, vMax] is mapped onto the 8-bit range. With the defaults, a float
    /// value of 1.0 corresponds to 255.
    /// </summary>
    public static IppStatus Scale_32f8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_32f8u_C1R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_16u32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_16u32f_C1R(At(pSrc, srcStep, roiRect, 2), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_32f16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_32f16u_C1R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 2), dstStep, Size(roiRect), vMin, vMax);

    /// <summary>
    /// Three-channel 8-bit source against a three-channel 16-bit destination: the pixel offsets are
    /// 3 and 6 bytes.
    /// </summary>
    public static IppStatus Scale_8u16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiScale_8u16u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect));

    public static IppStatus Scale_8u32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_8u32f_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_16u8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppHintAlgorithm hint = IppHintAlgorithm.ippAlgHintAccurate)
        => ippiScale_16u8u_C3R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect), hint);

    public static IppStatus Scale_32f8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_32f8u_C3R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_16u32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_16u32f_C3R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_32f16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_32f16u_C3R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_8u16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiScale_8u16u_C4R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect));

    /// <summary>
    /// Four 8-bit channels against four float channels give pixel offsets of 4 and 16 bytes.
    /// </summary>
    public static IppStatus Scale_8u32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_8u32f_C4R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_16u8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppHintAlgorithm hint = IppHintAlgorithm.ippAlgHintAccurate)
        => ippiScale_16u8u_C4R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect), hint);

    public static IppStatus Scale_32f8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_32f8u_C4R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_16u32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_16u32f_C4R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect), vMin, vMax);

    public static IppStatus Scale_32f16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float vMin = 0f, float vMax = 1f)
        => ippiScale_32f16u_C4R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect), vMin, vMax);

    /// <summary>
    /// Reads four 16-bit channels and writes one 8-bit channel, so the two pointers advance 8 and 1
    /// bytes per pixel.
    /// </summary>
    public static IppStatus Scale_16u8u_C4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppHintAlgorithm hint = IppHintAlgorithm.ippAlgHintAccurate)
        => ippiScale_16u8u_C4C1R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect), hint);

    /// <summary>
    /// Only a destination is offset; the value is written into every pixel of the region.
    /// </summary>
    public static IppStatus Set_8u_C1R(byte value, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiSet_8u_C1R(value, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect));

    public static IppStatus Set_32f_C1R(float value, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiSet_32f_C1R(value, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    /// <summary>
    /// Fills one channel of a 4-byte pixel. Since At adds whole pixels, the chosen channel depends
    /// on the byte offset already in pDst.
    /// </summary>
    public static IppStatus Set_8u_C4CR(byte value, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiSet_8u_C4CR(value, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    /// <summary>
    /// The 16-bit version of the per-channel fill, with 8 bytes per pixel.
    /// </summary>
    public static IppStatus Set_16u_C4CR(ushort value, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiSet_16u_C4CR(value, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect));

    public static IppStatus Set_32f_C4CR(float value, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiSet_32f_C4CR(value, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect));

    /// <summary>
    /// The flip axis comes from the caller, and the region is located at the same position in both
    /// images.
    /// </summary>
    public static IppStatus Mirror_8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_8u_C1R(At(pSrc, srcStep, roiRect, 1), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect), flip);

    /// <summary>
    /// The in-place form takes a single pointer and step, so the same buffer is both read and
    /// written.
    /// </summary>
    public static IppStatus Mirror_8u_C1IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_8u_C1IR(At(pSrcDst, srcDstStep, roiRect, 1), srcDstStep, Size(roiRect), flip);

    /// <summary>
    /// The destination is offset by the same X and Y as the source, not swapped, and Size passes
    /// the source's Width x Height. A caller with a nonzero region origin must lay out the
    /// destination with that in mind.
    /// </summary>
    public static IppStatus Transpose_8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_8u_C1R(At(pSrc, srcStep, roiRect, 1), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect));

    public static IppStatus Mirror_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_8u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect), flip);

    public static IppStatus Mirror_8u_C3IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_8u_C3IR(At(pSrcDst, srcDstStep, roiRect, 3), srcDstStep, Size(roiRect), flip);

    public static IppStatus Transpose_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_8u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    public static IppStatus Mirror_8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_8u_C4R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect), flip);

    public static IppStatus Mirror_8u_C4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_8u_C4IR(At(pSrcDst, srcDstStep, roiRect, 4), srcDstStep, Size(roiRect), flip);

    public static IppStatus Transpose_8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_8u_C4R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    /// <summary>
    /// dstOrder lists, for each destination channel, the source channel it takes. It is marshalled
    /// as an int array and its length is not checked here.
    /// </summary>
    public static IppStatus SwapChannels_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_8u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect), dstOrder);

    /// <summary>
    /// The in-place channel swap reorders the region within one buffer.
    /// </summary>
    public static IppStatus SwapChannels_8u_C3IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_8u_C3IR(At(pSrcDst, srcDstStep, roiRect, 3), srcDstStep, Size(roiRect), dstOrder);

    public static IppStatus SwapChannels_8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_8u_C4R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect), dstOrder);

    public static IppStatus SwapChannels_8u_C4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_8u_C4IR(At(pSrcDst, srcDstStep, roiRect, 4), srcDstStep, Size(roiRect), dstOrder);

    /// <summary>
    /// val is handed to the native call unchanged as the fill value for the fourth destination
    /// channel, which has no counterpart in the three-channel source.
    /// </summary>
    public static IppStatus SwapChannels_8u_C3C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, byte val)
        => ippiSwapChannels_8u_C3C4R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect), dstOrder, val);

    /// <summary>
    /// Reads 4-byte pixels and writes 3-byte pixels, so one source channel is left out of the
    /// result.
    /// </summary>
    public static IppStatus SwapChannels_8u_C4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_8u_C4C3R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect), dstOrder);

    public static IppStatus Mirror_16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_16u_C1R(At(pSrc, srcStep, roiRect, 2), srcStep, At(pDst, dstStep, roiRect, 2), dstStep, Size(roiRect), flip);

    public static IppStatus Mirror_16u_C1IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_16u_C1IR(At(pSrcDst, srcDstStep, roiRect, 2), srcDstStep, Size(roiRect), flip);

    /// <summary>
    /// The 16-bit transpose also applies the same, unswapped X and Y to the destination.
    /// </summary>
    public static IppStatus Transpose_16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_16u_C1R(At(pSrc, srcStep, roiRect, 2), srcStep, At(pDst, dstStep, roiRect, 2), dstStep, Size(roiRect));

    public static IppStatus Mirror_16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_16u_C3R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect), flip);

    public static IppStatus Mirror_16u_C3IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_16u_C3IR(At(pSrcDst, srcDstStep, roiRect, 6), srcDstStep, Size(roiRect), flip);

    public static IppStatus Transpose_16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_16u_C3R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect));

    public static IppStatus Mirror_16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_16u_C4R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect), flip);

    public static IppStatus Mirror_16u_C4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_16u_C4IR(At(pSrcDst, srcDstStep, roiRect, 8), srcDstStep, Size(roiRect), flip);

    public static IppStatus Transpose_16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_16u_C4R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect));

    public static IppStatus SwapChannels_16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_16u_C3R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect), dstOrder);

    public static IppStatus SwapChannels_16u_C3IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_16u_C3IR(At(pSrcDst, srcDstStep, roiRect, 6), srcDstStep, Size(roiRect), dstOrder);

    public static IppStatus SwapChannels_16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_16u_C4R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect), dstOrder);

    public static IppStatus SwapChannels_16u_C4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_16u_C4IR(At(pSrcDst, srcDstStep, roiRect, 8), srcDstStep, Size(roiRect), dstOrder);

    /// <summary>
    /// The 16-bit widening swap takes a ushort fill value.
    /// </summary>
    public static IppStatus SwapChannels_16u_C3C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, ushort val)
        => ippiSwapChannels_16u_C3C4R(At(pSrc, srcStep, roiRect, 6), srcStep, At(pDst, dstStep, roiRect, 8), dstStep, Size(roiRect), dstOrder, val);

    public static IppStatus SwapChannels_16u_C4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_16u_C4C3R(At(pSrc, srcStep, roiRect, 8), srcStep, At(pDst, dstStep, roiRect, 6), dstStep, Size(roiRect), dstOrder);

    public static IppStatus Mirror_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_32f_C1R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect), flip);

    public static IppStatus Mirror_32f_C1IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_32f_C1IR(At(pSrcDst, srcDstStep, roiRect, 4), srcDstStep, Size(roiRect), flip);

    public static IppStatus Transpose_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_32f_C1R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    public static IppStatus Mirror_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_32f_C3R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect), flip);

    public static IppStatus Mirror_32f_C3IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_32f_C3IR(At(pSrcDst, srcDstStep, roiRect, 12), srcDstStep, Size(roiRect), flip);

    public static IppStatus Transpose_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_32f_C3R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect));

    public static IppStatus Mirror_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_32f_C4R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect), flip);

    public static IppStatus Mirror_32f_C4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAxis flip)
        => ippiMirror_32f_C4IR(At(pSrcDst, srcDstStep, roiRect, 16), srcDstStep, Size(roiRect), flip);

    public static IppStatus Transpose_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiTranspose_32f_C4R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect));

    public static IppStatus SwapChannels_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_32f_C3R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect), dstOrder);

    public static IppStatus SwapChannels_32f_C3IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_32f_C3IR(At(pSrcDst, srcDstStep, roiRect, 12), srcDstStep, Size(roiRect), dstOrder);

    public static IppStatus SwapChannels_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_32f_C4R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect), dstOrder);

    public static IppStatus SwapChannels_32f_C4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_32f_C4IR(At(pSrcDst, srcDstStep, roiRect, 16), srcDstStep, Size(roiRect), dstOrder);

    /// <summary>
    /// The float widening swap takes a float fill value.
    /// </summary>
    public static IppStatus SwapChannels_32f_C3C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder, float val)
        => ippiSwapChannels_32f_C3C4R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect), dstOrder, val);

    public static IppStatus SwapChannels_32f_C4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        => ippiSwapChannels_32f_C4C3R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect), dstOrder);

    /// <summary>
    /// Unlike the IPP wrappers, this import receives the Int32Rect itself, marshalled by value as a
    /// structure. The pointers are therefore not moved here, and the region's X and Y are left for
    /// the native side to apply.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_AlphaComp_8u_AC4IR", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus AlphaComp_8u_AC4IR(nint pSrc, int srcStep, nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAlphaType alphaType);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_AlphaComp_16u_AC4IR", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus AlphaComp_16u_AC4IR(nint pSrc, int srcStep, nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAlphaType alphaType);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_AlphaComp_32f_AC4IR", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus AlphaComp_32f_AC4IR(nint pSrc, int srcStep, nint pSrcDst, int srcDstStep, Int32Rect roiRect, IppiAlphaType alphaType);

    /// <summary>
    /// Premultiplies in place over 4-byte pixels.
    /// </summary>
    public static IppStatus AlphaPremul_8u_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect)
        => ippiAlphaPremul_8u_AC4IR(At(pSrcDst, srcDstStep, roiRect, 4), srcDstStep, Size(roiRect));

    /// <summary>
    /// The 16-bit variant of the in-place premultiply uses 8 bytes per pixel.
    /// </summary>
    public static IppStatus AlphaPremul_16u_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect)
        => ippiAlphaPremul_16u_AC4IR(At(pSrcDst, srcDstStep, roiRect, 8), srcDstStep, Size(roiRect));

    /// <summary>
    /// The 16-bit gamma pair works in place and takes no range.
    /// </summary>
    public static IppStatus GammaFwd_16u_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect)
        => ippiGammaFwd_16u_AC4IR(At(pSrcDst, srcDstStep, roiRect, 8), srcDstStep, Size(roiRect));

    public static IppStatus GammaInv_16u_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect)
        => ippiGammaInv_16u_AC4IR(At(pSrcDst, srcDstStep, roiRect, 8), srcDstStep, Size(roiRect));

    /// <summary>
    /// The float gamma variants take the value range [vMin, vMax] explicitly and have no defaults,
    /// unlike the Scale wrappers.
    /// </summary>
    public static IppStatus GammaFwd_32f_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, float vMin, float vMax)
        => ippiGammaFwd_32f_AC4IR(At(pSrcDst, srcDstStep, roiRect, 16), srcDstStep, Size(roiRect), vMin, vMax);

    public static IppStatus GammaInv_32f_AC4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, float vMin, float vMax)
        => ippiGammaInv_32f_AC4IR(At(pSrcDst, srcDstStep, roiRect, 16), srcDstStep, Size(roiRect), vMin, vMax);

    /// <summary>
    /// Four float channels in, one float channel out: the offsets are 16 and 4 bytes per pixel.
    /// </summary>
    public static IppStatus RGBToGray_32f_AC4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiRGBToGray_32f_AC4C1R(At(pSrc, srcStep, roiRect, 16), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    public static IppStatus RGBToGray_32f_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiRGBToGray_32f_C3C1R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 4), dstStep, Size(roiRect));

    public static IppStatus RGBToGray_8u_AC4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiRGBToGray_8u_AC4C1R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect));

    /// <summary>
    /// Three 8-bit channels reduce to one 8-bit channel, giving offsets of 3 and 1 bytes per pixel.
    /// </summary>
    public static IppStatus RGBToGray_8u_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiRGBToGray_8u_C3C1R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect));

    /// <summary>
    /// Lab conversion keeps the channel count, so both sides use 12-byte float pixels here and
    /// 3-byte pixels in the 8-bit form.
    /// </summary>
    public static IppStatus RGBToLab_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiRGBToLab_32f_C3R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect));

    public static IppStatus RGBToLab_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiRGBToLab_8u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    public static IppStatus LabToRGB_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiLabToRGB_32f_C3R(At(pSrc, srcStep, roiRect, 12), srcStep, At(pDst, dstStep, roiRect, 12), dstStep, Size(roiRect));

    public static IppStatus LabToRGB_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiLabToRGB_8u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    public static IppStatus RGBToYCbCr_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiRGBToYCbCr_8u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    public static IppStatus RGBToYUV_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiRGBToYUV_8u_C3R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 3), dstStep, Size(roiRect));

    /// <summary>
    /// coeffs supplies the per-channel weights and is marshalled as a float array; its length is
    /// not checked here.
    /// </summary>
    public static IppStatus ColorToGray_8u_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float[] coeffs)
        => ippiColorToGray_8u_C3C1R(At(pSrc, srcStep, roiRect, 3), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect), coeffs);

    /// <summary>
    /// Despite its name, roisize is a full rectangle: its X and Y offset both images just as
    /// roiRect does elsewhere. aval is the constant alpha written into the fourth destination
    /// channel.
    /// </summary>
    public static IppStatus GrayToRGB_8u_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roisize, byte aval)
        => ippiGrayToRGB_8u_C1C4R(At(pSrc, srcStep, roisize, 1), srcStep, At(pDst, dstStep, roisize, 4), dstStep, Size(roisize), aval);

    /// <summary>
    /// The float form writes aval as a float alpha into 16-byte destination pixels.
    /// </summary>
    public static IppStatus GrayToRGB_32f_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float aval)
        => ippiGrayToRGB_32f_C1C4R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect), aval);

    /// <summary>
    /// twist is passed as a flat float array in the order it holds and is applied in place to
    /// three-channel float pixels.
    /// </summary>
    public static IppStatus ColorTwist_32f_C3IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, float[] twist)
        => ippiColorTwist_32f_C3IR(At(pSrcDst, srcDstStep, roiRect, 12), srcDstStep, Size(roiRect), twist);

    /// <summary>
    /// Adds the source into pSrcDst in place; the earlier contents of pSrcDst are overwritten with
    /// the sums.
    /// </summary>
    public static IppStatus Add_32f_C4IR(nint pSrc, int srcStep, nint pSrcDst, int srcDstStep, Int32Rect roiRect)
        => ippiAdd_32f_C4IR(At(pSrc, srcStep, roiRect, 16), srcStep, At(pSrcDst, srcDstStep, roiRect, 16), srcDstStep, Size(roiRect));

    /// <summary>
    /// Subtracts in place, with the result written into pSrcDst.
    /// </summary>
    public static IppStatus Sub_32f_C4IR(nint pSrc, int srcStep, nint pSrcDst, int srcDstStep, Int32Rect roiRect)
        => ippiSub_32f_C4IR(At(pSrc, srcStep, roiRect, 16), srcStep, At(pSrcDst, srcDstStep, roiRect, 16), srcDstStep, Size(roiRect));

    /// <summary>
    /// The two-source form offsets all three images by the same pixel position, each with its own
    /// step.
    /// </summary>
    public static IppStatus Add_32f_C4R(nint pSrc1, int src1Step, nint pSrc2, int src2Step, nint pDst, int dstStep, Int32Rect roiRect)
        => ippiAdd_32f_C4R(At(pSrc1, src1Step, roiRect, 16), src1Step, At(pSrc2, src2Step, roiRect, 16), src2Step, At(pDst, dstStep, roiRect, 16), dstStep, Size(roiRect));

    /// <summary>
    /// The AC4 and C4 multipliers take the constants as a float array.
    /// </summary>
    public static IppStatus MulC_32f_AC4IR(float[] value, nint pSrcDst, int srcDstStep, Int32Rect roiRect)
        => ippiMulC_32f_AC4IR(value, At(pSrcDst, srcDstStep, roiRect, 16), srcDstStep, Size(roiRect));

    public static IppStatus MulC_32f_C4IR(float[] value, nint pSrcDst, int srcDstStep, Int32Rect roiRect)
        => ippiMulC_32f_C4IR(value, At(pSrcDst, srcDstStep, roiRect, 16), srcDstStep, Size(roiRect));

    /// <summary>
    /// seed is taken by value and passed by reference to the native call. Whatever seed the native
    /// side writes back is dropped when the wrapper returns, so repeated calls with the same seed
    /// start from the same state.
    /// </summary>
    public static IppStatus AddRandGauss_32f_C3IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, float mean, float stDev, uint seed)
        => ippiAddRandGauss_32f_C3IR(At(pSrcDst, srcDstStep, roiRect, 12), srcDstStep, Size(roiRect), mean, stDev, ref seed);

    /// <summary>
    /// Float source pixels are 4 bytes and the 8-bit destination pixels 1 byte. noise, dtype and
    /// levels pass through unchanged.
    /// </summary>
    public static IppStatus ReduceBits_32f8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int noise, IppiDitherType dtype, int levels)
        => ippiReduceBits_32f8u_C1R(At(pSrc, srcStep, roiRect, 4), srcStep, At(pDst, dstStep, roiRect, 1), dstStep, Size(roiRect), noise, dtype, levels);

    /// <summary>
    /// The mask is offset with one byte per pixel, so it must be an 8-bit single-channel image
    /// aligned with the source region. coi picks the channel that is measured, and the results
    /// arrive through the out parameters.
    /// </summary>
    public static IppStatus Mean_StdDev_8u_C3CMR(nint pSrc, int srcStep, nint pMask, int maskStep, Int32Rect roiRect, int coi, out double mean, out double stdDev)
        => ippiMean_StdDev_8u_C3CMR(At(pSrc, srcStep, roiRect, 3), srcStep, At(pMask, maskStep, roiRect, 1), maskStep, Size(roiRect), coi, out mean, out stdDev);

    /// <summary>
    /// No At is applied here: pSrc and pDst are used as given and only the rectangle's size is
    /// passed on. dstBitOffset places the first output bit inside the first destination byte.
    /// </summary>
    public static IppStatus GrayToBin_8u1u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, int dstBitOffset, Int32Rect roiRect, byte threshold)
        => ippiGrayToBin_8u1u_C1R(pSrc, srcStep, pDst, dstStep, dstBitOffset, Size(roiRect), threshold);

    /// <summary>
    /// The reverse of GrayToBin_8u1u_C1R: pointers are taken as given, and srcBitOffset picks the
    /// starting bit. val0 and val1 are the byte values written for clear and set bits.
    /// </summary>
    public static IppStatus BinToGray_1u8u_C1R(nint pSrc, int srcStep, int srcBitOffset, nint pDst, int dstStep, Int32Rect roiRect, byte val0, byte val1)
        => ippiBinToGray_1u8u_C1R(pSrc, srcStep, srcBitOffset, pDst, dstStep, Size(roiRect), val0, val1);

    /// <summary>
    /// The morphology and filter imports pass the rectangle and the Int32Size mask by value. Their
    /// layouts must therefore match the structures the native functions declare.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_MorphClose_32f_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus MorphClose_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, float borderValue);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_MorphErode_8u_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus MorphErode_8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, byte borderValue);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_MorphGradientIter_32f_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus MorphGradientIter_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, float borderValue, int iterations);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_MorphNSR_32f_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus MorphNSR_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, float borderValue, float gradient, float threshold);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_FilterMedianBorder_32f_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus FilterMedianBorder_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, Int32Size maskSize, IppiBorderType borderType, float borderValue);

    /// <summary>
    /// A bool parameter is marshalled by default as a 4-byte Win32 BOOL. borderValue is optional
    /// and defaults to 0.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_FilterBilateralBorder_32f_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus FilterBilateralBorder_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, int radius, float valSquareSigma, float posSquareSigma, bool useL1, IppiBorderType borderType, float borderValue = 0f);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_GaussianBlurEst_32f_C4R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus GaussianBlurEst_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float sigma);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_Lerp_32f_C4IMR", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus Lerp_32f_C4IMR(nint pSrc, int srcStep, nint pSrcDst, int srcDstStep, nint pMask, int maskStep, Int32Rect roiRect);

    /// <summary>
    /// Takes the rectangle plus an int radius, while the overload below takes only a size and a
    /// float sigma.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_LensBlur_32f_AC4MR", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus LensBlur_32f_AC4MR(nint pSrc, int srcStep, nint pDst, int dstStep, nint pMask, int maskStep, Int32Rect roiRect, int radius);

    /// <summary>
    /// This variant takes an Int32Size and an Int32Thickness instead of a rectangle; borderInMem is
    /// passed by value, so its layout must match the native structure.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_LensBlur_32f_C4MR", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus LensBlur_32f_C4MR(nint pSrc, int srcStep, nint pDst, int dstStep, nint pMask, int maskStep, Int32Size roiSize, float sigma, Int32Thickness borderInMem);

    /// <summary>
    /// Each adjustment amount comes with its own mask pointer and step. Every mask is a separate
    /// image that the native side reads alongside the region.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_MaskedAdjustments_32f_C4IR", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus MaskedAdjustments_32f_C4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, float brightness, nint brightnessMask, int brightnessMaskStep, float contrast, nint contrastMask, int contrastMaskStep, float blacks, nint blacksMask, int blacksMaskStep, float shadows, nint shadowsMask, int shadowsMaskStep, float highlights, nint highlightsMask, int highlightsMaskStep, float whites, nint whitesMask, int whitesMaskStep, float clarity, nint clarityMask, int clarityMaskStep, float saturation, nint saturationMask, int saturationMaskStep, float hdr);

    /// <summary>
    /// Reads pSrc and writes pDst over one rectangle; the ten adjustment amounts are passed in the
    /// order listed.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_Adjust_32f_AC4R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus Adjust_32f_AC4R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect, float exposure, float brightness, float contrast, float procontrast, float shadows, float highlights, float darks, float whites, float saturation, float vibrance);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_RGBToHue_32f_AC4C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus RGBToHue_32f_AC4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, Int32Rect roiRect);

    /// <summary>
    /// table is a raw pointer and count travels beside it, so the caller must keep the buffer it
    /// points to alive for the whole call.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_RGBToGrayMix_32f_C4IR", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus RGBToGrayMix_32f_C4IR(nint pSrcDst, int srcDstStep, Int32Rect roiRect, nint table, int count);

    /// <summary>
    /// Takes the addresses of two pyramid pointers; this is the one import that needs the class's
    /// unsafe context.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_LaplacianPyramid_32f_C3R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus LaplacianPyramid_32f_C3R(nint pSrc, int srcStep, Int32Rect roiRect, IppiPyramid** ppDownPyramid, IppiPyramid** ppUpPyramid);

    /// <summary>
    /// pHist and pLevels are raw buffers owned by the caller, and nLevels is passed alongside them.
    /// uniform is marshalled as a 4-byte BOOL.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_Histogram_8u_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus Histogram_8u_C1R(nint pSrc, int srcStep, Int32Rect roiRect, nint pHist, nint pLevels, int nLevels, float lowerLevel, float upperLevel, bool uniform);

    /// <summary>
    /// The resize imports take explicit sizes and strides for each buffer rather than a shared
    /// rectangle, so source and destination can differ in size.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_ResizeSuper_8u_C3R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus ResizeSuper_8u_C3R(nint sourceBuffer, Int32Size sourceSize, int sourceStride, nint destBuffer, Int32Size destSize, int destStride);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_ResizeSuper_8u_C4R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus ResizeSuper_8u_C4R(nint sourceBuffer, Int32Size sourceSize, int sourceStride, nint destBuffer, Int32Size destSize, int destStride);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_ResizeSuper_16u_C3R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus ResizeSuper_16u_C3R(nint sourceBuffer, Int32Size sourceSize, int sourceStride, nint destBuffer, Int32Size destSize, int destStride);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_ResizeSuper_16u_C4R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus ResizeSuper_16u_C4R(nint sourceBuffer, Int32Size sourceSize, int sourceStride, nint destBuffer, Int32Size destSize, int destStride);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_ResizeLinear_8u_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus ResizeLinear_8u_C1R(nint sourceBuffer, Int32Size sourceSize, int sourceStride, nint destBuffer, Int32Size destSize, int destStride);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_ResizeNearest_8u_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus ResizeNearest_8u_C1R(nint sourceBuffer, Int32Size sourceSize, int sourceStride, nint destBuffer, Int32Size destSize, int destStride);

    /// <summary>
    /// coeffs is a rectangular double array and borderValue a one-dimensional one; both are handed
    /// to the native call as arrays.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_WarpAffineLinear_8u_C1R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus WarpAffineLinear_8u_C1R(nint pSrc, Int32Size srcSize, int srcStep, nint pDst, Int32Size dstSize, int dstStep, Int32Point dstRoiOffset, Int32Size dstRoiSize, double[,] coeffs, IppiBorderType borderType, double[] borderValue);

    /// <summary>
    /// The perspective warps take a source rectangle, a destination size, and a separate
    /// destination offset and size; smoothEdge is marshalled as a 4-byte BOOL.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_WarpPerspectiveLinear_8u_C4R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus WarpPerspectiveLinear_8u_C4R(nint pSrc, Int32Size srcSize, int srcStep, Int32Rect srcRoi, nint pDst, Int32Size dstSize, int dstStep, Int32Point dstRoiOffset, Int32Size dstRoiSize, double[,] coeffs, bool smoothEdge);

    [DllImport(CalretecLibrary, EntryPoint = "IPP_WarpPerspectiveLinear_32f_C4R", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus WarpPerspectiveLinear_32f_C4R(nint pSrc, Int32Size srcSize, int srcStep, Int32Rect srcRoi, nint pDst, Int32Size dstSize, int dstStep, Int32Point dstRoiOffset, Int32Size dstRoiSize, double[,] coeffs, bool smoothEdge);

    /// <summary>
    /// Takes the source rectangle by value, and the quad and coeffs double arrays.
    /// </summary>
    [DllImport(CalretecLibrary, EntryPoint = "IPP_GetPerspectiveTransform", CallingConvention = CallingConvention.StdCall)]
    public static extern IppStatus GetPerspectiveTransform(Int32Rect srcRoi, double[,] quad, double[,] coeffs);

    /// <summary>
    /// The vector function handles one flat run of floats, so the region is processed one row at a
    /// time. A region of height 0 makes no native call and reports success.
    /// </summary>
    public static IppStatus Powx_32f_C1R_A11(nint pA, int aStep, float b, nint pDst, int dstStep, Int32Rect roiRect)
    {
        // Row by row over the vector function.
        for (int y = 0; y < roiRect.Height; y++)
        {
            // Each row starts at the region's corner plus y whole steps. With aStep 1024, X = 2, Y
            // = 1 and y = 1, the source row begins at pA + 1024 + 8 + 1024. Width counts floats,
            // not bytes.
            IppStatus status = ippsPowx_32f_A11(At(pA, aStep, roiRect, 4) + y * aStep, b, At(pDst, dstStep, roiRect, 4) + y * dstStep, roiRect.Width);
            // Stops at the first failing row and returns its status; rows already processed keep
            // their new values.
            if (status != IppStatus.ippStsNoErr)
                return status;
        }
        // Reached only when every row returned ippStsNoErr.
        return IppStatus.ippStsNoErr;
    }

    /// <summary>
    /// The suffix picks which IPP accuracy variant the call is bound to; each of the three wrappers
    /// drives its own variant.
    /// </summary>
    [DllImport(IppvmLibrary, EntryPoint = "ippsPowx_32f_A11")]
    private static extern IppStatus ippsPowx_32f_A11(nint pSrc1, float constValue, nint pDst, int len);
    /// <summary>
    /// Same row loop as Powx_32f_C1R_A11, bound to the A21 variant.
    /// </summary>
    public static IppStatus Powx_32f_C1R_A21(nint pA, int aStep, float b, nint pDst, int dstStep, Int32Rect roiRect)
    {
        // Row by row over the vector function.
        for (int y = 0; y < roiRect.Height; y++)
        {
            // The row pointer is built from the region corner plus y steps, as in the A11 wrapper.
            IppStatus status = ippsPowx_32f_A21(At(pA, aStep, roiRect, 4) + y * aStep, b, At(pDst, dstStep, roiRect, 4) + y * dstStep, roiRect.Width);
            if (status != IppStatus.ippStsNoErr)
                return status;
        }
        return IppStatus.ippStsNoErr;
    }

    [DllImport(IppvmLibrary, EntryPoint = "ippsPowx_32f_A21")]
    private static extern IppStatus ippsPowx_32f_A21(nint pSrc1, float constValue, nint pDst, int len);
    /// <summary>
    /// Same row loop again, bound to the A24 variant.
    /// </summary>
    public static IppStatus Powx_32f_C1R_A24(nint pA, int aStep, float b, nint pDst, int dstStep, Int32Rect roiRect)
    {
        // Row by row over the vector function.
        for (int y = 0; y < roiRect.Height; y++)
        {
            // Each row is processed separately, so the steps may include padding beyond the
            // region's width.
            IppStatus status = ippsPowx_32f_A24(At(pA, aStep, roiRect, 4) + y * aStep, b, At(pDst, dstStep, roiRect, 4) + y * dstStep, roiRect.Width);
            if (status != IppStatus.ippStsNoErr)
                return status;
        }
        return IppStatus.ippStsNoErr;
    }

    [DllImport(IppvmLibrary, EntryPoint = "ippsPowx_32f_A24")]
    private static extern IppStatus ippsPowx_32f_A24(nint pSrc1, float constValue, nint pDst, int len);

    /// <summary>
    /// The private IPP externs from here on take the already offset pointers and the IppiSize built
    /// by Size; they are reached only through the public wrappers above.
    /// </summary>
    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C1R")]
    private static extern IppStatus ippiCopy_8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C3R")]
    private static extern IppStatus ippiCopy_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C4R")]
    private static extern IppStatus ippiCopy_8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C1C3R")]
    private static extern IppStatus ippiCopy_8u_C1C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C1C4R")]
    private static extern IppStatus ippiCopy_8u_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C3C1R")]
    private static extern IppStatus ippiCopy_8u_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C4C1R")]
    private static extern IppStatus ippiCopy_8u_C4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_AC4C3R")]
    private static extern IppStatus ippiCopy_8u_AC4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C3AC4R")]
    private static extern IppStatus ippiCopy_8u_C3AC4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C3CR")]
    private static extern IppStatus ippiCopy_8u_C3CR(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C4CR")]
    private static extern IppStatus ippiCopy_8u_C4CR(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C1R")]
    private static extern IppStatus ippiCopy_16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C3R")]
    private static extern IppStatus ippiCopy_16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C4R")]
    private static extern IppStatus ippiCopy_16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C1C3R")]
    private static extern IppStatus ippiCopy_16u_C1C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C1C4R")]
    private static extern IppStatus ippiCopy_16u_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C3C1R")]
    private static extern IppStatus ippiCopy_16u_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C4C1R")]
    private static extern IppStatus ippiCopy_16u_C4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_AC4C3R")]
    private static extern IppStatus ippiCopy_16u_AC4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C3AC4R")]
    private static extern IppStatus ippiCopy_16u_C3AC4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C3CR")]
    private static extern IppStatus ippiCopy_16u_C3CR(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_16u_C4CR")]
    private static extern IppStatus ippiCopy_16u_C4CR(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C1R")]
    private static extern IppStatus ippiCopy_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C3R")]
    private static extern IppStatus ippiCopy_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C4R")]
    private static extern IppStatus ippiCopy_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C1C3R")]
    private static extern IppStatus ippiCopy_32f_C1C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C1C4R")]
    private static extern IppStatus ippiCopy_32f_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C3C1R")]
    private static extern IppStatus ippiCopy_32f_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C4C1R")]
    private static extern IppStatus ippiCopy_32f_C4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_AC4C3R")]
    private static extern IppStatus ippiCopy_32f_AC4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C3AC4R")]
    private static extern IppStatus ippiCopy_32f_C3AC4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C3CR")]
    private static extern IppStatus ippiCopy_32f_C3CR(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C4CR")]
    private static extern IppStatus ippiCopy_32f_C4CR(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    /// <summary>
    /// The planar externs take nint arrays, marshalled as a C array of pointers, one per plane.
    /// </summary>
    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_C3P3R")]
    private static extern IppStatus ippiCopy_8u_C3P3R(nint pSrc, int srcStep, nint[] pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_8u_P3C3R")]
    private static extern IppStatus ippiCopy_8u_P3C3R(nint[] pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_C4P4R")]
    private static extern IppStatus ippiCopy_32f_C4P4R(nint pSrc, int srcStep, nint[] pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiCopy_32f_P4C4R")]
    private static extern IppStatus ippiCopy_32f_P4C4R(nint[] pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_8u16u_C1R")]
    private static extern IppStatus ippiScale_8u16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_8u32f_C1R")]
    private static extern IppStatus ippiScale_8u32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_16u8u_C1R")]
    private static extern IppStatus ippiScale_16u8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppHintAlgorithm hint);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_32f8u_C1R")]
    private static extern IppStatus ippiScale_32f8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_16u32f_C1R")]
    private static extern IppStatus ippiScale_16u32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_32f16u_C1R")]
    private static extern IppStatus ippiScale_32f16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_8u16u_C3R")]
    private static extern IppStatus ippiScale_8u16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_8u32f_C3R")]
    private static extern IppStatus ippiScale_8u32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_16u8u_C3R")]
    private static extern IppStatus ippiScale_16u8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppHintAlgorithm hint);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_32f8u_C3R")]
    private static extern IppStatus ippiScale_32f8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_16u32f_C3R")]
    private static extern IppStatus ippiScale_16u32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_32f16u_C3R")]
    private static extern IppStatus ippiScale_32f16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_8u16u_C4R")]
    private static extern IppStatus ippiScale_8u16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_8u32f_C4R")]
    private static extern IppStatus ippiScale_8u32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_16u8u_C4R")]
    private static extern IppStatus ippiScale_16u8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppHintAlgorithm hint);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_32f8u_C4R")]
    private static extern IppStatus ippiScale_32f8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_16u32f_C4R")]
    private static extern IppStatus ippiScale_16u32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_32f16u_C4R")]
    private static extern IppStatus ippiScale_32f16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppiLibrary, EntryPoint = "ippiScale_16u8u_C4C1R")]
    private static extern IppStatus ippiScale_16u8u_C4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppHintAlgorithm hint);

    /// <summary>
    /// The Set externs take the fill value first, ahead of the destination pointer.
    /// </summary>
    [DllImport(IppiLibrary, EntryPoint = "ippiSet_8u_C1R")]
    private static extern IppStatus ippiSet_8u_C1R(byte value, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiSet_32f_C1R")]
    private static extern IppStatus ippiSet_32f_C1R(float value, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiSet_8u_C4CR")]
    private static extern IppStatus ippiSet_8u_C4CR(byte value, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiSet_16u_C4CR")]
    private static extern IppStatus ippiSet_16u_C4CR(ushort value, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiSet_32f_C4CR")]
    private static extern IppStatus ippiSet_32f_C4CR(float value, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_8u_C1R")]
    private static extern IppStatus ippiMirror_8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_8u_C1IR")]
    private static extern IppStatus ippiMirror_8u_C1IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_8u_C1R")]
    private static extern IppStatus ippiTranspose_8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_8u_C3R")]
    private static extern IppStatus ippiMirror_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_8u_C3IR")]
    private static extern IppStatus ippiMirror_8u_C3IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_8u_C3R")]
    private static extern IppStatus ippiTranspose_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_8u_C4R")]
    private static extern IppStatus ippiMirror_8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_8u_C4IR")]
    private static extern IppStatus ippiMirror_8u_C4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_8u_C4R")]
    private static extern IppStatus ippiTranspose_8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_8u_C3R")]
    private static extern IppStatus ippiSwapChannels_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_8u_C3IR")]
    private static extern IppStatus ippiSwapChannels_8u_C3IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_8u_C4R")]
    private static extern IppStatus ippiSwapChannels_8u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_8u_C4IR")]
    private static extern IppStatus ippiSwapChannels_8u_C4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_8u_C3C4R")]
    private static extern IppStatus ippiSwapChannels_8u_C3C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder, byte val);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_8u_C4C3R")]
    private static extern IppStatus ippiSwapChannels_8u_C4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_16u_C1R")]
    private static extern IppStatus ippiMirror_16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_16u_C1IR")]
    private static extern IppStatus ippiMirror_16u_C1IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_16u_C1R")]
    private static extern IppStatus ippiTranspose_16u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_16u_C3R")]
    private static extern IppStatus ippiMirror_16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_16u_C3IR")]
    private static extern IppStatus ippiMirror_16u_C3IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_16u_C3R")]
    private static extern IppStatus ippiTranspose_16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_16u_C4R")]
    private static extern IppStatus ippiMirror_16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_16u_C4IR")]
    private static extern IppStatus ippiMirror_16u_C4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_16u_C4R")]
    private static extern IppStatus ippiTranspose_16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_16u_C3R")]
    private static extern IppStatus ippiSwapChannels_16u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_16u_C3IR")]
    private static extern IppStatus ippiSwapChannels_16u_C3IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_16u_C4R")]
    private static extern IppStatus ippiSwapChannels_16u_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_16u_C4IR")]
    private static extern IppStatus ippiSwapChannels_16u_C4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_16u_C3C4R")]
    private static extern IppStatus ippiSwapChannels_16u_C3C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder, ushort val);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_16u_C4C3R")]
    private static extern IppStatus ippiSwapChannels_16u_C4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_32f_C1R")]
    private static extern IppStatus ippiMirror_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_32f_C1IR")]
    private static extern IppStatus ippiMirror_32f_C1IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_32f_C1R")]
    private static extern IppStatus ippiTranspose_32f_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_32f_C3R")]
    private static extern IppStatus ippiMirror_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_32f_C3IR")]
    private static extern IppStatus ippiMirror_32f_C3IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_32f_C3R")]
    private static extern IppStatus ippiTranspose_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_32f_C4R")]
    private static extern IppStatus ippiMirror_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiMirror_32f_C4IR")]
    private static extern IppStatus ippiMirror_32f_C4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, IppiAxis flip);

    [DllImport(IppiLibrary, EntryPoint = "ippiTranspose_32f_C4R")]
    private static extern IppStatus ippiTranspose_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_32f_C3R")]
    private static extern IppStatus ippiSwapChannels_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_32f_C3IR")]
    private static extern IppStatus ippiSwapChannels_32f_C3IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_32f_C4R")]
    private static extern IppStatus ippiSwapChannels_32f_C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_32f_C4IR")]
    private static extern IppStatus ippiSwapChannels_32f_C4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_32f_C3C4R")]
    private static extern IppStatus ippiSwapChannels_32f_C3C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder, float val);

    [DllImport(IppiLibrary, EntryPoint = "ippiSwapChannels_32f_C4C3R")]
    private static extern IppStatus ippiSwapChannels_32f_C4C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int[] dstOrder);

    [DllImport(IppiLibrary, EntryPoint = "ippiAlphaPremul_8u_AC4IR")]
    private static extern IppStatus ippiAlphaPremul_8u_AC4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiAlphaPremul_16u_AC4IR")]
    private static extern IppStatus ippiAlphaPremul_16u_AC4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize);

    /// <summary>
    /// The gamma and color conversion functions live in ippcc.dll, not ippi.dll.
    /// </summary>
    [DllImport(IppccLibrary, EntryPoint = "ippiGammaFwd_16u_AC4IR")]
    private static extern IppStatus ippiGammaFwd_16u_AC4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiGammaInv_16u_AC4IR")]
    private static extern IppStatus ippiGammaInv_16u_AC4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiGammaFwd_32f_AC4IR")]
    private static extern IppStatus ippiGammaFwd_32f_AC4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppccLibrary, EntryPoint = "ippiGammaInv_32f_AC4IR")]
    private static extern IppStatus ippiGammaInv_32f_AC4IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, float vMin, float vMax);

    [DllImport(IppccLibrary, EntryPoint = "ippiRGBToGray_32f_AC4C1R")]
    private static extern IppStatus ippiRGBToGray_32f_AC4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiRGBToGray_32f_C3C1R")]
    private static extern IppStatus ippiRGBToGray_32f_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiRGBToGray_8u_AC4C1R")]
    private static extern IppStatus ippiRGBToGray_8u_AC4C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiRGBToGray_8u_C3C1R")]
    private static extern IppStatus ippiRGBToGray_8u_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiRGBToLab_32f_C3R")]
    private static extern IppStatus ippiRGBToLab_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiRGBToLab_8u_C3R")]
    private static extern IppStatus ippiRGBToLab_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiLabToRGB_32f_C3R")]
    private static extern IppStatus ippiLabToRGB_32f_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiLabToRGB_8u_C3R")]
    private static extern IppStatus ippiLabToRGB_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiRGBToYCbCr_8u_C3R")]
    private static extern IppStatus ippiRGBToYCbCr_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiRGBToYUV_8u_C3R")]
    private static extern IppStatus ippiRGBToYUV_8u_C3R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppccLibrary, EntryPoint = "ippiColorToGray_8u_C3C1R")]
    private static extern IppStatus ippiColorToGray_8u_C3C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float[] coeffs);

    [DllImport(IppccLibrary, EntryPoint = "ippiGrayToRGB_8u_C1C4R")]
    private static extern IppStatus ippiGrayToRGB_8u_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, byte aval);

    [DllImport(IppccLibrary, EntryPoint = "ippiGrayToRGB_32f_C1C4R")]
    private static extern IppStatus ippiGrayToRGB_32f_C1C4R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, float aval);

    [DllImport(IppccLibrary, EntryPoint = "ippiColorTwist_32f_C3IR")]
    private static extern IppStatus ippiColorTwist_32f_C3IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, float[] twist);

    [DllImport(IppiLibrary, EntryPoint = "ippiAdd_32f_C4IR")]
    private static extern IppStatus ippiAdd_32f_C4IR(nint pSrc, int srcStep, nint pSrcDst, int srcDstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiSub_32f_C4IR")]
    private static extern IppStatus ippiSub_32f_C4IR(nint pSrc, int srcStep, nint pSrcDst, int srcDstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiAdd_32f_C4R")]
    private static extern IppStatus ippiAdd_32f_C4R(nint pSrc1, int src1Step, nint pSrc2, int src2Step, nint pDst, int dstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMulC_32f_AC4IR")]
    private static extern IppStatus ippiMulC_32f_AC4IR(float[] value, nint pSrcDst, int srcDstStep, IppiSize roiSize);

    [DllImport(IppiLibrary, EntryPoint = "ippiMulC_32f_C4IR")]
    private static extern IppStatus ippiMulC_32f_C4IR(float[] value, nint pSrcDst, int srcDstStep, IppiSize roiSize);

    /// <summary>
    /// The seed is declared by reference so the native call can update it.
    /// </summary>
    [DllImport(IppiLibrary, EntryPoint = "ippiAddRandGauss_32f_C3IR")]
    private static extern IppStatus ippiAddRandGauss_32f_C3IR(nint pSrcDst, int srcDstStep, IppiSize roiSize, float mean, float stDev, ref uint seed);

    [DllImport(IppiLibrary, EntryPoint = "ippiReduceBits_32f8u_C1R")]
    private static extern IppStatus ippiReduceBits_32f8u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, IppiSize roiSize, int noise, IppiDitherType dtype, int levels);

    /// <summary>
    /// Mean and standard deviation are bound from ippcv.dll and come back through two out doubles.
    /// </summary>
    [DllImport(IppcvLibrary, EntryPoint = "ippiMean_StdDev_8u_C3CMR")]
    private static extern IppStatus ippiMean_StdDev_8u_C3CMR(nint pSrc, int srcStep, nint pMask, int maskStep, IppiSize roiSize, int coi, out double mean, out double stdDev);

    /// <summary>
    /// The binary conversions take a bit offset next to the byte step, because 1-bit images do not
    /// start on byte boundaries.
    /// </summary>
    [DllImport(IppiLibrary, EntryPoint = "ippiGrayToBin_8u1u_C1R")]
    private static extern IppStatus ippiGrayToBin_8u1u_C1R(nint pSrc, int srcStep, nint pDst, int dstStep, int dstBitOffset, IppiSize roiSize, byte threshold);

    [DllImport(IppiLibrary, EntryPoint = "ippiBinToGray_1u8u_C1R")]
    private static extern IppStatus ippiBinToGray_1u8u_C1R(nint pSrc, int srcStep, int srcBitOffset, nint pDst, int dstStep, IppiSize roiSize, byte val0, byte val1);
}
