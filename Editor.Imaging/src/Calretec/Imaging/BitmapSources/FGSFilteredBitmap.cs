/*
 * Produces a grayscale, edge-preserving smoothed rendition of the source region inside a chosen
 * output format. CopyPixelsCore reads the requested rectangle with a border into an 8-bit
 * three-channel image and runs the fast global smoother into a second image of the same layout. It
 * reduces that result to one gray channel, fills the caller's buffer with the source converted to
 * the output format, and then writes the gray plane into it. Lambda drives the filter strength and
 * also sets the border width, and the color sigma is stored in 0–255 units.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class FGSFilteredBitmap : ChainedBitmap
    {
        private PixelFormat _format;
        /// <summary>
        /// Per-channel weights for the gray conversion; when null, the default RGB-to-gray
        /// conversion is used instead.
        /// </summary>
        private float[] _coefficients;

        /// <summary>
        /// Defaults used only by the protected constructor. The public constructors overwrite
        /// lambda and sigma color, while sigma space and the iteration count stay fixed.
        /// </summary>
        private double _lambda = 20.00;
        private double _sigmaColor = 255 * .03;
        private double _sigmaSpace = 0.25;
        private int _iter = 3;

        protected FGSFilteredBitmap()
        { }

        /// <summary>
        /// Throws ArgumentException for any format other than Bgra32, Bgr32, Rgba64 and
        /// Rgba128Float. sigmaColor is given as a fraction and scaled to the 8-bit range, so the
        /// default 0.03 becomes 7.65.
        /// </summary>
        public FGSFilteredBitmap(BitmapSource source, PixelFormat destinationFormat, double lambda = 30.0, double sigmaColor = 0.03)
            : base(source)
        {
            if (destinationFormat != PixelFormats.Bgra32 && destinationFormat != PixelFormats.Bgr32 && destinationFormat != PixelFormats.Rgba64 && destinationFormat != PixelFormats.Rgba128Float)
                throw new ArgumentException("Unspported Format");

            this._format = destinationFormat;
            this._lambda = lambda;
            this._sigmaColor = sigmaColor * 255;
        }

        public FGSFilteredBitmap(BitmapSource source, PixelFormat destinationFormat, float[] coeffs, double lambda = 30.0, double sigmaColor = 0.03)
            : base(source)
        {
            this._coefficients = coeffs;
            if (destinationFormat != PixelFormats.Bgra32 && destinationFormat != PixelFormats.Bgr32 && destinationFormat != PixelFormats.Rgba64 && destinationFormat != PixelFormats.Rgba128Float)
                throw new ArgumentException("Unspported Format");

            this._format = destinationFormat;
            this._lambda = lambda;
            this._sigmaColor = sigmaColor * 255;
        }

        public override PixelFormat Format
        {
            get { return _format; }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The border grows with lambda rounded up, e.g. lambda 30 gives a 30-pixel border, so
            // the smoother has neighbors to read near the region's edges.
            int borderSize = (int)Math.Ceiling(_lambda);
            var img = new IppImage(this.Source, sourceRect, borderSize, IppFormat.ippFormat_8u_C3);
            // The output image gets the same in-memory border as the input, so both share one
            // layout and one inflated rectangle applies to each.
            var img2 = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C3, img.BorderInMem);

            var realSourceRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            // Coordinates are relative to the fetched region; inflating by the border makes the
            // filter cover the border pixels too.
            var srcRect = realSourceRect.Inflate(img.BorderInMem);

            CV.FastGlobalSmootherFilter(
                img, img.Stride, CV.CV_8UC3,
                img, img.Stride, CV.CV_8UC3,
                img2, img2.Stride, CV.CV_8UC3,
                srcRect,
                _lambda, _sigmaColor, _sigmaSpace, _iter);

            // The input image is released as soon as the filter has run, since only the smoothed
            // image is needed from here on.
            img.Dispose();

            var outp = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C1, default(Int32Thickness));
            if (_coefficients == null)
            {
                IPP.RGBToGray_8u_C3C1R(img2, img2.Stride, outp, outp.Stride, realSourceRect);
            }
            else
            {
                IPP.ColorToGray_8u_C3C1R(img2, img2.Stride, outp, outp.Stride, realSourceRect, _coefficients);
            }
            img2.Dispose();
            // The buffer is first filled with the source converted to the output format. The gray
            // plane must be written afterwards, because this conversion overwrites the whole
            // region.
            Source.ConvertPixels(sourceRect, buffer, bufferSize, stride, Format.GetIppFormat(), Format.IsRGB());

            // Writes the single gray channel into the buffer using the output format's layout and
            // channel argument 3.
            IPP.ConvertSingle(outp, outp.Stride, outp.Format, 0, buffer, stride, Format.GetIppFormat(), 3, realSourceRect);
        }

        /// <summary>
        /// Hides the base Clone so callers get the derived type without a cast; the cast relies on
        /// the base returning an instance of this class.
        /// </summary>
        new public FGSFilteredBitmap Clone()
        {
            return (FGSFilteredBitmap)base.Clone();
        }

        new public FGSFilteredBitmap CloneCurrentValue()
        {
            return (FGSFilteredBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        }
    }
}
