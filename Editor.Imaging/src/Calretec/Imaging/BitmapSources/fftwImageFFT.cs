using System;

namespace Calretec.Imaging.BitmapSources;
/// <summary>
/// Half-spectrum of a real 2D FFT: Width is spatialWidth / 2 + 1 complex values (8 bytes each) per
/// row.
/// </summary>
public class fftwImageFFT : fftwBuffer
{
    private int spatialWidth;
    private int width;
    private int height;

    public fftwImageFFT(int width, int height)
        : base(width * height * 8)
    {
        // With this constructor spatialWidth equals the stored width, which is not in the r2c
        // layout; for an inverse transform of that layout use the other constructor.
        spatialWidth = width;
        Width = width;
        Height = height;
    }

    public fftwImageFFT(fftwImage image, object syncObject)
        : base((image.Width / 2 + 1) * image.Height * 8)
    {
        spatialWidth = image.Width;
        Width = image.Width / 2 + 1;
        Height = image.Height;
        // FFTW planning is not thread-safe, so plan creation and destruction go through the shared
        // lock.
        lock (syncObject)
        {
            IntPtr plan = fftwf.dft_r2c_2d(Height, spatialWidth, image.DangerousGetHandle(), DangerousGetHandle(), fftw_flags.Estimate);
            fftwf.execute(plan);
            fftwf.destroy_plan(plan);
        }
    }

    public unsafe float GetMaxMag()
    {
        Complex* pointer = (Complex*)DangerousGetHandle();
        float maxMagnitude = 0.0f;
        for (int index = 0; index < Width * Height; ++index)
        {
            // log(1 + |c|) keeps the large DC term from dominating the range.
            float magnitude = (float)Math.Log(1.0 + (*pointer++).Magnitude);
            maxMagnitude = Math.Max(maxMagnitude, magnitude);
        }
        return maxMagnitude;
    }

    public unsafe void FFTI(fftwImage result)
    {
        // The complex-to-real transform overwrites its input, so it runs on a copy of the spectrum.
        using fftwImageFFT spectrum = new fftwImageFFT(Width, Height);
        long bytes = (long)Width * Height * 8;
        System.Buffer.MemoryCopy((void*)DangerousGetHandle(), (void*)spectrum.DangerousGetHandle(), bytes, bytes);
        IntPtr plan = fftwf.dft_c2r_2d(Height, spatialWidth, spectrum.DangerousGetHandle(), result.DangerousGetHandle(), fftw_flags.Estimate);
        fftwf.execute(plan);
        fftwf.destroy_plan(plan);
        float* pointer = (float*)result.DangerousGetHandle();
        // FFTW's inverse is not normalized; dividing by the pixel count makes forward then inverse
        // return the input.
        float scale = 1f / (spatialWidth * Height);
        for (int index = 0; index < spatialWidth * Height; ++index)
        {
            *pointer = *pointer * scale;
            ++pointer;
        }
    }

    /// <summary>
    /// Runs under syncObject; the overload that takes a result image does not lock by itself.
    /// </summary>
    public fftwImage FFTI(object syncObject)
    {
        fftwImage result = new fftwImage(spatialWidth, Height);
        lock (syncObject)
            FFTI(result);
        return result;
    }

    /// <summary>
    ///   Ruft die Breite des fftw-FFT-Puffers ab oder legt diese fest.
    /// </summary>
    /// <value>
    ///   Die Breite des fftw-FFT-Puffers.Only half of the row is stored.</value>
    public int Width
    {
        get => width;
        set => width = value;
    }

    /// <summary>
    ///   Ruft die Höhe des fftw-FFT-Puffers ab oder legt diese fest.
    /// </summary>
    /// <value>
    ///   Die Höhe des FFT-Puffersentspricht der vertikalen Größe des räumlichen Bildes.</value>
    public int Height
    {
        get => height;
        set => height = value;
    }

    /// <summary>
    ///   Ruft einen Zeiger auf den Puffer des fftw-3-Bilds ab.
    /// </summary>
    /// <value>
    ///   Buffer.</value>
    public unsafe Complex* Buffer => (Complex*)DangerousGetHandle();
}
