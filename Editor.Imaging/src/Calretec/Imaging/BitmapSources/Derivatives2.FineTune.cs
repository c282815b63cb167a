/*
 * Runs a second pass of the native fine-tune over a 4-channel float output. FineTuneSSE pins the
 * caller's select kernels and remap tables and this object's two stage-weight arrays. It passes
 * them, together with the derivative buffers and mSmallBuffer, to SSE.MaximizerFineTune_32f_C4R,
 * and unpins them afterwards. Those buffers must already have been built; this method does not
 * create them.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Calretec.Imaging.BitmapSources;

public partial class Derivatives2
{
	/// <summary>
	/// The single-channel base intensity built by XMImageCalcBuffers (its pBaseIntensity).
	/// </summary>
	internal IppImage BaseIntensity => mSrcDeriv2!;

	/// <summary>
	/// Second SolneVo pass over the convolved output: refines it from the derivative buffers, the
	/// 5-tap select kernels and the two stage weight tables.
	/// </summary>
	public void FineTuneSSE(int sizeX, int sizeY, IntPtr srcBuffer, int srcStride,
		Int32Rect dstRect, IntPtr dstBuffer, int dstStride,
		float[] selectKernelX, float[] selectKernelY, int radius, int srcX, int srcY,
		float scaleX, float scaleY, int[] remapX, int[] remapY)
	{
		Int32Rect srcRect = new Int32Rect(srcX, srcY, sizeX, sizeY);
		// Packs the four border widths into one word, one byte each: left in bits 0-7, top in
		// 8-15, right in 16-23 and bottom in 24-31. For example, borders of 2 on every side give
		// 0x02020202, so each width has to fit in a byte.
		uint border = (uint)(BorderInMem.Left | (BorderInMem.Top << 8) | (BorderInMem.Right << 16) | (BorderInMem.Bottom << 24));
		// Pinning stops the garbage collector from moving these arrays while native code reads
		// them through raw addresses, and finally frees every handle even if the native call
		// throws.
		GCHandle hKerX = GCHandle.Alloc(selectKernelX, GCHandleType.Pinned);
		GCHandle hKerY = GCHandle.Alloc(selectKernelY, GCHandleType.Pinned);
		GCHandle hRemapX = GCHandle.Alloc(remapX, GCHandleType.Pinned);
		GCHandle hRemapY = GCHandle.Alloc(remapY, GCHandleType.Pinned);
		GCHandle hDiff = GCHandle.Alloc(mFirstStageWeights, GCHandleType.Pinned);
		GCHandle hCenter = GCHandle.Alloc(mSecondStageWeights, GCHandleType.Pinned);
		try
		{
			// Only the first table's length is passed, as the weight count.
			SSE.MaximizerFineTune_32f_C4R(srcBuffer, srcStride, ref srcRect,
				dstBuffer, dstStride, ref dstRect,
				border,
				mSrcDeriv2!.Buffer, mSmallBuffer!.Buffer, SmallBufferStride,
				hRemapX.AddrOfPinnedObject(), hRemapY.AddrOfPinnedObject(), scaleX, scaleY,
				hKerX.AddrOfPinnedObject(), hKerY.AddrOfPinnedObject(), radius,
				hDiff.AddrOfPinnedObject(), hCenter.AddrOfPinnedObject(), mFirstStageWeights.Length,
				mSrcUx!.Buffer, mSrcUy!.Buffer,
				mSrcUxx!.Buffer, mSrcUyy!.Buffer,
				mSrcUxy!.Buffer, mSrcDeriv1!.Buffer, BigBufferStride);
		}
		finally
		{
			hKerX.Free();
			hKerY.Free();
			hRemapX.Free();
			hRemapY.Free();
			hDiff.Free();
			hCenter.Free();
		}
	}
}
