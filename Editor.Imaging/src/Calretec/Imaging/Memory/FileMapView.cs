/*
 * Holds a mapped view of a file mapping, with the offset and byte count it was mapped at. Only an
 * explicit Dispose releases the view handle, and it is cleared afterwards so that a second Dispose
 * does nothing.
 */
using Calretec.Imaging.SafeHandles;
namespace Calretec.Imaging.Memory;
public sealed class FileMapView : IDisposable
{
    internal FileMapView(SafeFileMapViewHandle safeFileMapViewHandle, ulong offset, ulong count)
    {
        SafeFileMapViewHandle = safeFileMapViewHandle;
        Offset = offset;
        Count = count;
    }
    ~FileMapView()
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
    void Dispose(bool disposing)
    {
        // The finalizer path leaves the handle alone and does not release it.
        if (!disposing || SafeFileMapViewHandle == null)
            return;
        SafeFileMapViewHandle.Dispose();
        SafeFileMapViewHandle = null;
    }
    public ulong Offset { get; set; }
    public ulong Count { get; set; }
    public SafeFileMapViewHandle SafeFileMapViewHandle { get; private set; }
}
