/*
 * Holds the same patch-matching state as ImageOperations, but for MaskedImageNew. The per-pixel
 * field sits in an AlignedMemoryBuffer sized to the source's pixel dimensions, and the patch is
 * split around its center pixel.
 */
using System;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.ContentAware.Optimizer;

internal sealed partial class ImageOperationsNew
{
	private struct FieldEntry
	{
		internal FieldPoint Position;

		internal int Distance;
	}

	public MaskedImageNew Source;

	public readonly MaskedImageNew Target;

	private readonly int halfPatchBefore;

	private readonly int halfPatchAfter;

	private readonly int patchSize;

	private AlignedMemoryBuffer fieldBuffer;

	private int fieldStride;

	private readonly Random random = new Random();

	private static readonly double[] similarity = CreateSimilarityTable();

	internal ImageOperationsNew(MaskedImageNew sourceImage, MaskedImageNew maskedImage, int patchSize)
	{
		Source = sourceImage;
		Target = maskedImage;
		this.patchSize = patchSize;
		// For example, a patch size of 5 gives 2 before and 2 after, and a size of 4 gives 1
		// before and 2 after. For any positive size, before plus after plus one equals patchSize.
		halfPatchBefore = (patchSize - 1) / 2;
		halfPatchAfter = patchSize / 2;
		fieldBuffer = new AlignedMemoryBuffer(sourceImage.PixelWidth, sourceImage.PixelHeight, 12, 16, 1, 1);
		// The stride is copied once, so row offsets can be computed without going back to the
		// buffer each time.
		fieldStride = fieldBuffer.Stride;
	}
}
