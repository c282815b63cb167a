using System.Runtime.InteropServices;

namespace Calretec.Imaging;

/// <summary>
/// Aligned native memory: Alloc(size, alignment) allocates, Clear(pointer, size) zeroes,
/// Free(pointer) frees what Alloc allocated.
/// </summary>
internal static unsafe class AlignedNative
{
	public static nint Alloc(nint size, nint alignment)
	{
		return (nint)NativeMemory.AlignedAlloc((nuint)size, (nuint)alignment);
	}

	public static void Clear(nint memory, nuint size)
	{
		NativeMemory.Clear((void*)memory, size);
	}

	public static void Free(nint memory)
	{
		NativeMemory.AlignedFree((void*)memory);
	}
}
