using System;
using Microsoft.Win32.SafeHandles;

namespace Calretec.Imaging.BitmapSources;
/// <summary>
/// Memory from fftwf.malloc, released with fftwf.free when the handle is disposed or finalized.
/// </summary>
public class fftwBuffer : SafeHandleZeroOrMinusOneIsInvalid
{
    private int byteLength;

    public fftwBuffer(int cb)
        : base(true)
    {
        IntPtr memory = fftwf.malloc(cb);
        // A null result is turned into OutOfMemoryException, so a live handle is never zero.
        if (memory == IntPtr.Zero)
            throw new OutOfMemoryException(string.Format(Class.Runtime.GetString(1699772300), cb));
        SetHandle(memory);
        ByteLength = cb;
    }

    /// <summary>
    ///   Ruft die Größe dieses fftw-3-Puffers ab.
    /// </summary>
    /// <value>
    ///   Die Größe des fftw-3-Puffers.</value>
    public int ByteLength
    {
        get => byteLength;
        set => byteLength = value;
    }

    /// <summary>
    ///   Gibt den fftw-3-Puffer frei.</summary>
    /// <returns>
    ///   <see langword="true" />, um anzugeben, dass dieser Handle freigegeben wurde.</returns>
    protected override bool ReleaseHandle()
    {
        fftwf.free(handle);
        return true;
    }
}
