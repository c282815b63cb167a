/*
 * Holds state for matching patches between a source and a target masked image: the patch size, one
 * FieldEntry per source pixel pairing a FieldPoint with a distance, a Random, and a similarity
 * table built once and shared by all instances.
 */
using System;

namespace Calretec.Imaging.ContentAware.Optimizer;

internal sealed partial class ImageOperations
{
	private struct FieldEntry
	{
		internal FieldPoint Position;

		internal int Distance;
	}

	public MaskedImage Source;

	public readonly MaskedImage Target;

	private readonly FieldEntry[,] field;

	private readonly int patchSize;

	private readonly Random random = new Random();

	private static readonly double[] similarity = CreateSimilarityTable();

	internal ImageOperations(MaskedImage sourceImage, MaskedImage maskedImage, int patchSize)
	{
		Source = sourceImage;
		Target = maskedImage;
		this.patchSize = patchSize;
		field = new FieldEntry[sourceImage.Width, sourceImage.Height];
	}
}
