/*
 * Recolors the upstream bitmap's pixels in place, after they have been copied into the caller's
 * buffer. A tint colour is built from the stored hue (in degrees, scaled to 0–1) and saturation at
 * full brightness. CopyPixelsCore then takes one of four paths: a vectorised SSE routine; a
 * luma-times-tint loop for 128-bit pixels when colorize is set; a per-pixel hue replacement for
 * other 128-bit pixels; or a 16-bit-per-channel multiply for every other format. Clone and
 * CopyCore carry the settings over to copies.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Helpers;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources
{
    public class ColorizedBitmap : ChainedBitmap
    {
        /// <summary>
        /// Hue in degrees; it is divided by 360 before it goes into an HSB value, so 180 becomes
        /// 0.5.
        /// </summary>
        private float _hue;
        private float _saturation;
        /// <summary>
        /// Chooses the 128-bit behaviour: true replaces each colour with luma times the tint, while
        /// false keeps each pixel's own saturation and brightness and swaps in the stored hue. Only
        /// the false case can take the SSE route.
        /// </summary>
        private bool _isColorized;
        private Lut3D _lutColorize;
        /// <summary>
        /// The SSE route is taken only when this equals CodePath.SSE; within this class only the
        /// property assigns it.
        /// </summary>
        private CodePath _CodePath;

        protected ColorizedBitmap()
        { }

        /// <summary>
        /// Stores the settings and builds a Lut3D from hue and saturation; no pixels are touched
        /// until CopyPixelsCore runs.
        /// </summary>
        public ColorizedBitmap(BitmapSource source, float hue, float saturation, bool colorize) : base(source)
        {
            _hue = hue;
            _saturation = saturation;
            _isColorized = colorize;

            _lutColorize = new Lut3D();

            _lutColorize.InitFromHue(hue, saturation, true);
        }

        public CodePath CodePath { get => _CodePath; set => _CodePath = value; }

        /// <summary>
        /// Fills the buffer from the upstream chain first, then rewrites the first three channels
        /// of each pixel. The buffer holds only the requested rectangle, so row j starts at buffer
        /// + j * stride whatever sourceRect.X and Y are.
        /// </summary>
        protected unsafe override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            System.Windows.Media.ColorSpace srgb, ProPhotoSpace;
            ProPhotoSpace = System.Windows.Media.ColorSpaces.ProPhotoRGB;
            srgb = System.Windows.Media.ColorSpaces.sRGB;

            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Brightness is fixed at 1, so the tint carries only hue and saturation; a hue of 90
            // becomes 0.25.
            HSB hsbColor = new HSB(_hue / 360.0f, _saturation, 1.0f);
            RGB rgbColor = new RGB();
            System.Windows.Media.ColorUtility.HsbToRgb(hsbColor, ref rgbColor);
            float f = 1.0f;

            RGB hueColor = rgbColor;

            // Forward and inverse conversions between ProPhoto RGB under D50 and sRGB under D65
            // with Bradford adaptation; matrixT and matrixTi feed the hue-replacement loop.
            var matrixT = ColorMatrix.Identity;
            matrixT.ColorConvertion(ColorSpaceEnum.ProPhotoRGB, Illuminant.D50, ColorSpaceEnum.sRGB, Illuminant.D65, AdaptationMethod.Bradford);

            var matrixTi = ColorMatrix.Identity;
            matrixTi.ColorConvertion(ColorSpaceEnum.sRGB, Illuminant.D65, ColorSpaceEnum.ProPhotoRGB, Illuminant.D50, AdaptationMethod.Bradford);

            var matrixHue = ColorMatrix.Identity;
            matrixHue.ColorConvertion(ColorSpaceEnum.ProPhotoRGB, Illuminant.D50, ColorSpaceEnum.sRGB, Illuminant.D65, AdaptationMethod.Bradford);
            matrixHue.Scale(hueColor.Red, hueColor.Green, hueColor.Blue);
            matrixHue.Scale(f, f, f);
            matrixHue.ColorConvertion(ColorSpaceEnum.sRGB, Illuminant.D65, ColorSpaceEnum.ProPhotoRGB, Illuminant.D50, AdaptationMethod.Bradford);

            // The SSE routine needs four things: colorize off, the code path set to SSE, a buffer
            // address and stride that pass the support and alignment check, and 128-bit pixels. If
            // any one fails, the scalar loops below run instead.
            if (!_isColorized &&
                _CodePath == CodePath.SSE &&
                SSE.CheckSupportAndAlignments(buffer.ToInt64(), stride) &&
                this.Format.BitsPerPixel == 128)
            {
                SSE.SSE_Colorize_Rgba128F(buffer, stride, sourceRect.Width, sourceRect.Height,
                    rgbColor.Red, rgbColor.Green, rgbColor.Blue, false
                    );
            }
            else
            {
                switch (this.Format.BitsPerPixel)
                {
                    case 128:
                        if (_isColorized)
                        {
                            // Each 128-bit pixel is four floats; only the first three are
                            // rewritten, and p advances by four to step over the fourth.
                            for (int j = 0; j < sourceRect.Height; j++)
                            {
                                float* p = (float*)(buffer + (j * stride));

                                for (int i = 0; i < sourceRect.Width; i ++)
                                {
                                    // Luma uses the ProPhoto RGB Y coefficients, is scaled by the
                                    // tint and is capped at 1. For example, luma 0.8 with a tint
                                    // red of 1 gives red 0.8, and any product above 1 becomes 1.
                                    // Negative values are not raised.
                                    var Y_luma = p[0] * ProPhotoSpace.Yr + p[1] * ProPhotoSpace.Yg + p[2] * ProPhotoSpace.Yb;

                                    p[0] = FloatExtensions.Min(Y_luma * rgbColor.Red, 1.0f);
                                    p[1] = FloatExtensions.Min(Y_luma * rgbColor.Green, 1.0f);
                                    p[2] = FloatExtensions.Min(Y_luma * rgbColor.Blue, 1.0f);

                                    p += 4;
                                }
                            }
                        }
                        else
                        {
                            // rgbColor is reused as per-pixel scratch from here on, so the tint
                            // computed above is no longer available in this branch.
                            rgbColor = new RGB();
                            HSB hsbColorTemp = new HSB();

                            var _scRGB = new XYZ(ProPhotoSpace.RefWhiteRGB_X, ProPhotoSpace.RefWhiteRGB_Y, ProPhotoSpace.RefWhiteRGB_Z);
                            for (int j = 0; j < sourceRect.Height; j++)
                            {
                                float4* p = (float4*)(buffer + (j * stride));

                                for (int i = 0; i < sourceRect.Width; i++)
                                {
                                    // Each pixel goes through matrixT, is encoded to sRGB and
                                    // turned into HSB, where only the hue is replaced. It is then
                                    // decoded back to linear and sent through matrixTi, so the
                                    // pixel's own saturation and brightness survive.
                                    var pixel_ProPhoto_XYZ = matrixT.Transform(p->XYZ);

                                    ColorHelper.ScRgbTosRgb(pixel_ProPhoto_XYZ.X, ref rgbColor.Red);
                                    ColorHelper.ScRgbTosRgb(pixel_ProPhoto_XYZ.Y, ref rgbColor.Green);
                                    ColorHelper.ScRgbTosRgb(pixel_ProPhoto_XYZ.Z, ref rgbColor.Blue);

                                    System.Windows.Media.ColorUtility.RgbToHsb(rgbColor, ref hsbColorTemp);
                                    hsbColorTemp.Hue = _hue / 360.0f;
                                    System.Windows.Media.ColorUtility.HsbToRgb(hsbColorTemp, ref rgbColor);

                                    rgbColor.Red = ColorHelper.sRgbToScRgb(rgbColor.Red);
                                    rgbColor.Green = ColorHelper.sRgbToScRgb(rgbColor.Green);
                                    rgbColor.Blue = ColorHelper.sRgbToScRgb(rgbColor.Blue);

                                    // Back to ProPhoto space; the write that follows keeps the
                                    // pixel's fourth component W unchanged.
                                    matrixTi.TransformVector(ref rgbColor.Red, ref rgbColor.Green, ref rgbColor.Blue);

                                    *p = new float4(rgbColor.Red, rgbColor.Green, rgbColor.Blue, p->W);
                                    p++;
                                }
                            }
                        }
                        break;

                    // Any format other than 128 bits per pixel is read as four 16-bit channels per
                    // pixel; the first three are multiplied by the tint and the fourth is left as
                    // is.
                    default:
                        for (int j = 0; j < sourceRect.Height; j++)
                        {
                            ushort* p = (ushort*)(buffer + (j * stride));

                            for (int i = 0; i < sourceRect.Width; i ++)
                            {
                                var r = p[0] * rgbColor.Red;
                                var g = p[1] * rgbColor.Green;
                                var b = p[2] * rgbColor.Blue;

                                // Each value is clamped to 0..65535 and rounded by adding 0.5
                                // before truncation. So 40000 × 0.5 gives 20000, 70000 clamps to
                                // 65535, and 65535.5 truncates back to 65535, which means the cast
                                // never wraps.
                                p[0] = (ushort)(FloatExtensions.Clamp(r, 0, ushort.MaxValue) + 0.5f);
                                p[1] = (ushort)(FloatExtensions.Clamp(g, 0, ushort.MaxValue) + 0.5f);
                                p[2] = (ushort)(FloatExtensions.Clamp(b, 0, ushort.MaxValue) + 0.5f);

                                p += 4;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Hides the base Clone to return the derived type; the cast throws if base.Clone yields
        /// any other type.
        /// </summary>
        public new ColorizedBitmap Clone()
        {
            return (ColorizedBitmap)base.Clone();
        }

        public new ColorizedBitmap CloneCurrentValue()
        {
            return (ColorizedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Runs the base copy first, then takes hue, saturation and the colorize flag from the
        /// source; the cast throws InvalidCastException if the source is not a ColorizedBitmap.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            ColorizedBitmap colorizedBitmap = (ColorizedBitmap)sourceBitmap;
            _hue = colorizedBitmap._hue;
            _saturation = colorizedBitmap._saturation;
            _isColorized = colorizedBitmap._isColorized;
        }
    }
}
