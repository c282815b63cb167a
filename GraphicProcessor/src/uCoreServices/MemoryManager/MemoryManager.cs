using System.Runtime.InteropServices;

namespace uCoreServices.MemoryManager;

/// <summary>
/// Allocator of unmanaged pixel buffers. The tag names the owner of a buffer for the caller's
/// bookkeeping.
/// </summary>
public sealed class MemoryManager
{
	public static readonly MemoryManager MManager = new();

	public unsafe nint Alloc(int size, string tag) => (nint)NativeMemory.Alloc((nuint)size);

	public unsafe void Free(nint ptr, int size, string tag) => NativeMemory.Free((void*)ptr);
}
