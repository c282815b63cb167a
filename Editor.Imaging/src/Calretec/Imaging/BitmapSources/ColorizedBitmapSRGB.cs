/*
 * Applies a hue-and-saturation tint to the upstream pixels through one of two SSE routines, one
 * for linear values and one for sRGB-encoded values. The tint is rebuilt from hue and saturation
 * on every CopyPixelsCore call. The chosen routine also receives the preserve-luminosity flag.
 * When the SSE route is unavailable, the buffer keeps the unmodified source pixels.
 */
using System;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.BitmapSources
{
    public class ColorizedBitmapSRGB : ChainedBitmap
    {
        /// <summary>
        /// Defaults to SSE; any other value makes CopyPixelsCore return right after copying the
        /// source.
        /// </summary>
        private CodePath _CodePath = CodePath.SSE;
        private float _hue;
        private float _saturation;
        private bool _preserveLuminosity;
        /// <summary>
        /// Chooses the linear routine, with the tint first passed through sRgbToScRgb, instead of
        /// the sRGB routine.
        /// </summary>
        private bool _isLinear;

        protected ColorizedBitmapSRGB()
        { }

        public ColorizedBitmapSRGB(BitmapSource source, double hue, double saturation, bool preserveLuminosity, bool isLinear = false) : base(source)
        {
            _hue = (float)hue;
            _saturation = (float)saturation;
            _isLinear = isLinear;
            _preserveLuminosity = preserveLuminosity;
        }

        public CodePath CodePath { get => _CodePath; set => _CodePath = value; }

        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            HSB hsbColor = new HSB(_hue / 360.0f, _saturation, 1.0f);
            RGB rgbColor = new RGB();
            ColorUtility.HsbToRgb(hsbColor, ref rgbColor);

            // Returns early for a non-SSE code path, a buffer or stride that fails the support and
            // alignment check, or pixels other than 128 bits. In each case the buffer holds the
            // source pixels unchanged.
            if (_CodePath != CodePath.SSE ||
                !SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride) ||
                Format.BitsPerPixel != 128)
            { return; }

            // For linear data, each tint component goes through sRgbToScRgb before the linear
            // routine runs; otherwise the tint goes unchanged to the sRGB routine.
            if (_isLinear)
            {
                rgbColor.Red = ColorHelper.sRgbToScRgb(rgbColor.Red);
                rgbColor.Green = ColorHelper.sRgbToScRgb(rgbColor.Green);
                rgbColor.Blue = ColorHelper.sRgbToScRgb(rgbColor.Blue);

                SSE.SSE_Colorize_Rgba128F(buffer, stride, sourceRect.Width, sourceRect.Height,
                   rgbColor.Red, rgbColor.Green, rgbColor.Blue, _preserveLuminosity);
            }
            else
            {
                SSE.SSE_Colorize_Rgba128F_sRGB(buffer, stride, sourceRect.Width, sourceRect.Height,
                    rgbColor.Red, rgbColor.Green, rgbColor.Blue, _preserveLuminosity);
            }
        }

        public new ColorizedBitmapSRGB Clone()
        {
            return (ColorizedBitmapSRGB)base.Clone();
        }

        public new ColorizedBitmapSRGB CloneCurrentValue()
        {
            return (ColorizedBitmapSRGB)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            ColorizedBitmapSRGB colorizedBitmap = (ColorizedBitmapSRGB)sourceBitmap;
            _hue = colorizedBitmap._hue;
            _saturation = colorizedBitmap._saturation;
            _isLinear = colorizedBitmap._isLinear;
            _preserveLuminosity = colorizedBitmap._preserveLuminosity;
        }
    }
}
