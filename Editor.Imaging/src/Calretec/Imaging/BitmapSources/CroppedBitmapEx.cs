/*
 * Crops an upstream bitmap to a fixed rectangle. It reports the rectangle's size as its own and
 * shifts each pixel request by the rectangle's origin before passing it upstream.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class CroppedBitmapEx : ChainedBitmap
    {
        private Int32Rect _sourceRect;

        protected CroppedBitmapEx()
        {
        }

        public CroppedBitmapEx(BitmapSource source, Int32Rect sourceRect) : base(source)
        {
            // The stored rectangle is always the intersection with the source bounds, since both
            // branches store the same value. A request of (80,80,50,50) on a 100×100 source
            // becomes (80,80,20,20).
            Int32Rect rect = Int32RectExtensions.Intersect(sourceRect, source.Bounds());
            if (rect != sourceRect)
            {
                _sourceRect = rect;
            }
            else
            {
                _sourceRect = sourceRect;
            }
        }

        public override int PixelWidth => _sourceRect.Width;

        public override int PixelHeight => _sourceRect.Height;

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Request coordinates are relative to the crop, so (5,5,10,10) on a crop at (80,80)
            // reads (85,85,10,10) upstream; buffer and stride pass through unchanged.
            base.CopyPixelsCore(new Int32Rect
            {
                X = _sourceRect.X + sourceRect.X,
                Y = _sourceRect.Y + sourceRect.Y,
                Width = sourceRect.Width,
                Height = sourceRect.Height
            }, buffer, bufferSize, stride);
        }

        public new CroppedBitmapEx Clone()
        {
            return (CroppedBitmapEx)base.Clone();
        }

        public new CroppedBitmapEx CloneCurrentValue()
        {
            return (CroppedBitmapEx)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            _sourceRect = ((CroppedBitmapEx)sourceBitmap)._sourceRect;
        }
    }
}
