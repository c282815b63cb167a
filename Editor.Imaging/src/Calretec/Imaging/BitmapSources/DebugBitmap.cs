/*
 * Builds a per-pixel hue visualization over the chained source. After the base class fills the
 * caller's buffer, each pixel is taken from ProPhoto to sRGB primaries and gamma-encoded. It is
 * then forced to full saturation and mid lightness in HSL, decoded, and written back to ProPhoto
 * space in place. The five constructor amounts are stored and carried across copies by CopyCore.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public class DebugBitmap : ChainedBitmap
    {
        private float contrast;
        private float exposure;
        private float lightness;
        private float vibrance;
        private float hsl_adjust;

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures"), EditorBrowsable(EditorBrowsableState.Advanced)]
        protected DebugBitmap()
            : base()
        {
        }

        public DebugBitmap(BitmapSource source, double amount1, double amount2, double amount3, double amount4, double amount5)
            : base(source)
        {
            this.contrast = (float)amount1;
            this.exposure = (float)amount2;
            this.lightness = (float)amount3;
            this.vibrance = (float)amount4;
            this.hsl_adjust = (float)amount5;
        }

        /// <summary>
        /// Returns a band weight for a hue in degrees: 1 between h2 and h3, a linear ramp up from
        /// h1 to h2, a ramp down from h3 to h4, and 0 elsewhere. Math.Max keeps each divisor at
        /// least 0.01, so equal edges don't divide by zero. With the edges 315, 345, 15, 45 used
        /// below, hue 330 gives (330 - 315) / 30 = 0.5 and hue 30 gives 1 - (30 - 15) / 30 = 0.5.
        /// </summary>
        unsafe float AdjustHue(float hue, float h1, float h2, float h3, float h4)
        {
            hue = hue < h2 || hue > h3
                ? hue <= h1 || hue >= h2
                    ? hue <= h3 || hue >= h4
                        ? 0.0f
                        : (float)(1.0 - (hue - h3) / Math.Max(0.01f, (h4 - h3)))
                    : (hue - h1) / Math.Max(0.01f, (h2 - h1))
                : 1.0f;

            return hue;
        }

        /// <summary>
        /// Lets the base class fill the buffer first, then rewrites each pixel in place. Every row
        /// starts at buffer + h * stride and is read as consecutive float4 values.
        /// </summary>
        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Both conversion matrices are built once per call, outside the pixel loop.
            var normalizeToSRGB = ColorMatrix.Identity;
            normalizeToSRGB.ProPhotoRgbD50TosRgbD50();

            var normalizeToD50 = ColorMatrix.Identity;
            normalizeToD50.sRgbD50ToProPhotoRgbD50();

            for (int h = 0; h < sourceRect.Height; h++)
            {
                float4* pixel = (float4*)(buffer + h * stride);

                for (int w = 0; w < sourceRect.Width; w++)
                {
                    var color = *pixel;
                    // Only the XYZ part is converted; the fourth component stays as read because
                    // only color.XYZ is written back.
                    var lum1 = normalizeToSRGB.Transform(color.XYZ);
                    lum1 = lum1.Saturate();
                    // Raising to 1/2.2 gamma-encodes the values before the HSL conversion.
                    lum1 = lum1.Pow(1.0f / 2.2f);

                    var rgb = new RGB(lum1.X, lum1.Y, lum1.Z);

                    var hsl = new HSL();
                    ColorUtility.RgbToHls(rgb, ref hsl);
                    // Forcing saturation 1 and lightness 0.5 keeps only the hue, so each pixel
                    // shows its hue as a fully saturated color.
                    hsl.Saturation = 1;
                    hsl.Lightness = 0.5f;
                    ColorUtility.HlsToRgb(hsl, ref rgb);

                    // Hue is scaled by 360 here to match the degree-valued band edges.
                    AdjustHue(hsl.Hue*360, 315, 345, 15, 45);

                    var normalized2 = new float3(rgb.Red, rgb.Green, rgb.Blue);
                    normalized2 = normalized2.Saturate();
                    // Reverses the encoding: decode with 2.2, convert back to ProPhoto primaries,
                    // then raise to 1.8.
                    lum1 = normalized2.Pow(2.2f);
                    lum1 = normalizeToD50.Transform(lum1);
                    lum1 = lum1.Pow(1.8f);

                    color.XYZ = lum1;

                    *pixel = color;
                    pixel++;
                }
            }
        }

        public DebugBitmap Clone()
        {
            return (DebugBitmap)base.Clone();
        }

        public DebugBitmap CloneCurrentValue()
        {
            return (DebugBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies all five amounts after the base copy, so clones and frozen copies keep the same
        /// settings.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            var bitmap = (DebugBitmap)sourceBitmap;
            this.contrast = bitmap.contrast;
            this.exposure = bitmap.exposure;
            this.lightness = bitmap.lightness;
            this.vibrance = bitmap.vibrance;
            this.hsl_adjust = bitmap.hsl_adjust;
        }
    }
}
