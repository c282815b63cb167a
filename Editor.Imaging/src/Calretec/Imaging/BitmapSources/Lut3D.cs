/*
 * Holds a 3D colour lookup table as a grid of float4 entries in one aligned native buffer, and
 * maps colours through it by trilinear interpolation. Tables come from a .cube text file, from a
 * strip image of side-by-side slices, from the identity constructor, or from generated hue tints.
 * The loaders and generators call Init to size and allocate the grid, fill the real entries, then
 * call FireChanged to copy the last entry on each axis into an extra padding slot. The Evaluate
 * overloads all read the grid with one layout, index = x + y * dim + z * plane, so X varies
 * fastest. ConvertToLinearProPhotoRGB rebuilds the grid by sampling the current one through
 * colour-space conversions.
 */
using Calretec.Core;
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Helpers;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources;


public class Lut3D : DisposableObject {
    /// <summary>
    /// Cube lines are split on single spaces only, so tab-separated values stay together in one
    /// token.
    /// </summary>
    readonly char[] separators = new char[] { ' ' };

    /// <summary>
    /// These patterns match cube keywords after optional leading whitespace and capture the point
    /// count or the numeric tokens.
    /// </summary>
    readonly Regex lut3DSizeRegex = new(@"\s*LUT_3D_SIZE\s+(\d+)");
    readonly Regex lut1DInputRangeRegex = new(@"\s*LUT_1D_INPUT_RANGE\s+([0-9\.-]+)\s+([0-9\.-]+)");

    readonly Regex domainMinRegex = new(@"\s*DOMAIN_MIN\s+([0-9\.-]+)\s+([0-9\.-]+)\s+([0-9\.-]+)");

    /// <summary>
    /// The input domain defaults to 0..1 per channel; LoadCube replaces it from DOMAIN_MIN and
    /// DOMAIN_MAX lines.
    /// </summary>
    float3 domainMin = new(0, 0, 0);
    float3 domainMax = new(1, 1, 1);
    /// <summary>
    /// dim is the number of entries per axis in the buffer, Size plus one when a padding slot is
    /// kept; plane is dim squared, the stride between blue slices.
    /// </summary>
    private int dim;
    private int plane;
    private int size;
    /// <summary>
    /// These cap the lower corner index in the float and byte Evaluate overloads. With padding,
    /// maxFloatIndex is Size - 1, so its +1 neighbour is the padding slot. maxByteIndex is one
    /// higher, and the byte path stays in range through byteScale rather than through this cap.
    /// </summary>
    private int maxFloatIndex;
    private int maxByteIndex;
    private string title;
    private float byteScale;
    private string fileName;
    private float sizeScale;
    /// <summary>
    /// Set by Init; when it is false, FireChanged does nothing.
    /// </summary>
    private bool hasExtraEntry;
    /// <summary>
    /// The colour space and reference white used by RGB2Lab and Lab2RGB.
    /// </summary>
    ColorSpace colorSpace = ColorSpaces.sRGB;
    XYZ whitePoint = new XYZ(ColorSpaces.sRGB.RefWhiteRGB_X, ColorSpaces.sRGB.RefWhiteRGB_Y, ColorSpaces.sRGB.RefWhiteRGB_Z);
    /// <summary>
    /// Native grid of dim cubed float4 entries, 16 bytes each.
    /// </summary>
    private AlignedMemoryBuffer buffer;

    /// <summary>
    /// Loads through Load. A .cube file that fails to parse does not throw here, because LoadCube
    /// catches the error and shows it.
    /// </summary>
    public Lut3D(string path) {
        Load(path);
    }

    /// <summary>
    /// The id a LUT is picked by in settings: its title.
    /// </summary>
    public string Id => Title;

    /// <summary>
    /// Builds a two-point identity table in which each axis holds 0 and 1, so interpolation returns
    /// about the input: Evaluate of 0.3 per channel scales by 0.9999 and yields roughly 0.29997.
    /// </summary>
    public Lut3D() {
        Init(2, true);
        title = "Identity";
        unsafe {
            float4* p = (float4*)buffer.Buffer;
            float f = 1.0f / (Size - 1);
            for (int b = 0; b < Size; b++) {
                for (int g = 0; g < Size; g++) {
                    for (int r = 0; r < Size; r++) {
                        p[r + g * dim + b * plane] = new float4(r * f, g * f, b * f, 1);
                    }
                }
            }
        }
        // Fills the padding slots at index 2 on each axis from index 1.
        FireChanged();
    }

    protected override void DisposeUnmanagedResources() {
        base.DisposeUnmanagedResources();
    }

    /// <summary>
    /// Sets the grid geometry for n points per axis and allocates a new buffer, replacing the
    /// field. Callers then fill entries 0..n-1 and call FireChanged. With extraEntry, dim is n + 1,
    /// so one padding slot per axis lets interpolation read a +1 neighbour at the top edge.
    /// </summary>
    public unsafe void Init(int n, bool extraEntry) {
        hasExtraEntry = extraEntry;
        size = n;
        dim = n + (extraEntry ? 1 : 0);
        plane = dim * dim;
        maxFloatIndex = dim - 2;
        maxByteIndex = dim - 1;
        // The small offset keeps an input of exactly 1 scaled to just under size - 1, so truncating
        // it never reaches the padding slot as a lower corner. For size 8 an input of 1 scales to
        // 6.9999 and gives corner 6.
        sizeScale = size - 1 - 0.0001f;
        // Maps a byte 0..255 onto 0..sizeScale. With size 8, the byte 255 becomes 6.9999.
        byteScale = sizeScale / 255f;

        // The size is one 16-byte float4 per entry, padding included; IsValidSize keeps this int
        // product in range for loaded sizes.
        buffer = new AlignedMemoryBuffer(plane * dim * 16, 16, 64);
        float4* p = (float4*)buffer.Buffer;

        // Every slot, padding included, starts at -1 in all components until a loader or
        // FireChanged overwrites it.
        for (int i = 0; i < dim; i++) {
            for (int j = 0; j < dim; j++) {
                for (int k = 0; k < dim; k++) {
                    p[k + j * dim + i * plane] = new float4(-1);
                }
            }
        }
    }

    /// <summary>
    /// Accepts sizes whose padded buffer of (n + 1)^3 entries at 16 bytes each fits in int bytes;
    /// the long cast stops the product overflowing. 510 passes at 2,134,925,296 bytes, while 511
    /// needs 2,147,483,648, one over int.MaxValue, so 510 is the largest size accepted.
    /// </summary>
    private static bool IsValidSize(int n) {
        return n >= 1 && (long)(n + 1) * (n + 1) * (n + 1) * 16 <= int.MaxValue;
    }

    /// <summary>
    /// Chooses the loader by extension, ignoring case: .cube is parsed as text, .3dl is refused,
    /// and any other extension is decoded as a lookup image.
    /// </summary>
    public void Load(string path) {
        string ext = Path.GetExtension(path);
        if (string.Equals(ext, ".cube", StringComparison.OrdinalIgnoreCase)) {
            LoadCube(path);
        }
        else if (!string.Equals(ext, ".3dl", StringComparison.OrdinalIgnoreCase)) {
            LoadImage(path);
        }
        else {
            throw new NotSupportedException(".3dl files currently not supported.");
        }
    }

    /// <summary>
    /// Treats the components as sRGB-encoded and decodes each one to linear. It then converts with
    /// colorSpace.RGB2XYZ and to Lab against whitePoint. The XYZ value carries linear RGB until the
    /// transform.
    /// </summary>
    Lab RGB2Lab(RGB rgb) {
        Lab lab = new();
        XYZ xyz = new XYZ(rgb.Red, rgb.Green, rgb.Blue);
        xyz.X = ColorHelper.sRgbToScRgb(xyz.X);
        xyz.Y = ColorHelper.sRgbToScRgb(xyz.Y);
        xyz.Z = ColorHelper.sRgbToScRgb(xyz.Z);
        ColorUtility.XYZ2Lab(colorSpace.RGB2XYZ.Transform(xyz), ref lab, whitePoint);
        return lab;
    }

    /// <summary>
    /// The inverse of RGB2Lab: Lab to XYZ against whitePoint, then XYZ2RGB, then sRGB encoding per
    /// channel.
    /// </summary>
    RGB Lab2RGB(Lab lab) {
        XYZ xyz = new();
        ColorUtility.Lab2XYZ(lab, ref xyz, whitePoint);
        XYZ rgb = colorSpace.XYZ2RGB.Transform(xyz);
        float r = 0;
        float g = 0;
        float b = 0;
        ColorHelper.ScRgbTosRgb(rgb.X, ref r);
        ColorHelper.ScRgbTosRgb(rgb.Y, ref g);
        ColorHelper.ScRgbTosRgb(rgb.Z, ref b);
        return new RGB(r, g, b);
    }

    /// <summary>
    /// Applies matrix m in linear light: decode, transform, then re-encode.
    /// </summary>
    RGB TransformRgb(RGB rgb, ColorMatrix m) {
        XYZ xyz = new XYZ(rgb.Red, rgb.Green, rgb.Blue);
        xyz.X = ColorHelper.sRgbToScRgb(xyz.X);
        xyz.Y = ColorHelper.sRgbToScRgb(xyz.Y);
        xyz.Z = ColorHelper.sRgbToScRgb(xyz.Z);
        XYZ transformed = m.Transform(xyz);
        float r = 0;
        float g = 0;
        float b = 0;
        ColorHelper.ScRgbTosRgb(transformed.X, ref r);
        ColorHelper.ScRgbTosRgb(transformed.Y, ref g);
        ColorHelper.ScRgbTosRgb(transformed.Z, ref b);
        return new RGB(r, g, b);
    }

    HSB RGB2HSB(RGB rgb) {
        HSB hsb = new();
        ColorUtility.RgbToHsb(rgb, ref hsb);
        return hsb;
    }

    RGB HSB2RGB(HSB hsb) {
        RGB rgb = new();
        ColorUtility.HsbToRgb(hsb, ref rgb);
        return rgb;
    }

    /// <summary>
    /// Lifts every channel by amount, then pulls any channel above 1 back to exactly 1. It does
    /// this by blending the whole colour toward its gray luminance l with factor (1 - x) / (l - x).
    /// Since the weights sum to about 1, the blend keeps luminance and only lowers saturation. For
    /// (1.2, 0.5, 0.5) with weights 0.299/0.587/0.114, l is 0.7093 and f is 0.2 / 0.4907 = 0.4076,
    /// which gives red 1.0.
    /// </summary>
    public float3 AddLuminosity(float3 rgb, float3 tint, float3 luminance, float amount) {
        rgb += amount;
        if (rgb.X > 1.0) {
            float l = rgb.Dot(luminance);
            float f = (float)(((1.0) - (rgb.X)) / ((double)l - (rgb.X)));
            rgb = rgb.Lerp(new float3(l), f);
        }
        if (rgb.Y > 1.0) {
            float l = rgb.Dot(luminance);
            float f = (float)(((1.0) - (rgb.Y)) / ((double)l - (rgb.Y)));
            rgb = rgb.Lerp(new float3(l), f);
        }
        if (rgb.Z > 1.0) {
            float l = rgb.Dot(luminance);
            float f = (float)(((1.0) - (rgb.Z)) / ((double)l - (rgb.Z)));
            rgb = rgb.Lerp(new float3(l), f);
        }
        return rgb;
    }

    /// <summary>
    /// Multiplies by tint; when that loses more than 0.001 of luminance, AddLuminosity adds the
    /// loss back to every channel. For example, gray 0.5 tinted by (1, 0.5, 0.5) with weights
    /// 0.299/0.587/0.114 drops from luminance 0.5 to 0.32475. Adding 0.17525 gives (0.675, 0.425,
    /// 0.425), which brings luminance back to about 0.5.
    /// </summary>
    public float3 TintColor(float3 rgb, float3 tint, float3 luminance) {
        var l = rgb.Dot(luminance);
        rgb *= tint;
        var l2 = rgb.Dot(luminance);
        var l3 = l - l2;
        // A tint that brightens, or darkens only slightly, is returned as multiplied.
        if (l3 <= 0.001) {
            return rgb;
        }
        rgb = AddLuminosity(rgb, tint, luminance, l3);
        return rgb;
    }

    /// <summary>
    /// Rebuilds the table point by point. Each grid colour is decoded from sRGB, converted with the
    /// matrix pairing ProPhotoRGB/D50 and sRGB/D65 under Bradford, re-encoded and looked up in the
    /// current table. The result is then decoded, converted back with the swapped matrix and
    /// re-encoded. It is written to a new buffer because Evaluate keeps reading the old one during
    /// the loop; writing in place would let later lookups see entries that are already converted.
    /// </summary>
    public unsafe void ConvertToLinearProPhotoRGB() {
        AlignedMemoryBuffer lutbuffer = new AlignedMemoryBuffer(dim * plane * 16, 16, 64);
        float4* p = (float4*)lutbuffer.Buffer;
        int r, g, b;
        float f;
        float3 rgb;
        ColorMatrix mSrgbToProPhotoRGB = new();
        mSrgbToProPhotoRGB.ColorConvertion(
        ColorSpaceEnum.ProPhotoRGB, Illuminant.D50,
        ColorSpaceEnum.sRGB, Illuminant.D65,
        AdaptationMethod.Bradford);

        ColorMatrix mProPhotoRGBToSrgb = new();
        mProPhotoRGBToSrgb.ColorConvertion(
        ColorSpaceEnum.sRGB, Illuminant.D65,
        ColorSpaceEnum.ProPhotoRGB, Illuminant.D50,
        AdaptationMethod.Bradford);


        f = 1.0f / (Size - 1);
        float d1, d2, d3;
        d1 = 0;
        d2 = 0;
        d3 = 0;
        for (r = 0; r < Size; r++) {
            for (g = 0; g < Size; g++) {
                for (b = 0; b < Size; b++) {


                    // The loop variable b walks the stride-1 axis and fills X, and r walks the
                    // slowest axis and fills Z, matching the layout Evaluate reads.
                    rgb = new float3(b * f, g * f, r * f);
                    rgb.X = ColorHelper.sRgbToScRgb(rgb.X);
                    rgb.Y = ColorHelper.sRgbToScRgb(rgb.Y);
                    rgb.Z = ColorHelper.sRgbToScRgb(rgb.Z);
                    rgb = mSrgbToProPhotoRGB.Transform(rgb);
                    rgb = rgb.Saturate();
                    ColorHelper.ScRgbTosRgb(rgb.X, ref d1);
                    ColorHelper.ScRgbTosRgb(rgb.Y, ref d2);
                    ColorHelper.ScRgbTosRgb(rgb.Z, ref d3);
                    rgb.X = d1;
                    rgb.Y = d2;
                    rgb.Z = d3;
                    rgb = Evaluate(rgb);
                    rgb.X = ColorHelper.sRgbToScRgb(rgb.X);
                    rgb.Y = ColorHelper.sRgbToScRgb(rgb.Y);
                    rgb.Z = ColorHelper.sRgbToScRgb(rgb.Z);
                    rgb = mProPhotoRGBToSrgb.Transform(rgb);
                    ColorHelper.ScRgbTosRgb(rgb.X, ref d1);
                    ColorHelper.ScRgbTosRgb(rgb.Y, ref d2);
                    ColorHelper.ScRgbTosRgb(rgb.Z, ref d3);
                    rgb.X = d1;
                    rgb.Y = d2;
                    rgb.Z = d3;
                    p[b + g * dim + r * plane] = new float4(rgb, 1);
                }
            }
        }
        // The buffer is swapped in only after every entry is computed. FireChanged then fills the
        // new buffer's padding slots, which this loop never writes.
        buffer = lutbuffer;
        FireChanged();
    }

    ColorMatrix mSrgbToProPhotoRGB;
    ColorMatrix mProPhotoRGBToSrgb;
    bool matricesInitialized;
    /// <summary>
    /// Builds the two conversion matrices once. ProPhotoRGB2RGB and RGB2ProPhotoRGB read these
    /// fields, so this must run before either of them.
    /// </summary>
    public void EnsureColorMatrices() {
        if (matricesInitialized) {
            return;
        }
        mSrgbToProPhotoRGB = new();
        mSrgbToProPhotoRGB.ColorConvertion(
        ColorSpaceEnum.ProPhotoRGB, Illuminant.D50,
        ColorSpaceEnum.sRGB, Illuminant.D65,
        AdaptationMethod.Bradford);

        mProPhotoRGBToSrgb = new();
        mProPhotoRGBToSrgb.ColorConvertion(
        ColorSpaceEnum.sRGB, Illuminant.D65,
        ColorSpaceEnum.ProPhotoRGB, Illuminant.D50,
        AdaptationMethod.Bradford);
        matricesInitialized = true;
    }

    /// <summary>
    /// Repeats the first half of the per-point path in ConvertToLinearProPhotoRGB: decode, convert
    /// with mSrgbToProPhotoRGB, Saturate, then re-encode.
    /// </summary>
    public float3 ProPhotoRGB2RGB(float3 rgb) {
        float d1 = 0;
        float d2 = 0;
        float d3 = 0;

        rgb.X = ColorHelper.sRgbToScRgb(rgb.X);
        rgb.Y = ColorHelper.sRgbToScRgb(rgb.Y);
        rgb.Z = ColorHelper.sRgbToScRgb(rgb.Z);
        rgb = mSrgbToProPhotoRGB.Transform(rgb);
        rgb = rgb.Saturate();
        ColorHelper.ScRgbTosRgb(rgb.X, ref d1);
        ColorHelper.ScRgbTosRgb(rgb.Y, ref d2);
        ColorHelper.ScRgbTosRgb(rgb.Z, ref d3);
        rgb.X = d1;
        rgb.Y = d2;
        rgb.Z = d3;

        return rgb;
    }

    /// <summary>
    /// Mirrors the second half: decode, convert with mProPhotoRGBToSrgb, then re-encode, with no
    /// Saturate step.
    /// </summary>
    public float3 RGB2ProPhotoRGB(float3 color) {
        float d1 = 0;
        float d2 = 0;
        float d3 = 0;
        color.X = ColorHelper.sRgbToScRgb(color.X);
        color.Y = ColorHelper.sRgbToScRgb(color.Y);
        color.Z = ColorHelper.sRgbToScRgb(color.Z);
        color = mProPhotoRGBToSrgb.Transform(color);
        ColorHelper.ScRgbTosRgb(color.X, ref d1);
        ColorHelper.ScRgbTosRgb(color.Y, ref d2);
        ColorHelper.ScRgbTosRgb(color.Z, ref d3);
        color.X = d1;
        color.Y = d2;
        color.Z = d3;
        return color;
    }

    /// <summary>
    /// Per-channel wrappers over ColorHelper's sRGB decode and encode, used by the linear option of
    /// the InitFromHue overloads.
    /// </summary>
    public float3 sRgbToScRgb(float3 rgb) {
        rgb.X = ColorHelper.sRgbToScRgb(rgb.X);
        rgb.Y = ColorHelper.sRgbToScRgb(rgb.Y);
        rgb.Z = ColorHelper.sRgbToScRgb(rgb.Z);
        return rgb;
    }

    public float3 ScRgbTosRgb(float3 rgb) {
        float d1 = 0;
        float d2 = 0;
        float d3 = 0;
        ColorHelper.ScRgbTosRgb(rgb.X, ref d1);
        ColorHelper.ScRgbTosRgb(rgb.Y, ref d2);
        ColorHelper.ScRgbTosRgb(rgb.Z, ref d3);
        rgb.X = d1;
        rgb.Y = d2;
        rgb.Z = d3;
        return rgb;
    }

    /// <summary>
    /// Generates an 8-point tinting table. The tint is the HSB colour at full brightness for the
    /// hue in degrees (divided by 360) and the saturation. Each grid colour is either multiplied by
    /// the tint or, with preserveLuminosity, tinted through TintColor. With linear, the work is
    /// done on decoded values using weights 0.2125/0.7152/0.0721 and then re-encoded; otherwise it
    /// is done on encoded values using weights 0.299/0.587/0.114.
    /// </summary>
    public unsafe void InitFromHue(float hue, float saturation, bool preserveLuminosity, bool linear = false) {
        // Init(8, true) gives dim 9, so index 8 on each axis is the padding slot.
        Init(8, true);
        float4* q = (float4*)buffer.Buffer;
        int b, g, r;
        float f = 1.0f / (Size - 1);
        float3 rgb;
        RGB hcl = HSB2RGB(new HSB(hue / 360F, saturation, 1));
        float3 tint = new float3(hcl.Red, hcl.Green, hcl.Blue);
        float3 luminance = new float3(0.299f, 0.587f, 0.114f);
        float3 luminance2 = new float3(0.2125f, 0.7152f, 0.0721f);
        for (b = 0; b < Size; b++) {
            for (g = 0; g < Size; g++) {
                for (r = 0; r < Size; r++) {
                    rgb = new float3(r * f, g * f, b * f);
                    if (linear) {
                        rgb = sRgbToScRgb(rgb);
                        if (preserveLuminosity) {
                            rgb = TintColor(rgb, tint, luminance2);
                        }
                        else {
                            rgb = rgb * tint;
                        }
                        rgb = ScRgbTosRgb(rgb);
                    }
                    else {
                        if (preserveLuminosity) {
                            rgb = TintColor(rgb, tint, luminance);
                        }
                        else {
                            rgb = rgb * tint;
                        }
                    }
                    q[r + g * dim + b * plane] = new float4(rgb.X, rgb.Y, rgb.Z, 1);
                }
            }
        }

        FireChanged();
    }

    /// <summary>
    /// Works like the single-tint overload, but the tint moves from tint toward tint2 with the grid
    /// colour's own luminance. A colour of luminance 0.25 gets a tint a quarter of the way toward
    /// tint2, so dark colours lean to the first hue and bright ones to the second.
    /// </summary>
    public unsafe void InitFromHue(float hue1, float saturation1, float hue2, float saturation2, bool preserveLuminosity, bool linear = false) {
        Init(8, true);
        float4* q = (float4*)buffer.Buffer;
        int b, g, r;
        float f = 1.0f / (Size - 1);
        float3 rgb;
        RGB hcl1 = HSB2RGB(new HSB(hue1 / 360F, saturation1, 1));
        RGB hcl2 = HSB2RGB(new HSB(hue2 / 360F, saturation2, 1));
        float3 tint = new float3(hcl1.Red, hcl1.Green, hcl1.Blue);
        float3 tint2 = new float3(hcl2.Red, hcl2.Green, hcl2.Blue);
        float3 luminance = new float3(0.299f, 0.587f, 0.114f);
        float3 luminance2 = new float3(0.2125f, 0.7152f, 0.0721f);
        for (b = 0; b < Size; b++) {
            for (g = 0; g < Size; g++) {
                for (r = 0; r < Size; r++) {
                    rgb = new float3(r * f, g * f, b * f);
                    if (linear) {
                        rgb = sRgbToScRgb(rgb);
                        var l4 = rgb.Dot(luminance2);
                        float3 tint3;
                        tint3 = tint.Lerp(tint2, l4);
                        if (preserveLuminosity) {
                            rgb = TintColor(rgb, tint3, luminance2);
                        }
                        else {
                            rgb = rgb * tint3;
                        }
                        rgb = ScRgbTosRgb(rgb);
                    }
                    else {
                        var l3 = rgb.Dot(luminance);
                        float3 tint3;
                        tint3 = tint.Lerp(tint2, l3);
                        if (preserveLuminosity) {
                            rgb = TintColor(rgb, tint3, luminance);
                        }
                        else {
                            rgb = rgb * tint3;
                        }
                    }
                    q[r + g * dim + b * plane] = new float4(rgb.X, rgb.Y, rgb.Z, 1);
                }
            }
        }

        FireChanged();
    }

    /// <summary>
    /// In this three-tint version, luminance is doubled so that 0..0.5 blends tint into tint2 and
    /// 0.5..1 blends tint2 into tint3. A luminance of 0.75 gives l2 = 1.5, a tint halfway between
    /// tint2 and tint3.
    /// </summary>
    public unsafe void InitFromHue(float hue1, float saturation1, float hue2, float saturation2, float hue3, float saturation3, bool preserveLuminosity, bool linear = false) {
        Init(8, true);
        float4* q = (float4*)buffer.Buffer;
        int b, g, r;
        float f = 1.0f / (Size - 1);
        float3 rgb;
        RGB hcl1 = HSB2RGB(new HSB(hue1 / 360F, saturation1, 1));
        RGB hcl2 = HSB2RGB(new HSB(hue2 / 360F, saturation2, 1));
        RGB hcl3 = HSB2RGB(new HSB(hue3 / 360F, saturation3, 1));
        float3 tint = new float3(hcl1.Red, hcl1.Green, hcl1.Blue);
        float3 tint2 = new float3(hcl2.Red, hcl2.Green, hcl2.Blue);
        float3 tint3 = new float3(hcl3.Red, hcl3.Green, hcl3.Blue);
        float3 luminance = new float3(0.299f, 0.587f, 0.114f);
        float3 luminance2 = new float3(0.2125f, 0.7152f, 0.0721f);
        var l2 = 0f;
        float3 tnt;
        for (b = 0; b < Size; b++) {
            for (g = 0; g < Size; g++) {
                for (r = 0; r < Size; r++) {
                    rgb = new float3(r * f, g * f, b * f);
                    if (linear) {
                        rgb = sRgbToScRgb(rgb);
                        l2 = rgb.Dot(luminance2) * 2;
                        if (l2 <= 1) {
                            tnt = tint.Lerp(tint2, l2);
                        }
                        else {
                            tnt = tint2.Lerp(tint3, l2 - 1);
                        }

                        if (preserveLuminosity) {
                            rgb = TintColor(rgb, tnt, luminance2);
                        }
                        else {
                            rgb = rgb * tnt;
                        }
                        rgb = ScRgbTosRgb(rgb);
                    }
                    else {
                        l2 = rgb.Dot(luminance) * 2;
                        if (l2 <= 1) {
                            tnt = tint.Lerp(tint2, l2);
                        }
                        else {
                            tnt = tint2.Lerp(tint3, l2 - 1);
                        }
                        if (preserveLuminosity) {
                            rgb = TintColor(rgb, tnt, luminance);
                        }
                        else {
                            rgb = rgb * tnt;
                        }
                    }
                    q[r + g * dim + b * plane] = new float4(rgb.X, rgb.Y, rgb.Z, 1);
                }
            }
        }

        FireChanged();
    }

    /// <summary>
    /// Recolours each grid colour through HSL, keeping its lightness and saturation and replacing
    /// its hue. Lightness 0..0.5 moves the hue from hue to hue2, and 0.5..1 from hue2 to hue3, so
    /// at lightness 0.25 the hue lies halfway between hue and hue2.
    /// </summary>
    public unsafe void InitFromHue2(float hue, float saturation, float hue2, float saturation2, float hue3, float saturation3) {
        Init(8, true);
        float4* q = (float4*)buffer.Buffer;
        int b, g, r;
        float f = 1.0f / (Size - 1);
        for (b = 0; b < Size; b++) {
            for (g = 0; g < Size; g++) {
                for (r = 0; r < Size; r++) {


                    RGB col = new RGB(r * f, g * f, b * f);
                    HSL t = new HSL();
                    ColorUtility.RgbToHls(col, ref t);
                    t.Hue = (t.Lightness <= 0.5
                        ? MathHelper.Lerp(hue, hue2, (float)(t.Lightness * 2))
                        : MathHelper.Lerp(hue2, hue3, (float)((t.Lightness - 0.5) * 2)));

                    ColorUtility.HlsToRgb(t, ref col);
                    q[r + g * dim + b * plane] = new float4(col.Red, col.Green, col.Blue, 1);
                }
            }
        }

        FireChanged();
    }

    /// <summary>
    /// Reads a lookup strip: an image N pixels high and at least N*N wide, holding N slices of N by
    /// N side by side. The slice index is blue, the column within a slice is red and the row is
    /// green. For N = 8, blue 3, red 5, green 2 is pixel x = 29, y = 2.
    /// </summary>
    public unsafe void LoadImage(string path) {
        // The title changes before the size check, so it is set even when the image is rejected;
        // fileName changes only after Init.
        title = Path.GetFileNameWithoutExtension(path);

        // Only the first frame is used. It is converted to Bgr24, so each pixel is three bytes in
        // blue, green, red order and any alpha is dropped.
        var bitmap = new WriteableBitmap(new FormatConvertedBitmap(BitmapDecoder.Create(new Uri(path), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames[0], System.Windows.Media.PixelFormats.Bgr24, null, 0));

        int lutSize = bitmap.PixelHeight;
        // The height sets N. Sizes that IsValidSize refuses are rejected, and so are images too
        // narrow to hold N slices.
        if (!IsValidSize(lutSize) || (long)lutSize * lutSize > bitmap.PixelWidth) {
            throw new InvalidDataException("Invalid lookup image dimensions.");
        }
        Init(lutSize, true);
        fileName = path;
        float4* q = (float4*)buffer.Buffer;
        int b = 0, g, r;
        for (int n = Size; b < n; b++) {
            for (g = 0; g < n; g++) {
                for (r = 0; r < n; r++) {
                    int t1 = b * n + r;
                    int t2 = g;
                    byte* t3 = (byte*)bitmap.BackBuffer + (t2) * bitmap.BackBufferStride + (t1) * 3;
                    int ptr = r + g * dim + b * plane;
                    // t3[2] is red and t3[0] is blue; each byte is scaled to 0..1.
                    q[ptr] = new float4(t3[2] / 255f, t3[1] / 255f, *t3 / 255f, 1);
                }
            }
        }
        FireChanged();
    }

    /// <summary>
    /// Parses a .cube text table in two stages over the lines. A header loop reads TITLE,
    /// LUT_3D_SIZE and DOMAIN_MIN/MAX until the first other line; then Size^3 data lines of three
    /// invariant-culture floats follow. Every exception, parse errors included, is caught and shown
    /// in a MessageBox, so callers see no throw and the grid may be left partly filled.
    /// </summary>
    public unsafe void LoadCube(string path) {
        string[] vals;
        string[] lines = File.ReadAllLines(path);
        int lineIndx = 0;
        CultureInfo ci = CultureInfo.InvariantCulture;
        try {
            for (; lineIndx < lines.Length; lineIndx++) {
                string line = lines[lineIndx];
                // Only a # in the first column marks a comment.
                if (string.IsNullOrEmpty(line) || line[0] == '#') {
                    continue;
                }
                if (line.StartsWith("TITLE")) {
                    // Drops the five letters of TITLE and the following space, then any
                    // surrounding double quotes.
                    title = line.Substring(6).Trim('"');
                    continue;
                }

                vals = line.Split(separators);

                // A LUT_1D_INPUT_RANGE line aborts the load with NotSupportedException, which the
                // catch below turns into a message.
                if (vals[0] == "LUT_1D_INPUT_RANGE") {
                    throw new NotSupportedException(".3dl files currently not supported.");
                }
                else if (vals[0] == "LUT_3D_SIZE") {
                    int lutSize = int.Parse(vals[1]);
                    if (!IsValidSize(lutSize)) {
                        throw new InvalidDataException("Invalid LUT_3D_SIZE.");
                    }
                    // The grid is allocated here, so reading the data depends on LUT_3D_SIZE
                    // appearing in the header.
                    Init(lutSize, true);
                }
                else if (vals[0] == "DOMAIN_MIN") {
                    domainMin = new float3(float.Parse(vals[1], ci), float.Parse(vals[2], ci), float.Parse(vals[3], ci));
                }
                else if (vals[0] == "DOMAIN_MAX") {
                    domainMax = new float3(float.Parse(vals[1], ci), float.Parse(vals[2], ci), float.Parse(vals[3], ci));
                }
                else {
                    // The first line that is not a known keyword ends the header; lineIndx stays
                    // on that line, so it is read as data.
                    break;
                }
            }

            if (string.IsNullOrEmpty(title)) {
                title = Path.GetFileNameWithoutExtension(path);
            }

            int b, g, r; string[] v; string l;
            float4* q = (float4*)buffer.Buffer;
            for (; lineIndx < lines.Length; lineIndx++) {
                l = lines[lineIndx];
                if (string.IsNullOrEmpty(l) || l[0] == '#') {
                    continue;
                }
                else {
                    break;
                }
            }
            // Requires at least Size^3 raw lines from the data start onward; the long product
            // avoids int overflow.
            if ((long)Size * Size * Size > lines.Length - lineIndx) {
                throw new InvalidDataException("Unexpected end of cube file.");
            }
            for (int n = Size, j = 0; j < n; j++) {
                for (r = 0; r < n; r++) {
                    for (b = 0; b < n; b++) {
                        int ptr = b + r * dim + j * plane;
                        v = lines[lineIndx++].Split(separators);
                        float3 rgb = new float3(float.Parse(v[0], ci), float.Parse(v[1], ci), float.Parse(v[2], ci));
                        q[ptr] = new float4(rgb, 1);
                    }
                }
            }

            // Set only after every data line has parsed.
            fileName = path;
            FireChanged();
        }
        catch (Exception ex) {
            MessageBox.Show(ex.Message);
        }

    }

    /// <summary>
    /// The number of real points per axis, without the padding slot.
    /// </summary>
    public int Size {
        get { return size; }
    }

    /// <summary>
    /// Raw pointer to the padded grid. Init and ConvertToLinearProPhotoRGB replace the buffer, so a
    /// pointer taken earlier still points at the previous one.
    /// </summary>
    public IntPtr Data {
        get { return buffer.Buffer; }
    }

    public string Title {
        get { return title; }
    }

    public string FileName {
        get { return fileName; }
    }

    /// <summary>
    /// Copies the last real entry on each axis into the padding slot beside it. Within each real
    /// blue slice it copies column dim-1 from dim-2, row dim-1 from dim-2, and the corner; then it
    /// copies the whole slice dim-1 from slice dim-2. The float Evaluate overload reads these slots
    /// when an input sits exactly on the top edge, and there interpolation repeats the edge value.
    /// For Size 8, index 8 on every axis repeats index 7.
    /// </summary>
    unsafe void FireChanged() {
        if (!hasExtraEntry) {
            return;
        }

        float4* q = (float4*)buffer.Buffer;
        for (int j = 0; j < Size; j++) {
            for (int r = 0; r < Size; r++) {
                q[(dim - 1) + r * dim + j * plane] = q[(dim - 2) + r * dim + j * plane];
            }
            for (int b = 0; b < Size; b++) {
                q[b + (dim - 1) * dim + j * plane] = q[b + (dim - 2) * dim + j * plane];
            }
            q[(dim - 1) + (dim - 1) * dim + j * plane] = q[(dim - 2) + (dim - 2) * dim + j * plane];
        }
        // This runs over dim rather than Size, so the padding rows and columns written above are
        // also copied into the last slice.
        for (int j = 0; j < dim; j++) {
            for (int r = 0; r < dim; r++) {
                q[r + j * dim + (dim - 1) * plane] = q[r + j * dim + (dim - 2) * plane];
            }
        }
    }

    /// <summary>
    /// Scales 0..255 bytes through byteScale to grid coordinates below Size - 1, interpolates the
    /// eight surrounding entries trilinearly and writes the result back as bytes. With Size 8, byte
    /// 128 scales to 3.5137, which is corner 3 with weight 0.5137 toward corner 4.
    /// </summary>
    public unsafe void Evaluate(ref byte r, ref byte g, ref byte b) {
        float ir = r * byteScale;
        float ig = g * byteScale;
        float ib = b * byteScale;

        int k1 = Math.Min((int)ir, maxByteIndex);
        int l1 = Math.Min((int)ig, maxByteIndex);
        int j2 = Math.Min((int)ib, maxByteIndex);
        float t1 = ir - k1;
        float t2 = ig - l1;
        float t3 = ib - j2;
        float4* p = (float4*)buffer.Buffer;
        int ptr = k1 + l1 * dim + j2 * plane;
        float4 d = p[ptr] * (1 - t1) * (1 - t2) * (1 - t3) +
        p[ptr + 1] * t1 * (1 - t2) * (1 - t3) +
        p[ptr + dim] * (1 - t1) * t2 * (1 - t3) +
        p[ptr + 1 + dim] * t1 * t2 * (1 - t3) +
        p[ptr + plane] * (1 - t1) * (1 - t2) * t3 +
        p[ptr + 1 + plane] * t1 * (1 - t2) * t3 +
        p[ptr + dim + plane] * (1 - t1) * t2 * t3 +
        p[ptr + 1 + dim + plane] * t1 * t2 * t3;

        // Adding 0.5 before the cast rounds to nearest for results in 0..1, so 0.5 becomes 128.
        r = (byte)(d.X * 255.0 + (0.5));
        g = (byte)(d.Y * 255.0 + (0.5));
        b = (byte)(d.Z * 255.0 + (0.5));
    }

    /// <summary>
    /// Takes r, g and b already in grid units (0 to Size - 1, not 0 to 1) and interpolates in
    /// place. The lower corner is capped at maxFloatIndex, so an input of exactly Size - 1 uses
    /// that corner with weight 0 and reads its +1 neighbour from the padding slot. For Size 8, r =
    /// 7 gives corner 7 and t1 = 0.
    /// </summary>
    public unsafe void Evaluate(ref float r, ref float g, ref float b) {
        int k1 = Math.Min((int)r, maxFloatIndex);
        int l1 = Math.Min((int)g, maxFloatIndex);
        int j2 = Math.Min((int)b, maxFloatIndex);
        float t1 = r - k1;
        float t2 = g - l1;
        float t3 = b - j2;
        int ptr = k1 + l1 * dim + j2 * plane;
        float4* p = (float4*)buffer.Buffer;
        float4 d = p[ptr] * (1 - t1) * (1 - t2) * (1 - t3) +
        p[ptr + 1] * t1 * (1 - t2) * (1 - t3) +
        p[ptr + dim] * (1 - t1) * t2 * (1 - t3) +
        p[ptr + 1 + dim] * t1 * t2 * (1 - t3) +
        p[ptr + plane] * (1 - t1) * (1 - t2) * t3 +
        p[ptr + 1 + plane] * t1 * (1 - t2) * t3 +
        p[ptr + dim + plane] * (1 - t1) * t2 * t3 +
        p[ptr + 1 + dim + plane] * t1 * t2 * t3;

        r = d.X; g = d.Y; b = d.Z;
    }

    /// <summary>
    /// Clamps to 0..1, scales by sizeScale, then interpolates trilinearly with four lerps along X,
    /// two along Y and one along Z. The +1 neighbour here is at most the last real entry. With Size
    /// 8, 0.5 scales to 3.49995, blending entries 3 and 4 about equally.
    /// </summary>
    public unsafe float3 Evaluate(float3 rgba) {
        rgba = rgba.Clamp(0, 1);
        rgba *= sizeScale;
        int ri = (int)rgba.X;
        int gi = (int)rgba.Y;
        int bi = (int)rgba.Z;
        int ptr = ri + gi * dim + bi * plane;
        float t = rgba.X - ri;
        float u = rgba.Y - gi;
        float v = rgba.Z - bi;
        float4* p = (float4*)buffer.Buffer;
        float4 c00 = p[ptr];
        float4 c01 = p[ptr + 1];
        float4 c10 = p[ptr + dim];
        float4 c11 = p[ptr + 1 + dim];
        float4 c20 = p[ptr + plane];
        float4 c21 = p[ptr + 1 + plane];
        float4 c30 = p[ptr + dim + plane];
        float4 c31 = p[ptr + 1 + dim + plane];
        c00 = c00.Lerp(c01, t);
        c10 = c10.Lerp(c11, t);
        float4 c40 = c20.Lerp(c21, t);
        c11 = c30.Lerp(c31, t);
        c01 = c00.Lerp(c10, u);
        // c40 and c11 hold the X-blended rows of the upper blue slice; their Y blend is mixed by v
        // with the lower slice's result.
        c01 = c01.Lerp(c40.Lerp(c11, u), v);
        return c01.XYZ;
    }

    /// <summary>
    /// Alpha passes through unchanged; only XYZ goes through the table.
    /// </summary>
    public float4 Evaluate(float4 rgba) {
        return new float4(Evaluate(rgba.XYZ), rgba.W);
    }

    /// <summary>
    /// Builds an unpadded n^3 table from the current one, using power curves (1/2.2 going in, 1.8
    /// coming out) instead of the sRGB functions. It then rewrites the geometry fields to match the
    /// unpadded layout.
    /// </summary>
    public unsafe void ConvertToLinearProPhotoRGB_Old() {
        int n = Size;
        int r, g, b;
        float f;
        float3 rgb;

        int ply3 = n * n;
        AlignedMemoryBuffer lutbuffer = new AlignedMemoryBuffer(n * ply3 * 16, 16, 16);
        float4* p = (float4*)lutbuffer.Buffer;

        ColorMatrix mSrgbToProPhotoRGB = new();
        mSrgbToProPhotoRGB.ColorConvertion(
        ColorSpaceEnum.ProPhotoRGB, Illuminant.D50,
        ColorSpaceEnum.sRGB, Illuminant.D65,
        AdaptationMethod.Bradford);

        ColorMatrix mProPhotoRGBToSrgb = new();
        mProPhotoRGBToSrgb.ColorConvertion(
        ColorSpaceEnum.sRGB, Illuminant.D65,
        ColorSpaceEnum.ProPhotoRGB, Illuminant.D50,
        AdaptationMethod.Bradford);


        f = 1.0f / (n - 1);
        for (r = 0; r < n; r++) {
            for (g = 0; g < n; g++) {
                for (b = 0; b < n; b++) {
                    rgb = new float3(b * f, g * f, r * f);
                    rgb = mSrgbToProPhotoRGB.Transform(rgb);
                    rgb = rgb.Saturate();
                    rgb = rgb.Pow(1.0f / 2.2f);
                    rgb = Evaluate(rgb);
                    rgb = rgb.Saturate();
                    rgb = rgb.Pow(1.8f);
                    rgb = mProPhotoRGBToSrgb.Transform(rgb);
                    p[b + g * n + r * ply3] = new float4(rgb, 1);
                }
            }
        }
        // The geometry changes only after the loop, because Evaluate above still reads the old
        // buffer with its padded strides.
        dim = n;
        plane = dim * dim;
        maxFloatIndex = dim - 2;
        byteScale = (float)((dim - 1.00010001659393) / 255);
        sizeScale = dim - 1.0001f;
        buffer = lutbuffer;
    }
}
