/*
 * Passes the source's pixels through unchanged while letting the caller override the format,
 * palette, DPI and metadata reported for them. The constructors snapshot these properties from the
 * source, or take a given format and palette. The setters change them afterwards, and CopyCore
 * copies all five so clones report the same values. No conversion happens: a changed format only
 * alters how the same bytes are described.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class CastedBitmap : ChainedBitmap
    {
        private double _dpix;
        private double _dpiy;
        private PixelFormat _pixelFormat;
        private BitmapPalette _palette;
        private ImageMetadata _metadata;

        protected CastedBitmap() : base() { }

        public CastedBitmap(BitmapSource source) : base(source)
        {
            _dpix = source.DpiX;
            _dpiy = source.DpiY;
            _pixelFormat = source.Format;
            _palette = source.Palette;
            _metadata = source.Metadata;
        }
        /// <summary>
        /// The palette defaults to null; DPI and metadata are still taken from the source.
        /// </summary>
        public CastedBitmap(BitmapSource source, PixelFormat pixelFormat, BitmapPalette? palette = null) : base(source)
        {
            _dpix = source.DpiX;
            _dpiy = source.DpiY;
            _pixelFormat = pixelFormat;
            _palette = palette;
            _metadata = source.Metadata;
        }

        /// <summary>
        /// The rectangle, buffer and stride go to the source unchanged. The source's bytes per
        /// pixel must therefore match what the reported Format implies to callers sizing their
        /// buffers.
        /// </summary>
        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, System.IntPtr buffer, int bufferSize, int stride)
        {
            Source.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        public override PixelFormat Format
        {
            get { return _pixelFormat; }
        }
        public override double DpiX
        {
            get { return _dpix; }
        }
        public override double DpiY
        {
            get { return _dpiy; }
        }
        public override ImageMetadata Metadata
        {
            get { return _metadata; }
        }
        public override BitmapPalette Palette
        {
            get { return _palette; }
        }

        /// <summary>
        /// Sets both axes to the same value.
        /// </summary>
        public void SetDpi(double dpi)
        {
            _dpix = dpi;
            _dpiy = dpi;
        }
        public void SetDpi(double dpiX, double dpiY)
        {
            _dpix = dpiX;
            _dpiy = dpiY;
        }
        public void SetDpiX(double dpiX)
        {
            _dpix = dpiX;
        }
        public void SetDpiY(double dpiY)
        {
            _dpiy = dpiY;
        }
        /// <summary>
        /// Accepts BitmapMetadata, although the field holds the wider ImageMetadata type.
        /// </summary>
        public void SetMetadata(BitmapMetadata metadata)
        {
            _metadata = metadata;
        }
        public void SetFormat(PixelFormat format)
        {
            _pixelFormat = format;
        }
        public void SetPalette(BitmapPalette palette)
        {
            _palette = palette;
        }

        public new CastedBitmap Clone()
        {
            return (CastedBitmap)base.Clone();
        }
        public new CastedBitmap CloneCurrentValue()
        {
            return (CastedBitmap)base.CloneCurrentValue();
        }
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            var bitmap = (CastedBitmap)sourceBitmap;
            _dpix = bitmap._dpix;
            _dpiy = bitmap._dpiy;
            _pixelFormat = bitmap._pixelFormat;
            _palette = bitmap._palette;
            _metadata = bitmap._metadata;
        }
    }
}
