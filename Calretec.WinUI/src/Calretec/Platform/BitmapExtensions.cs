using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;

namespace Calretec.Platform.FileExtentions
{
    public static class BitmapExtensions
    {
        /// <summary>A GDI bitmap as a WinUI image source (null for null).</summary>
        public static Task<SoftwareBitmapSource> ToWinUISourceAsync(this System.Drawing.Bitmap bitmap)
        {
            return Calretec.BusinessLogic.Models.WinFormsBridge.BitmapSourceHelpers.LoadAsStreamAsync(bitmap);
        }
    }
}

namespace Calretec.BusinessLogic.Models.WinFormsBridge
{
    /// <summary>Bitmaps of System.Drawing shown in WinUI.</summary>
    public static class BitmapSourceHelpers
    {
        /// <summary>Encodes the bitmap as PNG and decodes it into a WinUI source; null for null.</summary>
        public static async Task<SoftwareBitmapSource> LoadAsStreamAsync(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            using var memory = new MemoryStream();
            bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
            memory.Position = 0;
            using var stream = memory.AsRandomAccessStream();
            BitmapDecoder decoder = await BitmapDecoder.CreateAsync(stream);
            SoftwareBitmap decoded = await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
            var source = new SoftwareBitmapSource();
            await source.SetBitmapAsync(decoded);
            return source;
        }
    }
}
