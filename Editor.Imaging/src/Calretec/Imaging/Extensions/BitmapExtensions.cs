/*
 * Converts between WPF bitmaps and two-dimensional pixel arrays indexed [x, y]. Going to an array,
 * the source is brought into a 32-bit Bgr32 or Bgra32 layout, copied into a flat int buffer with a
 * stride of width × 4, and unpacked byte by byte. Going back, each pixel is packed into a uint in
 * the same layout and passed to BitmapSource.Create at 96 DPI. The mask helpers map a nonzero
 * value to true.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Utils;

namespace Calretec.Imaging.Extensions
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Rgb8 배열로 부터 BitmapSource를 생성 합니다.
        /// </summary>
        public static BitmapSource ToBitmap(this Rgb8[,] array)
        {
            var w = array.GetLength(0);
            var h = array.GetLength(1);
            // Pixels are stored row by row, so (i, j) maps to j × w + i; the loops run backwards,
            // but each slot is written exactly once, so the order does not change the result.
            uint[] v = new uint[w * h];

            for (int j = h - 1; j > -1; j--)
                for (int i = w - 1; i > -1; i--)
                {
                    var r = array[i, j];
                    // Packs 0xAARRGGBB with alpha forced to 255, which on a little-endian machine
                    // is the B, G, R, A byte order Bgra32 expects; R=1, G=2, B=3 gives 0xFF010203.
                    v[(j * w) + i] = (uint)(0xff000000 + r.B + (r.G << 8) + (r.R << 16));
                }

            return BitmapSource.Create(w, h, 96d, 96d, PixelFormats.Bgra32, null, v, w * 4);
        }

        /// <summary>
        /// Bgra8 배열로 부터 BitmapSource를 생성 합니다.
        /// </summary>
        public static BitmapSource ToBitmap(this Bgra8[,] array)
        {
            var w = array.GetLength(0);
            var h = array.GetLength(1);
            uint[] v = new uint[w * h];

            for (int j = h - 1; j > -1; j--)
                for (int i = w - 1; i > -1; i--)
                {
                    var r = array[i, j];
                    v[(j * w) + i] = (uint)(r.B + (r.G << 8) + (r.R << 16) + (r.A << 24));
                }

            return BitmapSource.Create(w, h, 96d, 96d, PixelFormats.Bgra32, null, v, w * 4);
        }

        /// <summary>
        /// 마스크의 0이 아닌 픽셀이 True인 배열을 만듭니다.
        /// </summary>
        public static bool[,] ToMask(this AdjustmentsMask bitmapSource)
        {
            var w = bitmapSource.PixelWidth;
            var h = bitmapSource.PixelHeight;
            byte[] v = new byte[w * h];
            // A stride of w bytes means one byte per pixel, so the mask source is read as an 8-bit
            // image, and each nonzero byte becomes true.
            bitmapSource.Source.CopyPixels(v, w, 0);

            var array = new bool[w, h];

            for (int j = h - 1; j > -1; j--)
                for (int i = w - 1; i > -1; i--)
                    array[i, j] = v[(j * w) + i] > 0;

            return array;
        }

        /// <summary>
        /// BitmapSource의 파란 채널이 0이 아닌 픽셀이 True인 마스크를 만듭니다.
        /// </summary>
        public static bool[,] ToMask(this BitmapSource bitmapSource)
        {
            // Converting to Bgr32 fixes four bytes per pixel, so the w × 4 stride is right for any
            // input format; the low byte of each int is blue.
            bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Bgr32, null, 0);

            var w = bitmapSource.PixelWidth;
            var h = bitmapSource.PixelHeight;
            int[] v = new int[w * h];
            bitmapSource.CopyPixels(v, w * 4, 0);

            var array = new bool[w, h];

            for (int j = h - 1; j > -1; j--)
                for (int i = w - 1; i > -1; i--)
                    array[i, j] = (v[(j * w) + i] & 0xff) != 0;

            return array;
        }

        /// <summary>
        /// BitmapSource로 부터 Rgb8 배열을 생성 합니다.
        /// </summary>
        public static Rgb8[,] ToRgb8Array(this BitmapSource bitmapSource)
        {
            // Bgr32 carries no alpha, so only blue, green and red are unpacked from each int.
            bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Bgr32, null, 0);

            var w = bitmapSource.PixelWidth;
            var h = bitmapSource.PixelHeight;

            var v = new int[w * h];
            bitmapSource.CopyPixels(v, w * 4, 0);

            var array = new Rgb8[w, h];

            for (int j = h - 1; j > -1; j--)
                for (int i = w - 1; i > -1; i--)
                {
                    var n = v[(j * w) + i];

                    Rgb8 r;
                    // Byte casts keep the low 8 bits: n = 0x00112233 gives B = 0x33, G = 0x22, R =
                    // 0x11.
                    r.B = (byte)(n);
                    r.G = (byte)(n >> 8);
                    r.R = (byte)(n >> 16);
                    array[i, j] = r;
                }

            return array;
        }

        /// <summary>
        /// BitmapSource로 부터 Bgra8 배열을 생성 합니다.
        /// </summary>
        public static Bgra8[,] ToBgra8Array(this BitmapSource source)
        {
            var temp = source;

            // A Bgra32 source is read directly; any other format is converted, with Source and
            // DestinationFormat set between BeginInit and EndInit.
            if (temp.Format != PixelFormats.Bgra32)
            {
                var temp2 = new FormatConvertedBitmap();
                temp2.BeginInit();
                temp2.Source = temp;
                temp2.DestinationFormat = PixelFormats.Bgra32;
                temp2.EndInit();
                temp = temp2;
            }

            var w = temp.PixelWidth;
            var h = temp.PixelHeight;
            var v = new int[w * h];
            temp.CopyPixels(v, w * 4, 0);
            var array = new Bgra8[w, h];

            for (int j = h - 1; j > -1; j--)
                for (int i = w - 1; i > -1; i--)
                {
                    var n = v[(j * w) + i];

                    Bgra8 r;
                    r.B = (byte)(n);
                    r.G = (byte)(n >> 8);
                    r.R = (byte)(n >> 16);
                    // The shift of a negative int is arithmetic, but the byte cast keeps only the
                    // low 8 bits, so an alpha of 255 still reads as 255.
                    r.A = (byte)(n >> 24);

                    array[i, j] = r;
                }

            return array;
        }
    }
}
