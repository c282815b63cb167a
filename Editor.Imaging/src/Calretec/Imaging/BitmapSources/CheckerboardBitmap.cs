/*
 * Composites the source pixels over a checkerboard of two gray levels and makes every result fully
 * opaque. Squares are _size pixels wide and measured in source coordinates, so the pattern stays
 * aligned whichever sub-rectangle is requested.
 */
using System;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class CheckerboardBitmap : ChainedBitmap
    {
        private int _size;
        private byte[] _color;

        protected CheckerboardBitmap() : base() { }

        public CheckerboardBitmap(BitmapSource source, int size, byte c0 = 128, byte c1 = 255) : base(source)
        {
            _size = size;
            _color = new byte[] { c0, c1 };
        }
        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            unsafe
            {
                byte alpha;
                for (int y = 0, yy = sourceRect.Y; y < sourceRect.Height; ++y, ++yy)
                {
                    var p = (byte*)(buffer + y * stride);
                    // Gives the parity of the square's row, since / binds before &. With _size 8
                    // and yy 17, 17/8 = 2, so i1 = 0.
                    int i1 = yy / _size & 1;
                    for (int x = 0, xx = sourceRect.X; x < sourceRect.Width; ++x, ++xx, p += 4)
                    {
                        // Parsed as (xx/_size + i1) & 1, so the level alternates between
                        // neighbouring squares. With _size 8, xx 9 and i1 0, the result is 1,
                        // which picks c1.
                        alpha = _color[xx / _size + i1 & 1];

                        // Blends each channel from the checker level held in alpha toward the
                        // pixel by the pixel's alpha: 255 keeps the pixel, 0 shows only the
                        // checker. Pixels are taken as four bytes with alpha in byte 3.
                        var op = p[3] * (1 / 255.0f);

                        p[0] = (byte)(alpha + (p[0] - alpha) * op);
                        p[1] = (byte)(alpha + (p[1] - alpha) * op);
                        p[2] = (byte)(alpha + (p[2] - alpha) * op);
                        p[3] = 255;
                    }
                }
            }
        }
    }
}
