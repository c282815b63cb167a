/*
 * Owns one zero-filled, aligned native block as a SafeHandle and reports its size to the GC as
 * memory pressure. It also keeps static totals of live blocks and bytes, which ReleaseHandle
 * undoes when the handle is freed.
 */
using Microsoft.Win32.SafeHandles;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources;

public partial class AlignedMemory : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
{
	private bool _addTrace;

	private static long s_totalBytes;

	private static int s_count;

	private static int s_nextId;

	private int _id;

	private int _byteLength;

	public AlignedMemory(int cb, int alignment = 16, bool addTrace = false) : base(ownsHandle: true)
	{
		if (cb <= 0)
		{
			throw new ArgumentOutOfRangeException($"Cannot allocate an aligned block with size {cb}. Size must be > 0.");
		}

		nint buffer = AlignedNative.Alloc(cb, alignment);
		if (buffer == IntPtr.Zero)
		{
			throw new OutOfMemoryException($"Cannot allocate {cb} bytes of memory with alignment {alignment} bytes.");
		}

		GC.AddMemoryPressure(cb);

		SetHandle(buffer);
		MemoryUtil.ZeroMemory(buffer, cb);
		ByteLength = cb;

		s_count++;
		s_totalBytes += ByteLength;

		// Ids start at 1, because the counter is incremented before being stored.
		_id = s_nextId = s_nextId + 1;
		_addTrace = addTrace;
	}

	public int ByteLength
	{
		get => _byteLength;
		set => _byteLength = value;
	}

	protected override bool ReleaseHandle()
	{
		s_count--;
		s_totalBytes -= ByteLength;

		AlignedNative.Free(handle);
		GC.RemoveMemoryPressure(ByteLength);
		return true;
	}

	public override string ToString()
	{
		// Divides by 1,048,576 to show mebibytes, e.g. 25920 bytes prints as 0.02 MB.
		return $"AlignedBuffer of {(double)ByteLength / 1_048_576:0.##} MB";
	}
}
