/*
 * Base for unmanaged pixel buffers: it holds the start address, size and stride, and runs a
 * two-stage disposal. Derived classes allocate memory, then call Initialize with the usable
 * address. They release memory by overriding the two disposal hooks, which Dispose and the
 * finalizer call in a fixed order.
 */
namespace Calretec.Imaging.Memory;
public class BitmapBufferBase : IBitmapBuffer, IDisposable
{
    protected BitmapBufferBase()
    {

    }
    /// <summary>
    /// Set by MemoryManager.Alloc to the manager that tracks this buffer.
    /// </summary>
    internal MemoryManager MemoryManager { get; set; }
    public event EventHandler Disposed;
    ~BitmapBufferBase()
    {
        Dispose(false);
    }
    public void Dispose()
    {
        try
        {
            Dispose(true);
        }
        finally
        {
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Unmanaged resources are released first on both the finalizer and the explicit path. Managed
    /// resources, the IsDisposed flag and the Disposed event follow only when called from
    /// Dispose().
    /// </summary>
    void Dispose(bool disposing)
    {
        if (IsDisposed)
            return;
        DisposeUnmanagedResources();
        // IsDisposing stops a nested Dispose call during DisposeManagedResources from running the
        // managed stage twice.
        if (!disposing || IsDisposing)
        {
            return;
        }
        SetDisposing(true);
        try
        {
            DisposeManagedResources();
        }
        finally
        {
            // Runs even if a managed release throws, so the object still ends up marked as
            // disposed and listeners are told.
            SetDisposing(false);
            SetDisposed(true);
            if (Disposed is not null)
                Disposed(this, EventArgs.Empty);
        }
    }
    protected virtual void DisposeUnmanagedResources()
    {
    }
    protected virtual void DisposeManagedResources()
    {
    }
    protected void ThrowIfDisposed()
    {
        if (IsDisposed)
            throw new ObjectDisposedException(GetType().Name);
    }
    protected void ThrowIfDisposed(string message)
    {
        if (IsDisposed)
            throw new ObjectDisposedException(GetType().Name, message);
    }
    public bool IsDisposing { get; private set; }
    void SetDisposing(bool value) { IsDisposing = value; }
    public bool IsDisposed { get; private set; }
    void SetDisposed(bool value) { IsDisposed = value; }
    public virtual nint Buffer => _buffer;
    public virtual int BufferSize => _bufferSize;
    public virtual int Stride => _stride;
    nint _buffer;
    int _bufferSize;
    int _stride;
    /// <summary>
    /// Called once by each derived constructor; it rejects a zero address and a size or stride
    /// below 1 before storing them.
    /// </summary>
    protected void Initialize(nint buffer, int bufferSize, int stride)
    {
        if (buffer == IntPtr.Zero)
            throw new ArgumentNullException(nameof(buffer));
        if (bufferSize < 1)
            throw new ArgumentOutOfRangeException(DebugMessages.BufferSize, DebugMessages.ArgumentOutOfRange);
        if (stride < 1)
            throw new ArgumentOutOfRangeException(DebugMessages.BufferStride, DebugMessages.ArgumentOutOfRange);
        _buffer = buffer;
        _bufferSize = bufferSize;
        _stride = stride;
    }
}
