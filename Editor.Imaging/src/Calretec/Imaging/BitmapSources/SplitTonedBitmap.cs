
/*
 * Tints the image with two colours chosen by hue and saturation, one for dark tones and one for
 * bright ones, and blends between them by each pixel's luminance. The base pixels are copied
 * first, and the two tints are converted into the working space once per call. Each pixel's colour
 * channels are then multiplied by the blended tint scaled to unit luminance, and alpha is left
 * alone. 128-bit pixels are handled as floats capped at 1; every other format is walked as four
 * 16-bit channels per pixel.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;
public class SplitTonedBitmap : ChainedBitmap {
    private float shadowHue;
    private float shadowSaturation;
    private float highlightHue;
    private float highlightSaturation;
    private float balance;
    private CodePath _CodePath;
    protected SplitTonedBitmap() { }
    public SplitTonedBitmap(BitmapSource source, double shadowHue, double shadowSaturation, double highlightHue, double highlightSaturation, double balance) : base(source) {
        this.shadowHue = (float)shadowHue;
        this.shadowSaturation = (float)shadowSaturation;
        this.highlightHue = (float)highlightHue;
        this.highlightSaturation = (float)highlightSaturation;
        this.balance = (float)balance;
    }

    public CodePath CodePath {
        get => _CodePath;
        set => _CodePath = value;
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride) {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        // Hue is given in degrees and divided by 360 for HSB. Brightness is fixed at 1, so only
        // hue and saturation shape each tint.
        HSB shadow = new(shadowHue / 360, shadowSaturation, 1f);
        HSB highlight = new(highlightHue / 360, highlightSaturation, 1f);
        RGB shadowRGB = new();
        RGB highlightRGB = new();
        ColorUtility.HsbToRgb(shadow, ref shadowRGB);
        ColorUtility.HsbToRgb(highlight, ref highlightRGB);
        // Raising each tint channel to 2.2 decodes it from gamma-encoded values before the
        // colour-space conversion.
        shadowRGB.Red = (float)Math.Pow(shadowRGB.Red, 2.2);
        shadowRGB.Green = (float)Math.Pow(shadowRGB.Green, 2.2);
        shadowRGB.Blue = (float)Math.Pow(shadowRGB.Blue, 2.2);
        highlightRGB.Red = (float)Math.Pow(highlightRGB.Red, 2.2);
        highlightRGB.Green = (float)Math.Pow(highlightRGB.Green, 2.2);
        highlightRGB.Blue = (float)Math.Pow(highlightRGB.Blue, 2.2);
        ColorMatrix cm = ColorMatrix.Identity;
        // Converts both tints from sRGB with a D65 white to ProPhoto RGB with a D50 white using
        // Bradford adaptation. This matches the space whose luminance weights the float path uses.
        cm.ColorConvertion(ColorSpaceEnum.sRGB, Illuminant.D65, ColorSpaceEnum.ProPhotoRGB, Illuminant.D50, AdaptationMethod.Bradford);
        cm.TransformVector(ref shadowRGB.Red, ref shadowRGB.Green, ref shadowRGB.Blue);
        cm.TransformVector(ref highlightRGB.Red, ref highlightRGB.Green, ref highlightRGB.Blue);
        ColorSpace gamma = ColorSpaces.ProPhotoRGB;
        // Balance sets the exponent applied to luminance: 1 + power when power ≥ 0, and 1 / (1 −
        // power) otherwise. Balance −0.5 gives 1.5, lowering y so more pixels lean to the shadow
        // tint. Balance 0.5 gives 1/1.5 ≈ 0.67, raising y toward the highlight tint. Balance 0
        // leaves y unchanged.
        float power = -balance;
        if (Format.BitsPerPixel == 128) {
            for (int j = 0; j < sourceRect.Height; j++) {
                float* pBuffer = (float*)(buffer + j * stride);
                for (int i = 0; i < sourceRect.Width; i++) {
                    // y is the pixel's luminance raised to 0.7/1.26 and then to the balance
                    // exponent. A y of 0 picks the shadow tint and 1 picks the highlight tint.
                    float y = (float)Math.Pow(Math.Pow(*pBuffer * gamma.Yr + pBuffer[1] * gamma.Yg + pBuffer[2] * gamma.Yb, 0.7 / 1.26), (power >= 0) ? 1d + power : 1d / (1d - power));
                    float r1 = MathHelper.Lerp(shadowRGB.Red, highlightRGB.Red, y);
                    float g1 = MathHelper.Lerp(shadowRGB.Green, highlightRGB.Green, y);
                    float b1 = MathHelper.Lerp(shadowRGB.Blue, highlightRGB.Blue, y);
                    // k scales the blended tint to luminance 1, so multiplying by it shifts the
                    // colour while keeping the pixel's luminance about the same before the cap at
                    // 1.
                    float k = (float)(1d / (r1 * gamma.Yr + g1 * gamma.Yg + b1 * gamma.Yb));
                    float rr = r1 * k;
                    float rg = g1 * k;
                    float rb = b1 * k;
                    *pBuffer *= rr;
                    pBuffer[1] *= rg;
                    pBuffer[2] *= rb;
                    *pBuffer = (*pBuffer).Min(1);
                    pBuffer[1] = pBuffer[1].Min(1);
                    pBuffer[2] = pBuffer[2].Min(1);
                    pBuffer += 4;
                }
            }
            return;
        }
        for (int j = 0; j < sourceRect.Height; j++) {
            ushort* pBuffer = (ushort*)(buffer + j * stride);
            for (int i = 0; i < sourceRect.Width; i++) {
                // 16-bit path: luminance comes from fixed weights and is scaled to 0..1 by
                // dividing by 65535. Its exponent 0.5555… equals the 0.7/1.26 of the float path.
                float og = (float)((*pBuffer * 0.212500005960464 + pBuffer[1] * 0.715399980545044 + pBuffer[2] * 0.0720999985933304) / 65535.0);
                float y = (float)Math.Pow(Math.Pow(og, 0.555555582046509), (power >= 0) ? 1d + power : 1d / (1d - power));
                float r1 = MathHelper.Lerp(shadowRGB.Red, highlightRGB.Red, y);
                float g1 = MathHelper.Lerp(shadowRGB.Green, highlightRGB.Green, y);
                float b1 = MathHelper.Lerp(shadowRGB.Blue, highlightRGB.Blue, y);
                // Same unit-luminance scaling of the tint using the fixed weights. The products
                // are then clamped to 0..65535 and rounded by adding 0.5 before truncation, and
                // alpha at index 3 is skipped.
                float rk = (float)(1 / (r1 * 0.212500005960464 + g1 * 0.715399980545044 + b1 * 0.0720999985933304));
                r1 *= rk;
                g1 *= rk;
                b1 *= rk;
                *pBuffer = (ushort)((*pBuffer * r1).Clamp(0, 65535) + 0.5);
                pBuffer[1] = (ushort)((pBuffer[1] * g1).Clamp(0, 65535) + 0.5);
                pBuffer[2] = (ushort)((pBuffer[2] * b1).Clamp(0, 65535) + 0.5);
                pBuffer += 4;
            }
        }
    }

    new public SplitTonedBitmap Clone() => (SplitTonedBitmap)base.Clone();

    new public SplitTonedBitmap CloneCurrentValue() => (SplitTonedBitmap)base.CloneCurrentValue();

    /// <summary>
    /// Copies the tone parameters after the base state, so the copy tints exactly like the source
    /// bitmap.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen) {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        SplitTonedBitmap bitmap = (SplitTonedBitmap)sourceBitmap;
        shadowHue = bitmap.shadowHue;
        shadowSaturation = bitmap.shadowSaturation;
        highlightHue = bitmap.highlightHue;
        highlightSaturation = bitmap.highlightSaturation;
        balance = bitmap.balance;
    }
}
