using System;

namespace Calretec.Imaging.Codecs.Helpers.Native;

internal sealed partial class NativeSession
{
	~NativeSession()
	{
		Dispose(false);
	}

	/// <summary>
	/// Releases the native handle once; position is reset with it.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (disposed)
		{
			return;
		}
		if (handle != IntPtr.Zero)
		{
			NativeCodec.Destroy(handle);
			handle = IntPtr.Zero;
		}
		position = 0uL;
		disposed = true;
	}
}
