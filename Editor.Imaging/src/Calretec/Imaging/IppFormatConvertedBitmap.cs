/*
 * Represents a bitmap that presents its source in another pixel format and converts pixels only
 * when they are copied out. Conversion runs through the image library's conversion routine rather
 * than WPF's own converter. When pixels are requested, any chain of format-converting bitmaps
 * beneath it is skipped, so the original source is converted to the final format in one step.
 * Cloning carries the target format along.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging;

namespace Calretec.Imaging
{
    /// <summary>
    /// ippu: format converted bitmap
    /// </summary>
    public class IppFormatConvertedBitmap : ChainedBitmap
    {
        private PixelFormat _format;
        public IppFormatConvertedBitmap(BitmapSource source, PixelFormat format) : base(source)
        {
            this._format = format;
        }

        public override PixelFormat Format
        {
            get
            {
                // Reports the target format, not the source's, so consumers size buffers for the
                // converted pixels.
                return this._format;
            }
        }

        public override string ToString()
        {
            return string.Format("IppFormatConvertedBitmap: [{0}->{1}]", Source.Format.ToString(), Format.ToString());
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, System.IntPtr buffer, int bufferSize, int stride)
        {
            var toConvert = Source;
            // Steps past stacked conversions. For example, this(FormatConvertedBitmap(X, Bgr24),
            // Gray8) converts X straight to Gray8, so no intermediate Bgr24 pass runs.
            while (toConvert is IppFormatConvertedBitmap || toConvert is FormatConvertedBitmap)
                toConvert = toConvert is IppFormatConvertedBitmap ? (toConvert as ChainedBitmap).Source : (toConvert as FormatConvertedBitmap).Source;
            // The RGB flag tells the conversion whether the destination channel order is RGB.
            toConvert.ConvertPixels(sourceRect, buffer, bufferSize, stride, _format.GetIppFormat(), _format.IsRGB());
        }

        new public IppFormatConvertedBitmap Clone()
        {
            return (IppFormatConvertedBitmap)base.Clone();
        }

        new public IppFormatConvertedBitmap CloneCurrentValue()
        {
            return (IppFormatConvertedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The base copy handles the inherited state; the target format has to be copied here,
            // or clones would lose it.
            _format = ((IppFormatConvertedBitmap)sourceBitmap)._format;
        }
    }
}
