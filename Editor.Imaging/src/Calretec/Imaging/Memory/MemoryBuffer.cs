/*
 * Buffer on the unmanaged heap, sized in bytes only. Its address and size are read through getters
 * that throw once the buffer is disposed.
 */
using System.Runtime.InteropServices;
namespace Calretec.Imaging.Memory;
public class MemoryBuffer : BitmapBufferBase
{
    public MemoryBuffer(int bufferSize)
    {
        _buffer = Marshal.AllocHGlobal(bufferSize);
        _bufferSize = bufferSize;
    }
    protected override void DisposeUnmanagedResources()
    {
        Marshal.FreeHGlobal(_buffer);
        base.DisposeUnmanagedResources();
    }
    protected nint _buffer;
    protected int _bufferSize;
    /// <summary>
    /// Overrides the base getters with fields of its own, so Initialize is not needed to expose the
    /// address and size here.
    /// </summary>
    public override nint Buffer
    {
        get
        {
            ThrowIfDisposed();
            return _buffer;
        }
    }
    public override int BufferSize
    {
        get
        {
            ThrowIfDisposed();
            return _bufferSize;
        }
    }
}
