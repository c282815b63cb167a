/*
 * Copies a block of pixel rows between two unmanaged buffers whose strides may differ, copying
 * copyWidth bytes per row. Before copying, it checks that both buffers are large enough for the
 * rows touched. One overload first applies byte offsets and copies rows in sequence. The other has
 * no offsets and copies rows in parallel.
 */
using System.Threading.Tasks;
namespace Calretec.Imaging.Memory;
public class BufferUtil
{
    public static void CopyPixelBuffer(IntPtr outputBuffer, int outputBufferSize, int outputBufferStride, int outputBufferOffset, IntPtr inputBuffer, int inputBufferSize, int inputBufferStride, int inputBufferOffset, int height, int copyWidth)
    {
        // Offsets move both start addresses and shrink the sizes left, so the checks below measure
        // only the bytes after the offset.
        inputBuffer += inputBufferOffset;
        outputBuffer += outputBufferOffset;
        inputBufferSize -= inputBufferOffset;
        outputBufferSize -= outputBufferOffset;
        // The last row needs only copyWidth bytes, not a full stride: with stride 64, height 3 and
        // copyWidth 40, 64*2+40 = 168 bytes are required.
        var requiredInputBufferSize = inputBufferStride * (height - 1) + copyWidth;
        if (inputBufferSize < requiredInputBufferSize)
            throw new ArgumentOutOfRangeException(DebugMessages.InputBufferSize, string.Format(DebugMessages.BufferTooSmall, requiredInputBufferSize));
        var requiredOutputBufferSize = outputBufferStride * (height - 1) + copyWidth;
        if (outputBufferSize < requiredOutputBufferSize)
            throw new ArgumentOutOfRangeException(DebugMessages.OutputBufferSise, string.Format(DebugMessages.BufferTooSmall, requiredOutputBufferSize));
        for (var y = 0; y < height; y++)
        {
            MemoryUtil.CopyUnmanagedMemory(inputBuffer + y * inputBufferStride, outputBuffer + y * outputBufferStride, (ulong)copyWidth);
        }
    }
    public static void CopyPixelBuffer(IntPtr outputBuffer, int outputBufferSize, int outputBufferStride, IntPtr inputBuffer, int inputBufferSize, int inputBufferStride, int height, int copyWidth)
    {
        var requiredInputBufferSize = inputBufferStride * (height - 1) + copyWidth;
        if (inputBufferSize < requiredInputBufferSize)
            throw new ArgumentOutOfRangeException(DebugMessages.InputBufferSize, string.Format(DebugMessages.BufferTooSmall, requiredInputBufferSize));
        var requiredOutputBufferSize = outputBufferStride * (height - 1) + copyWidth;
        if (outputBufferSize < requiredOutputBufferSize)
            throw new ArgumentOutOfRangeException(DebugMessages.OutputBufferSise, string.Format(DebugMessages.BufferTooSmall, requiredOutputBufferSize));
        // Rows don't overlap in the output, so each row can be copied on its own thread.
        Parallel.For(0, height, y =>
        {
            MemoryUtil.CopyUnmanagedMemory(inputBuffer + y * inputBufferStride, outputBuffer + y * outputBufferStride, (ulong)copyWidth);
        });
    }
}
