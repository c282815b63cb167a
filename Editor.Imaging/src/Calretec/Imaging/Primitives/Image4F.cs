/*
 * Holds a four-channel float image as a row-major array of PixelRgba128F and moves pixel data to
 * and from WPF bitmaps by pinning that array and letting FormatConvertedBitmap convert into or out
 * of Rgba128Float. Each arithmetic operator builds a new image sized from its first operand and
 * combines pixels index by index, leaving both inputs unchanged. Channel extraction copies one
 * float per pixel into a new Image1F of the same size. Minimum and Maximum hold 0 until
 * ComputeBasicStats runs, and they do not follow later pixel changes.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Primitives;

public class Image4F
{
    private int width;
    private int height;
    private PixelRgba128F[] pixels;
    /// <summary>
    /// Cached results of ComputeBasicStats; nothing else writes these two fields.
    /// </summary>
    private float minimum;
    private float maximum;

    /// <summary>
    /// Performs no validation: a zero width or height gives an empty pixel array, and a negative
    /// product makes the array allocation throw OverflowException.
    /// </summary>
    public Image4F(int width, int height)
    {
        this.width = width;
        this.height = height;
        pixels = new PixelRgba128F[this.width * this.height];
    }

    /// <summary>
    /// Converts the source, whatever its pixel format, into Rgba128Float and writes the result
    /// straight into this image's own array rather than into a temporary copy.
    /// </summary>
    public Image4F(BitmapSource source)
    {
        width = source.PixelWidth;
        height = source.PixelHeight;
        pixels = new PixelRgba128F[width * height];

        // Pinning stops the garbage collector from moving the array while CopyPixels writes to its
        // raw address.
        var pinned = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        nint bitmapPtr = pinned.AddrOfPinnedObject();
        // BufferSize and Stride describe the pinned array; for example, a 100×50 image gives a
        // stride of 1600 bytes and a buffer of 80000 bytes.
        new FormatConvertedBitmap(source, PixelFormats.Rgba128Float, null, 0.5)
            .CopyPixels(new Int32Rect(0, 0, width, height), bitmapPtr, BufferSize, Stride);
        // Releasing the handle lets the array move again; until then it stays fixed in memory.
        pinned.Free();
    }

    /// <summary>
    /// Wraps the pinned pixels in a temporary 96-DPI Rgba128Float BitmapSource, converts that to
    /// the target's format, and copies the result into the target's buffer.
    /// </summary>
    public void CopyTo(BufferedBitmap bs)
    {
        var pinned = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        var bitmap = BitmapSource.Create(Width, Height, 96, 96,
            PixelFormats.Rgba128Float, null, pinned.AddrOfPinnedObject(), BufferSize, Stride);
        new FormatConvertedBitmap(bitmap, bs.Format, null, 0.5)
            .CopyPixels(new Int32Rect(0, 0, width, height), bs.Buffer, bs.BufferSize(2), bs.BufferStride());
        pinned.Free();
    }

    /// <summary>
    /// Width of image
    /// </summary>
    public int Width => width;

    /// <summary>
    /// Height of image
    /// </summary>
    public int Height => height;

    /// <summary>
    /// Gets number of channels
    /// </summary>
    public int Channels => 4;

    /// <summary>
    /// Gets pixel array
    /// </summary>
    public PixelRgba128F[] Pixels => pixels;

    /// <summary>
    /// Get length of pixel array
    /// </summary>
    public int PixelCount => width * height;

    public int BufferSize => height * Stride;

    /// <summary>
    /// Each pixel is four 4-byte floats, so one row takes 16 bytes per pixel.
    /// </summary>
    public int Stride => width * 16;

    /// <summary>
    /// Gets pixel value
    /// </summary>
    public PixelRgba128F GetPixel(int x, int y)
    {
        // Row-major addressing: with width 100, pixel (3, 2) is element 203; only the array's own
        // bounds check applies.
        return Pixels[x + y * width];
    }

    /// <summary>
    /// Sets pixel value
    /// </summary>
    public void SetPixel(int x, int y, PixelRgba128F pixel)
    {
        Pixels[x + y * width] = pixel;
    }

    /// <summary>
    /// Gets single channel
    /// </summary>
    public Image1F GetChannel(int channel)
    {
        var destination = new Image1F(Width, Height);
        // Channel 0 selects R, 1 selects G and 2 selects B; every other value, including negative
        // ones, selects A.
        switch (channel)
        {
            case 0:
                for (var index = 0; index < PixelCount; ++index)
                {
                    destination.Pixels[index] = Pixels[index].R;
                }
                break;
            case 1:
                for (var index = 0; index < PixelCount; ++index)
                {
                    destination.Pixels[index] = Pixels[index].G;
                }
                break;
            case 2:
                for (var index = 0; index < PixelCount; ++index)
                {
                    destination.Pixels[index] = Pixels[index].B;
                }
                break;
            default:
                for (var index = 0; index < PixelCount; ++index)
                {
                    destination.Pixels[index] = Pixels[index].A;
                }
                break;
        }
        return destination;
    }

    public Image1F GetRChannel() => GetChannel(0);

    public Image1F GetGChannel() => GetChannel(1);

    public Image1F GetBChannel() => GetChannel(2);

    public Image1F GetAChannel() => GetChannel(3);

    public Image1F GetLChannel()
    {
        var destination = new Image1F(Width, Height);
        for (var index = 0; index < PixelCount; ++index)
        {
            destination.Pixels[index] = Pixels[index].L;
        }
        return destination;
    }

    /// <summary>
    /// The result takes image1's size, so image2 needs at least as many pixels or the loop throws
    /// IndexOutOfRangeException; each sum comes from PixelRgba128F's own operator.
    /// </summary>
    public static Image4F operator +(Image4F image1, Image4F image2)
    {
        var result = new Image4F(image1.Width, image1.Height);
        var pixelCount = image1.PixelCount;
        // Post-decrement walks the indices from PixelCount - 1 down to 0, and an empty image skips
        // the loop.
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image1.Pixels[pixelCount] + image2.Pixels[pixelCount];
        }

        return result;
    }

    public static Image4F operator -(Image4F image1, Image4F image2)
    {
        var result = new Image4F(image1.Width, image1.Height);
        var pixelCount = image1.PixelCount;
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image1.Pixels[pixelCount] - image2.Pixels[pixelCount];
        }

        return result;
    }

    public static Image4F operator *(Image4F image1, Image4F image2)
    {
        var result = new Image4F(image1.Width, image1.Height);
        var pixelCount = image1.PixelCount;
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image1.Pixels[pixelCount] * image2.Pixels[pixelCount];
        }

        return result;
    }

    public static Image4F operator /(Image4F image1, Image4F image2)
    {
        var result = new Image4F(image1.Width, image1.Height);
        var pixelCount = image1.PixelCount;
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image1.Pixels[pixelCount] / image2.Pixels[pixelCount];
        }

        return result;
    }

    /// <summary>
    /// Scales each pixel by the float at the same index of the single-channel image, such as a mask
    /// made by GetChannel.
    /// </summary>
    public static Image4F operator *(Image4F image1, Image1F image2)
    {
        var result = new Image4F(image1.Width, image1.Height);
        var pixelCount = image1.PixelCount;
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image1.Pixels[pixelCount] * image2.Pixels[pixelCount];
        }

        return result;
    }

    /// <summary>
    /// Applies the scalar to every pixel through PixelRgba128F's float operator and returns a new
    /// image.
    /// </summary>
    public static Image4F operator +(Image4F image, float scalar)
    {
        var result = new Image4F(image.Width, image.Height);
        var pixelCount = image.PixelCount;
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image.Pixels[pixelCount] + scalar;
        }

        return result;
    }

    public static Image4F operator -(Image4F image, float scalar)
    {
        var result = new Image4F(image.Width, image.Height);
        var pixelCount = image.PixelCount;
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image.Pixels[pixelCount] - scalar;
        }

        return result;
    }

    public static Image4F operator *(Image4F image, float scalar)
    {
        var result = new Image4F(image.Width, image.Height);
        var pixelCount = image.PixelCount;
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image.Pixels[pixelCount] * scalar;
        }

        return result;
    }

    public static Image4F operator /(Image4F image, float scalar)
    {
        var result = new Image4F(image.Width, image.Height);
        var pixelCount = image.PixelCount;
        while (pixelCount-- > 0)
        {
            result.Pixels[pixelCount] = image.Pixels[pixelCount] / scalar;
        }

        return result;
    }

    /// <summary>
    /// Scans every pixel's Minimun and Maximum values, seeding both from pixel 0, so an empty image
    /// throws IndexOutOfRangeException.
    /// </summary>
    public void ComputeBasicStats()
    {
        minimum = Pixels[0].Minimun;
        maximum = Pixels[0].Maximum;
        // Starts at 1 because pixel 0 already supplied the starting values.
        for (var index = 1; index < PixelCount; ++index)
        {
            var min = Pixels[index].Minimun;
            var max = Pixels[index].Maximum;
            if (min < minimum)
            {
                minimum = min;
            }

            if (max > maximum)
            {
                maximum = max;
            }
        }
    }

    public float Minimum => minimum;

    public float Maximum => maximum;
}
