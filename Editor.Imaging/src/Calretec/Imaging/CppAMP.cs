/*
 * Binds C++ AMP routines in Calretec.2.dll: a support probe, in-place float array math, an
 * in-place color matrix pass over pixels, and two convolutions that write from a source into a
 * separate destination. Pointer arguments must stay pinned for the whole call because native code
 * reads them directly.
 */
using System.Runtime.InteropServices;

namespace Calretec.Imaging;

public static class CppAMP
{
	/// <summary>
	/// Unlike the other bindings here, this one is public and returns an int rather than a bool.
	/// </summary>
	[DllImport("Calretec.2.dll", EntryPoint = "is_supported", CallingConvention = CallingConvention.StdCall)]
	public static extern int is_supported();

	[DllImport("Calretec.2.dll", EntryPoint = "square_array", CallingConvention = CallingConvention.StdCall)]
	internal static extern unsafe void SquareArray(float* arr, int arrayLength);

	[DllImport("Calretec.2.dll", EntryPoint = "pow_array", CallingConvention = CallingConvention.StdCall)]
	internal static extern unsafe void PowArray(float* arr, int arrayLength, float power);

	[DllImport("Calretec.2.dll", EntryPoint = "pow_array2", CallingConvention = CallingConvention.StdCall)]
	internal static extern unsafe void PowArray2(float* arr, int arrayLength, int power, float mul);

	[DllImport("Calretec.2.dll", EntryPoint = "AMP_MatrixMult", CallingConvention = CallingConvention.StdCall)]
	internal static extern unsafe bool MatrixMult(byte* pixels, int width, int height, int stride, float* colorMatrix);

	[DllImport("Calretec.2.dll", EntryPoint = "AMP_Convolution_Simple", CallingConvention = CallingConvention.StdCall)]
	internal static extern unsafe void ConvolutionSimple(byte* source, int sourceStride, byte* destination, int destinationStride, int width, int height, float* kernel, int kernelSize);

	/// <summary>
	/// It takes exactly the same arguments as ConvolutionSimple, so either can be called without
	/// changing the call site.
	/// </summary>
	[DllImport("Calretec.2.dll", EntryPoint = "AMP_Convolution_Tiled", CallingConvention = CallingConvention.StdCall)]
	internal static extern unsafe void ConvolutionTiled(byte* source, int sourceStride, byte* destination, int destinationStride, int width, int height, float* kernel, int kernelSize);
}
