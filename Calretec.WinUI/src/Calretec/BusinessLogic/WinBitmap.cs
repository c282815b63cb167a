/*
 * Decodes an image stream with the Windows imaging decoder and copies its pixels into a WinUI
 * WriteableBitmap, scaled down (never up) to a given width, keeping the aspect ratio and EXIF
 * orientation.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;

namespace Calretec.BusinessLogic.IO
{
    /// <summary>Pictures read into WinUI bitmaps.</summary>
    public static class WinBitmap
    {
        /// <summary>The width of the thumbnails of the grids.</summary>
        public const int ItemGridWidth = 256;

        /// <summary>The picture of a stream scaled to the given width (null for no stream).</summary>
        public static async Task<WriteableBitmap> LoadWriteableBitmapFromStreamAsync(Stream stream, int width)
        {
            if (stream == null)
            {
                return null;
            }
            // The decoder reads from the current position, so the stream is rewound first; it must
            // be seekable.
            stream.Position = 0;
            using var random = stream.AsRandomAccessStream();
            BitmapDecoder decoder = await BitmapDecoder.CreateAsync(random);
            // The scale is capped at 1 so small pictures keep their size; e.g. 4000×3000 at width
            // 256 gives 0.064, so 256×192. Max(1u, …) avoids dividing by zero.
            double scale = Math.Min(1.0, (double)width / Math.Max(1u, decoder.OrientedPixelWidth));
            uint w = Math.Max(1, (uint)(decoder.OrientedPixelWidth * scale));
            uint h = Math.Max(1, (uint)(decoder.OrientedPixelHeight * scale));
            var transform = new BitmapTransform { ScaledWidth = w, ScaledHeight = h, InterpolationMode = BitmapInterpolationMode.Fant };
            PixelDataProvider pixels = await decoder.GetPixelDataAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, transform,
                ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage);
            byte[] data = pixels.DetachPixelData();
            var bitmap = new WriteableBitmap((int)w, (int)h);
            using (Stream target = bitmap.PixelBuffer.AsStream())
            {
                target.Write(data, 0, data.Length);
            }
            // Marks the bitmap as changed so the written pixels are drawn.
            bitmap.Invalidate();
            return bitmap;
        }
    }
}
