/*
 * Tints the upstream pixels in place with one colour, derived once from hue and saturation at
 * construction. CopyPixelsCore pulls the requested rectangle into the buffer and hands it to an
 * SSE colourize routine for four-float pixels, passing the preserve-luminosity flag along.
 * CopyCore copies the precomputed tint and the flag, because hue and saturation themselves are not
 * kept.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class ColorizedBitmap2 : ChainedBitmap
    {
        private bool _preserveLuminosity;
        private float _red;
        private float _green;
        private float _blue;

        protected ColorizedBitmap2()
        { }

        /// <summary>
        /// Hue is in degrees and divided by 360, so 240 becomes about 0.667; brightness is fixed at
        /// 1.
        /// </summary>
        public ColorizedBitmap2(BitmapSource source, double hue, double saturation, bool preserveLuminosity) : base(source)
        {
            _preserveLuminosity = preserveLuminosity;

            HSB hsbColor = new HSB((float)hue / 360.0f, (float)saturation, 1.0f);
            RGB rgbColor = new RGB();
            ColorUtility.HsbToRgb(hsbColor, ref rgbColor);
            _red = rgbColor.Red;
            _green = rgbColor.Green;
            _blue = rgbColor.Blue;
        }

        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // The buffer holds only the requested region, so the rectangle passed on starts at 0,0
            // and has the request's size.
            System.Windows.Int32Rect bounds = new System.Windows.Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            SSE.Colorize_32f_AC4IR(buffer, stride, bounds, _red, _green, _blue, _preserveLuminosity);
        }

        public new ColorizedBitmap2 Clone()
        {
            return (ColorizedBitmap2)base.Clone();
        }

        public new ColorizedBitmap2 CloneCurrentValue()
        {
            return (ColorizedBitmap2)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            ColorizedBitmap2 colorizedBitmap = (ColorizedBitmap2)sourceBitmap;
            _red = colorizedBitmap._red;
            _green = colorizedBitmap._green;
            _blue = colorizedBitmap._blue;
            _preserveLuminosity = colorizedBitmap._preserveLuminosity;
        }
    }
}
