/*
 * Holds a single-channel float image in a buffer allocated through fftw, packed row after row with
 * one 4-byte float per pixel. Pixels enter from strided memory or a BitmapSource and leave the
 * same ways. In between they can be scaled, multiplied, divided, summed or shifted with
 * wrap-around. FFT hands the buffer to fftwImageFFT for the forward transform, and the inverse
 * writes back into an fftwImage. The buffer is sized once in the constructor, so Width × Height
 * must not grow after construction.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;
public class fftwImage : fftwBuffer
{
    private int width;
    private int height;

    public fftwImage(int width, int height)
        : base(width * height * 4)
    {
        Width = width;
        Height = height;
    }

    public fftwImage(int width, int height, IntPtr buffer, int stride)
        : base(width * height * 4)
    {
        Width = width;
        Height = height;
        Write(buffer, stride);
    }

    public fftwImage(BitmapSource source)
        : base(source.PixelWidth * source.PixelHeight * 4)
    {
        Width = source.PixelWidth;
        Height = source.PixelHeight;
        Write(source);
    }

    /// <summary>
    /// Copies Width floats from each source row into the packed buffer. The stride is in bytes and
    /// may exceed Width × 4.
    /// </summary>
    public unsafe void Write(IntPtr buffer, int stride)
    {
        float* target = (float*)DangerousGetHandle();
        for (int y = 0; y < Height; ++y)
        {
            float* line = (float*)(buffer + y * stride);
            for (int x = 0; x < Width; ++x)
                *target++ = *line++;
        }
    }

    public unsafe void Copy(IntPtr buffer, int stride)
    {
        float* source = (float*)DangerousGetHandle();
        for (int y = 0; y < Height; ++y)
        {
            float* line = (float*)(buffer + y * stride);
            for (int x = 0; x < Width; ++x)
                *line++ = *source++;
        }
    }

    /// <summary>
    /// min and max start at 0 and 1, so the result always spans at least [0, 1]: an image of all
    /// 0.5 reports 0 and 1.
    /// </summary>
    public unsafe void MinMax(out float min, out float max)
    {
        max = 1f;
        min = 0.0f;
        float* pointer = Buffer;
        for (int index = 0; index < Width * Height; ++index)
        {
            max = Math.Max(max, *pointer);
            min = Math.Min(min, *pointer++);
        }
    }

    public void Write(BitmapSource src)
    {
        // The packed stride Width × 4 only fits a source format of 4 bytes per pixel, and the
        // source must be at least Width × Height.
        src.CopyPixels(new Int32Rect(0, 0, Width, Height), DangerousGetHandle(), Width * 4 * Height, Width * 4);
    }

    public void Copy(WriteableBitmap dst)
    {
        // The rectangle comes from dst's size but the buffer size from this image's, so the two
        // sizes must match.
        dst.WritePixels(new Int32Rect(0, 0, dst.PixelWidth, dst.PixelHeight), DangerousGetHandle(), Width * 4 * Height, Width * 4, 0, 0);
    }

    /// <summary>
    ///   Ruft die Breite des fftw-3-Bilds ab oder legt diese fest.
    /// </summary>
    /// <value>
    ///   Die Breite des fftw-3-Bilds.</value>
    public int Width
    {
        get => width;
        set => width = value;
    }

    /// <summary>
    ///   Ruft die Höhe des fftw-3-Bilds ab oder legt diese fest.
    /// </summary>
    /// <value>
    ///   Die Höhe des fftw-3-Bilds.</value>
    public int Height
    {
        get => height;
        set => height = value;
    }

    /// <summary>
    /// The transform runs while holding syncObject, since the fftw planner must not be used by two
    /// threads at once. All callers must pass the same object.
    /// </summary>
    public fftwImageFFT FFT(object syncObject)
    {
        return new fftwImageFFT(this, syncObject);
    }

    /// <summary>
    ///   Ruft einen Zeiger auf den Puffer des fftw-3-Bilds ab.
    /// </summary>
    /// <value>
    ///   Buffer.</value>
    public unsafe float* Buffer => (float*)DangerousGetHandle();

    public unsafe void Clear(float fillValue)
    {
        float* pointer = Buffer;
        for (int index = Width * Height; index-- > 0;)
            *pointer++ = fillValue;
    }

    /// <summary>
    /// Byte offset of a pixel: Width 10 and pixel (3, 2) give 2·40 + 3·4 = 92.
    /// </summary>
    public int GetOffset(int x, int y) => y * Width * 4 + x * 4;

    /// <summary>
    /// Plain sum of the values, not of their squares.
    /// </summary>
    public unsafe float GetEnergy()
    {
        float energy = 0.0f;
        float* pointer = Buffer;
        int count = Width * Height;
        while (count-- > 0)
            energy += *pointer++;
        return energy;
    }

    public unsafe void Scale(float scale)
    {
        float* pointer = Buffer;
        int count = Width * Height;
        while (count-- > 0)
        {
            *pointer = *pointer * scale;
            ++pointer;
        }
    }

    public unsafe void FromDivide(fftwImage image1, fftwImage image2, float fallbackValue)
    {
        float* target = Buffer;
        float* dividend = image1.Buffer;
        float* divisor = image2.Buffer;
        // The count comes from this image, so image1 and image2 must be at least as large.
        int count = Width * Height;
        while (count-- > 0)
        {
            // Near-zero divisors yield fallbackValue, and all three pointers still advance so the
            // images stay aligned.
            if (Math.Abs(*divisor) < 1E-05)
            {
                *target = fallbackValue;
                ++target;
                ++dividend;
                ++divisor;
            }
            else
                *target++ = *dividend++ / *divisor++;
        }
    }

    public unsafe void FromMultiply(fftwImage image1, fftwImage image2)
    {
        float* target = Buffer;
        float* factor1 = image1.Buffer;
        float* factor2 = image2.Buffer;
        int count = Width * Height;
        while (count-- > 0)
            *target++ = *factor1++ * *factor2++;
    }

    /// <summary>
    /// Clears to fillValue, then places the source with a wrap-around shift. With both shifts
    /// negative, source column x lands at x − shiftLeft, or at Width − shiftLeft + x when x &lt;
    /// shiftLeft, and rows likewise. Example: source width 4, Width 8, shiftX −1: column 0 goes to
    /// 7, columns 1–3 go to 0–2, and columns 3–6 keep the fill.
    /// </summary>
    public void WriteAndPadSpatialShift(BitmapSource source, int shiftX, int shiftY, float fillValue = 0.0f)
    {
        IntPtr dangerousGetHandle = DangerousGetHandle();
        int stride = Width * 4;
        int size = stride * Height;
        Clear(fillValue);
        int sourceWidth = source.PixelWidth;
        int sourceHeight = source.PixelHeight;
        if (shiftX < 0)
        {
            if (shiftY < 0)
            {
                int shiftLeft = -shiftX;
                int restWidth = sourceWidth - shiftLeft;
                int shiftUp = -shiftY;
                int restHeight = sourceHeight - shiftUp;
                Int32Rect sourceRect1 = new Int32Rect(0, 0, shiftLeft, shiftUp);
                Int32Rect sourceRect2 = new Int32Rect(shiftLeft, 0, restWidth, shiftUp);
                Int32Rect sourceRect3 = new Int32Rect(0, shiftUp, shiftLeft, restHeight);
                Int32Rect sourceRect4 = new Int32Rect(shiftLeft, shiftUp, restWidth, restHeight);
                // Offsets are bytes into the packed buffer, and each copy gets the bytes remaining
                // after its offset as its buffer size.
                int offset1 = GetOffset(Width - shiftLeft, Height - shiftUp);
                int offset2 = GetOffset(0, Height - shiftUp);
                int offset3 = GetOffset(Width - shiftLeft, 0);
                int offset4 = GetOffset(0, 0);
                source.CopyPixels(sourceRect1, dangerousGetHandle + offset1, size - offset1, stride);
                source.CopyPixels(sourceRect2, dangerousGetHandle + offset2, size - offset2, stride);
                source.CopyPixels(sourceRect3, dangerousGetHandle + offset3, size - offset3, stride);
                source.CopyPixels(sourceRect4, dangerousGetHandle + offset4, size - offset4, stride);
            }
        }
        else
        {
            if (shiftX > 0)
                return;
            if (shiftY < 0 || shiftY > 0)
                return;
            // With both shifts zero, the source is copied at the origin.
            source.CopyPixels(new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight), dangerousGetHandle, size, stride);
        }
    }
}
