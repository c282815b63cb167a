using System.Runtime.InteropServices;

namespace Calretec.Imaging;

/// <summary>
/// Aligned native memory: R(size, alignment) allocates, R(pointer, size) zeroes, esw(pointer)
/// frees what R allocated.
/// </summary>
internal static unsafe class C
{
	public static nint R(nint size, nint alignment)
	{
		return (nint)NativeMemory.AlignedAlloc((nuint)size, (nuint)alignment);
	}

	public static void R(nint memory, nuint size)
	{
		NativeMemory.Clear((void*)memory, size);
	}

	public static void esw(nint memory)
	{
		NativeMemory.AlignedFree((void*)memory);
	}
}
