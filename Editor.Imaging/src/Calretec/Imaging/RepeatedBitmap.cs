/*
 * Presents a source bitmap tiled over a larger declared size. A pixel request is split along tile
 * edges, and each part is copied from the source into the right spot of the caller's buffer, so
 * the source only ever sees rectangles inside its own bounds.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    public class RepeatedBitmap : ChainedBitmap
    {
        /// <summary>
        /// Reported size of the tiled image; the source's own size fixes the tile size.
        /// </summary>
        int pixelWidth;
        int pixelHeight;

        /// <summary>
        /// Leaves both sizes at zero; CopyCore sets them from another instance.
        /// </summary>
        protected RepeatedBitmap() : base()
        {
        }
        public RepeatedBitmap(BitmapSource source, int pixelWidth, int pixelHeight) : base(source)
        {
            this.pixelWidth = pixelWidth;
            this.pixelHeight = pixelHeight;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            int sourceWidth = Source.PixelWidth;
            int sourceHeight = Source.PixelHeight;


            int bx = sourceRect.X / sourceWidth;
            // Using the last pixel (Right - 1) keeps a request that ends exactly on a tile edge
            // from reaching into the next tile.
            int r = sourceRect.Right() - 1;
            int ex = r / sourceWidth;
            int by = sourceRect.Y / sourceHeight;
            int b = sourceRect.Bottom() - 1;
            int ey = b / sourceHeight;
            int bytesPerPixel = Format.BytesPerPixel();

            // With a 100×80 source and a request of X=150, Y=0, W=100, H=10: tiles 1 and 2 in row
            // 0. Tile 1 gives source rect (50,0,50,10) at offset 0, and tile 2 gives (0,0,50,10)
            // at offset 50 × bytesPerPixel.
            for (int j = by; j <= ey; j++)
            {
                for (int i = bx; i <= ex; i++)
                {
                    int sx = i * sourceWidth;
                    int sy = j * sourceHeight;
                    Int32Rect sourceBound = new Int32Rect(sx, sy, sourceWidth, sourceHeight);

                    Int32Rect tileIntersection = sourceRect.Intersect(sourceBound);
                    Int32Rect relativeIntersect = tileIntersection.Offset(-sx, -sy);

                    // Byte position of this tile's piece within the caller's buffer, which starts
                    // at the request's top-left corner; the shared stride keeps the rows in line.
                    int offset = (tileIntersection.X - sourceRect.X) * bytesPerPixel + (tileIntersection.Y - sourceRect.Y) * stride;

                    Source.CopyPixels(relativeIntersect, nint.Add(buffer, offset), bufferSize - offset, stride);
                }
            }
        }

        public override int PixelWidth
        {
            get
            {
                return pixelWidth;
            }
        }
        public override int PixelHeight
        {
            get
            {
                return pixelHeight;
            }
        }

        new public RepeatedBitmap Clone()
        {
            return (RepeatedBitmap)base.Clone();
        }

        new public RepeatedBitmap CloneCurrentValue()
        {
            return (RepeatedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // The sizes are copied as well, so clones report the same tiled dimensions.
            RepeatedBitmap repeated = (RepeatedBitmap)sourceBitmap;
            pixelWidth = repeated.pixelWidth;
            pixelHeight = repeated.pixelHeight;
        }
    }
}
