namespace Calretec.Imaging.Memory;
public class MemoryManager
{
    List<BitmapBufferBase> _allocatedBitmapBuffers = [];
    public MemoryManager()
    {

    }
    /// <summary>
    /// The new buffer is tracked here and returned to the caller, who hands it back to Free.
    /// </summary>
    public BitmapBufferBase Alloc(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment)
    {
        var buffer = new BitmapBuffer(pixelWidth, pixelHeight, bytesPerPixel, alignment);
        buffer.MemoryManager = this;
        _allocatedBitmapBuffers.Add(buffer);
        return buffer;
    }
    /// <summary>
    /// Disposes the buffer first, then stops tracking it.
    /// </summary>
    public void Free(BitmapBufferBase buffer)
    {
        buffer.Dispose();
        _allocatedBitmapBuffers.Remove(buffer);
    }
    public long TotalAllocated
    {
        get
        {
            // Sums the usable aligned sizes, not the padded native allocations.
            return _allocatedBitmapBuffers.Sum(item => (long)item.BufferSize);
        }
    }
}
