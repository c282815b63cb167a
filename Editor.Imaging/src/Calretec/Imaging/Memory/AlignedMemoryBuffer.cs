/*
 * Pixel buffer whose memory comes from an AlignedMemory block, with its start address aligned to
 * the given alignment. It can be built from a raw size and stride, or from pixel dimensions that
 * it rounds up. The block is registered with the base through Initialize and released with the
 * managed resources.
 */
using Calretec.Imaging.BitmapSources;
namespace Calretec.Imaging.Memory;
public class AlignedMemoryBuffer : BitmapBufferBase
{
    private AlignedMemory _alignedMemory;
    public AlignedMemoryBuffer(int bufferSize, int stride, int alignment)
    {
        _alignedMemory = new(bufferSize, alignment, false);
        Initialize(_alignedMemory.DangerousGetHandle(), bufferSize, stride);
    }
    public AlignedMemoryBuffer(int pixelWidth, int pixelHeight, int bytesPerPixel, int bufferAlignment, int widthAlignment = 1, int heightAlignment = 1)
    {
        // Rounds each dimension up to a multiple of its alignment, then the row bytes up to
        // bufferAlignment: width 10 with widthAlignment 4 becomes 12, at 3 bytes per pixel that is
        // 36 bytes, and with bufferAlignment 32 the stride is 64.
        pixelWidth = (pixelWidth + widthAlignment - 1) / widthAlignment * widthAlignment;
        pixelHeight = (pixelHeight + heightAlignment - 1) / heightAlignment * heightAlignment;
        var stride = (pixelWidth * bytesPerPixel + bufferAlignment - 1) / bufferAlignment * bufferAlignment;
        var bufferSize = stride * pixelHeight;
        _alignedMemory = new(bufferSize, bufferAlignment, false);
        Initialize(_alignedMemory.DangerousGetHandle(), bufferSize, stride);
    }
    protected override void DisposeManagedResources()
    {
        _alignedMemory.Dispose();
        base.DisposeManagedResources();
    }
    protected override void DisposeUnmanagedResources()
    {
        base.DisposeUnmanagedResources();
    }
}
