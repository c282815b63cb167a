/*
 * Binds AVX routines in the native Calretec.2.dll that adjust or convert raw pixel buffers in
 * place or between buffers, and declares small value types for adjustment masks. Every pointer
 * passed must stay pinned for the whole call because the native side reads and writes it directly.
 */
using System.Runtime.InteropServices;

namespace Calretec.Imaging;

public static unsafe class AVX
{
    [DllImport("Calretec.2.dll", EntryPoint = "VerifyAVXSupport", CallingConvention = CallingConvention.StdCall)]
    internal static extern bool VerifyAvxSupport();

    [DllImport("Calretec.2.dll", EntryPoint = "Adjust_Rgba128F_AVX", CallingConvention = CallingConvention.StdCall)]
    internal static extern void AdjustRgba128F(byte* bmp, int scanWidth, int scanTop, int scanBottom, float bFactor, float gFactor, float rFactor, float aFactor);

    [DllImport("Calretec.2.dll", EntryPoint = "MatrixMultAVX", CallingConvention = CallingConvention.StdCall)]
    internal static extern bool MatrixMult(byte* pInput, int gWidth, int gHeight, int gStride, float* colorMatrix);

    [DllImport("Calretec.2.dll", EntryPoint = "Rgba128F_To_Bgra32_AVX", CallingConvention = CallingConvention.StdCall)]
    internal static extern void Rgba128FToBgra32(int width, int height, byte* source, int sourceStride, byte* destination, int destinationStride);
}

public struct AdjustParameter
{
    public float BaseValue;

    public nint MaskBuffer;

    public int MaskStride;

    public float MaskMinValue;

    public float MaskMaxValue;
}

public enum AdjustmentsMaskCombineMode
{
    Union,
    Intersect,
    /// <summary>
    /// Exclude is pinned at 3, so no member has the value 2 and New becomes 4.
    /// </summary>
    Exclude = 3,
    New
}
