/*
 * Wraps a source bitmap and, after each pixel copy, clears the colour of fully transparent pixels.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class DiscardColorDataBitmap : ChainedBitmap
{
    protected DiscardColorDataBitmap()
    {
    }

    public DiscardColorDataBitmap(BitmapSource source)
        : base(source)
    {
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        // Only Bgra32 is handled, where each pixel is four bytes ordered blue, green, red, alpha;
        // other formats keep the data exactly as copied.
        if (Format != PixelFormats.Bgra32)
            return;
            
        // Each row starts at buffer + y * stride. Within it, any pixel whose alpha byte is 0 has
        // its blue, green and red bytes set to 0.
        for (var y = 0; y < sourceRect.Height; y++)
        {
            var pixel = (byte*) (buffer + y * stride);
            for (var x = 0; x < sourceRect.Width; x++)
            {
                if (pixel[3] == 0)
                {
                    pixel[0] = 0;
                    pixel[1] = 0;
                    pixel[2] = 0;
                }
                pixel+=4;
            }
        }

    }

}
