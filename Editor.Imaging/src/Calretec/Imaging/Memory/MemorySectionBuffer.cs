/*
 * Pixel buffer placed in an unnamed file mapping instead of the unmanaged heap, so the section
 * handle can be handed to other code through Section. It maps one view over the whole section,
 * reports its size as GC memory pressure, and aligns the start address within the view as
 * BitmapBuffer does.
 */
namespace Calretec.Imaging.Memory;
public class MemorySectionBuffer : BitmapBufferBase
{
    nint _buffer;
    int _directMemoryPressureSize;
    MemoryMappedFile _memoryMappedFile;
    FileMapView _memoryMappedFileView;
    internal MemorySectionBuffer(int pixelWidth, int pixelHeight, int elementSize, int alignment = 64)
    {
        var stride = (pixelWidth * elementSize + alignment - 1) / alignment * alignment;
        var bufferSize = stride * pixelHeight;
        _directMemoryPressureSize = bufferSize + alignment - 1;
        // If mapping the view fails, the mapping already created is disposed before the error is
        // rethrown.
        try
        {
            _memoryMappedFile = MemoryMappedFile.Create(null, (ulong)_directMemoryPressureSize);
            _memoryMappedFileView = _memoryMappedFile.MapView(0, (ulong)_directMemoryPressureSize);
        }
        catch (IOException)
        {
            if (_memoryMappedFile is not null)
                _memoryMappedFile.Dispose();
            throw;
        }
        // Pressure is added only after both the mapping and the view exist, so a failed
        // constructor leaves none to remove.
        GC.AddMemoryPressure(_directMemoryPressureSize);
        _buffer = _memoryMappedFileView.SafeFileMapViewHandle.DangerousGetHandle();
        var offset = 0;
        while ((_buffer + offset).ToInt64() % alignment != 0)
        {
            offset++;
        }
        Initialize(_buffer + offset, bufferSize, stride);
    }
    /// <summary>
    /// Returns the raw mapping handle; it is valid only until the buffer is disposed.
    /// </summary>
    public nint Section { get { return _memoryMappedFile.SafeFileMappingHandle.DangerousGetHandle(); } }
    protected override void DisposeUnmanagedResources()
    {
        base.DisposeUnmanagedResources();
    }
    protected override void DisposeManagedResources()
    {
        _memoryMappedFile.Dispose();
        _memoryMappedFileView.Dispose();
        if (_directMemoryPressureSize != 0)
            GC.RemoveMemoryPressure(_directMemoryPressureSize);
        base.DisposeManagedResources();
    }
}
