/*
 * Produces the pixels of its source tile by tile rather than in one request. The constructor picks
 * a tile size that covers the source without leaving a thin last row or column. CopyPixelsCore
 * then intersects every tile with the requested rectangle and asks the base class to copy each
 * piece into the matching place in the caller's buffer. Tiles are copied with Parallel.For by
 * default, or one after another. Only the sequential path raises ProgressPercentageChanged with
 * the share of tiles done. Clones copy the grid and the parallel flag.
 */
using System.Windows.Media.Imaging;
using System.Windows;
using System;
using System.Threading.Tasks;

namespace Calretec.Imaging.BitmapSources
{
    public class TileCachedBitmap : ChainedBitmap
    {
        #region Fields
        int _TileCountX;
        int _TileCountY;
        int _DesiredTileWidth;
        int _DesiredTileHeight;
        bool _IsParallel;
        /// <summary>
        /// Last reported percentage; an event fires only when the value changes.
        /// </summary>
        int _ProgressPercentage;
        #endregion
        
        #region Events
        /// <summary>
        /// Raised with the new percentage by the sequential copy path, on the thread doing the
        /// copy.
        /// </summary>
        public event TypedEventHandler<TileCachedBitmap, int> ProgressPercentageChanged;
        #endregion
        
        #region Constructor
        protected TileCachedBitmap()
        {
        }

        public TileCachedBitmap(BitmapSource source, int desiredTileWidth, int desiredTileHeight, bool isParallel = true)
            :base(source)
        {
            _IsParallel = isParallel;

            // size adjustment
            var remWidth = source.PixelWidth % desiredTileWidth;
            var divWidth = ((source.PixelWidth + desiredTileWidth - 1) / desiredTileWidth);
            var remHeight = source.PixelHeight % desiredTileHeight;
            var divHeight = ((source.PixelHeight + desiredTileHeight - 1) / desiredTileHeight);
            if(divWidth > 1 && remWidth > 0 && remWidth < desiredTileWidth / 2)
            {
                divWidth--;
                desiredTileWidth = (source.PixelWidth + divWidth - 1) / divWidth;

                remWidth = source.PixelWidth % desiredTileWidth;
            }
            if(divHeight > 1 && remHeight > 0 && remHeight < desiredTileHeight / 2)
            {
                divHeight--;
                desiredTileHeight = (source.PixelHeight + divHeight - 1) / divHeight;  

                remHeight = source.PixelHeight % desiredTileHeight;
            }
            // The stored sizes can differ from the arguments after the adjustment above.
            _DesiredTileWidth = desiredTileWidth;
            _DesiredTileHeight = desiredTileHeight;
            _TileCountX = divWidth;
            _TileCountY = divHeight;
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Copies the memory area of the bitmap to the specified memory.
        /// </summary>
        /// <param name="sourceRect">The area to copy. Must fit within the size of the bitmap.</param>
        /// <param name="buffer">The pointer to a buffer to receive the data.</param>
        /// <param name="bufferSize">The size of the allocated memory for output.</param>
        /// <param name="stride">The size in bytes of one row of pixels in the source bitmap.</param>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            ThrowIfDisposed();

            // Tiles cover the whole bitmap and are clipped to sourceRect; buffer offsets are relative
            // to the top-left corner of sourceRect.
            var tileCount = _TileCountX * _TileCountY;
            var collectX = PixelWidth;
            var collectY = PixelHeight;
            var elementSize = Format.BytesPerPixel();
            var source = Source;
            if (_IsParallel)
            {
                var sem = 0;
                Parallel.For(0, tileCount, (index) =>
                {
                    // Tile indices run row by row; with 3 columns, index 4 is column 1 of row 1.
                    var subRect =
                        new Int32Rect((index % _TileCountX) * _DesiredTileWidth, (index / _TileCountX) * _DesiredTileHeight, _DesiredTileWidth, _DesiredTileHeight).Intersect(
                            sourceRect);
                    // Offsets are measured from sourceRect's corner. Example: a tile clipped to
                    // start at (300,100), in a request starting at (200,100), begins 100 pixels
                    // along the first row, at 100*elementSize bytes into the buffer.
                    var subBuffer = buffer + ((subRect.Y - sourceRect.Y) * stride + (subRect.X - sourceRect.X) * elementSize);
                    // Tiles outside the request give an empty intersection and are skipped.
                    if (subRect.Width > 0 && subRect.Height > 0)
                        base.CopyPixelsCore(subRect, subBuffer, subRect.Height * stride, stride);

                });
            }
            else
            {
                for (int i = 0; i < tileCount; i++)
                {
                    try
                    {
                        var subRect =
                            new Int32Rect((i % _TileCountX) * _DesiredTileWidth, (i / _TileCountX) * _DesiredTileHeight, _DesiredTileWidth, _DesiredTileHeight).Intersect(
                                sourceRect);
                        var subBuffer = buffer + ((subRect.Y - sourceRect.Y) * stride + (subRect.X - sourceRect.X) * elementSize);
                        if (subRect.Width > 0 && subRect.Height > 0)
                            base.CopyPixelsCore(subRect, subBuffer, subRect.Height * stride, stride);

                        // Percent of tiles done, reported only when the value changes; a single
                        // tile is done at once.
                        var progress = tileCount > 1 ? (int)Math.Round((i / (double)(tileCount - 1)) * 100) : 100;
                        if (_ProgressPercentage != progress)
                        {
                            _ProgressPercentage = progress;
                            if (ProgressPercentageChanged != null)
                                ProgressPercentageChanged(this, progress);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                }

            }
        }
        #endregion
        
        #region Freezable

        public new TileCachedBitmap Clone()
        {
            return (TileCachedBitmap)base.Clone();
        }

        public new TileCachedBitmap CloneCurrentValue()
        {
            return (TileCachedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // A direct cast, so a source that is not a TileCachedBitmap throws
            // InvalidCastException. The progress value is not copied.
            var tiled = (TileCachedBitmap)sourceBitmap;
            _TileCountX = tiled._TileCountX;
            _TileCountY = tiled._TileCountY;
            _DesiredTileWidth = tiled._DesiredTileWidth;
            _DesiredTileHeight = tiled._DesiredTileHeight;
            _IsParallel = tiled._IsParallel;
        }
        #endregion
    }
}
