namespace Calretec.Imaging.BitmapSources;

public partial class AlignedMemory
{
	/// <summary>
	/// Allocates size bytes aligned to alignment, not zeroed; release with Free.
	/// </summary>
	public static nint Malloc(nint size, nint alignment) => AlignedNative.Alloc(size, alignment);

	public static void Free(nint memory) => AlignedNative.Free(memory);
}
