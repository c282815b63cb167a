namespace Calretec.Imaging.Memory;

/// <summary>
/// A block of native memory holding rows of pixels.
/// </summary>
public interface IBitmapBuffer : IDisposable
{
    nint Buffer { get; }

    int BufferSize { get; }

    int Stride { get; }
}
