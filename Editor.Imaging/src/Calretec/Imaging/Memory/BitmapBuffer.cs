/*
 * Pixel buffer on the unmanaged heap whose start is moved forward to an aligned address, with rows
 * padded to a multiple of the alignment. The allocation is reported to the GC as memory pressure,
 * and both are undone on disposal.
 */
using System.Runtime.InteropServices;
namespace Calretec.Imaging.Memory;
public class BitmapBuffer : BitmapBufferBase
{
    private nint _bufferRaw;
    private int _directMemoryPressureSize;
    public BitmapBuffer(int pixelWidth, int pixelHeight, int elementSize, int alignment = 64)
    {
        var stride = (pixelWidth * elementSize + alignment - 1) / alignment * alignment;
        var bufferSize = stride * pixelHeight;
        // Allocates alignment - 1 extra bytes so that an aligned start still leaves room for
        // bufferSize bytes.
        _directMemoryPressureSize = bufferSize + alignment - 1;
        _bufferRaw = Marshal.AllocHGlobal(_directMemoryPressureSize);
        GC.AddMemoryPressure(_directMemoryPressureSize);
        var offset = 0;
        // Moves forward at most alignment - 1 bytes to the next aligned address.
        while ((_bufferRaw + offset).ToInt64() % alignment != 0)
        {
            offset++;
        }
        Initialize(_bufferRaw + offset, bufferSize, stride);
    }
    protected override void DisposeUnmanagedResources()
    {
        // Frees the original pointer, not the aligned one passed to Initialize.
        if (_bufferRaw != IntPtr.Zero)
            Marshal.FreeHGlobal(_bufferRaw);
        base.DisposeUnmanagedResources();
    }
    protected override void DisposeManagedResources()
    {
        if (_directMemoryPressureSize != 0)
            GC.RemoveMemoryPressure(_directMemoryPressureSize);
        base.DisposeManagedResources();
    }
}
