/*
 * Creates a native codec handle when constructed, attempts to set one 4-byte option on it, and
 * starts position at zero.
 */
using System;
using System.Runtime.CompilerServices;

namespace Calretec.Imaging.Codecs.Helpers.Native;

internal sealed partial class NativeSession : IDisposable
{
	private IntPtr handle;

	private bool disposed;

	private ulong position;

	public unsafe NativeSession()
	{
		handle = NativeCodec.Create(0u, IntPtr.Zero, IntPtr.Zero);
		// Any exception from SetOption is swallowed, so construction succeeds even when the option
		// is not applied.
		try
		{
			uint option = 2u;
			NativeCodec.SetOption(handle, 0, &option, 4u);
		}
		catch
		{
		}
		disposed = false;
		position = 0uL;
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
