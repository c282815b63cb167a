using System;
using System.Runtime.InteropServices;

namespace Calretec.Imaging.Codecs.Helpers.Native;

/// <summary>
/// Binding of the native codec NativeSession drives. The project holds neither the library nor
/// its name, so the library is named after this class; the entry points take the forms
/// NativeSession calls them in.
/// </summary>
internal static unsafe class NativeCodec
{
	private const string Library = "NativeCodec";

	[DllImport(Library, EntryPoint = "Create")]
	internal static extern IntPtr Create(uint flags, IntPtr allocator, IntPtr opaque);

	[DllImport(Library, EntryPoint = "SetOption")]
	internal static extern int SetOption(IntPtr handle, int option, void* value, uint size);

	[DllImport(Library, EntryPoint = "Destroy")]
	internal static extern void Destroy(IntPtr handle);
}
