/*
 * Defines palette tool flags as a 64-bit bit set with one bit per tool, plus All and a PhotoEditor
 * combination of the tools that layout shows.
 */
using System;

namespace Engine.Models;

[Flags]
public enum PaletteFlags : ulong
{
    None = 0,
    /// <summary>
    /// Bits start at 1 &lt;&lt; 1 and bit 44 is unused, so no single flag equals 1 or 1 &lt;&lt;
    /// 44.
    /// </summary>
    Histogram = 1 << 1,
    Navigator = 1 << 2,
    Crop = 1 << 3,
    Dust = 1 << 4,
    GraduatedFilter = 1 << 5,
    RadialFilter = 1 << 6,
    PaintFilter = 1 << 7,
    HSL = 1 << 8,
    Channel = 1 << 9,
    Basic = 1 << 10,
    TiltShift = 1 << 11,
    SplitToning = 1 << 12,
    ToneCurve = 1 << 13,
    Detail = 1 << 14,
    Vignetting = 1 << 15,
    Blur = 1 << 16,
    LensCorrections = 1 << 17,
    Metadata = 1 << 18,
    SelectiveColor = 1 << 19,
    Colorize = 1 << 20,
    WhiteBalance = 1 << 21,
    RedEyeCorrections = 1 << 22,
    Frame = 1 << 23,
    Texture = 1 << 24,
    Deblur = 1 << 25,
    LuminosityMask = 1 << 26,
    SelectiveTone = 1 << 27,
    ColorAccentuation = 1 << 28,
    Contrast = 1 << 29,
    /// <summary>
    /// From bit 30 on, the shift is done on UInt64, because an int 1 &lt;&lt; 31 is negative and an
    /// int 1 &lt;&lt; 32 wraps to 1, so neither would give the intended bit.
    /// </summary>
    BasicLight = ((UInt64)1 << 30),
    Presets = ((UInt64)1 << 31),
    Keystone = ((UInt64)1 << 32),
    Mask = ((UInt64)1 << 33),
    EXIF = ((UInt64)1 << 34),
    Watermark = ((UInt64)1 << 35),
    Levels = ((UInt64)1 << 36),
    Lut = ((UInt64)1 << 37),
    ColorBalance = ((UInt64)1 << 38),
    Desaturate = ((UInt64)1 << 39),
    Internal = ((UInt64)1 << 40),
    Grain = ((UInt64)1 << 41),
    Enlarge = ((UInt64)1 << 42),
    Denoise = ((UInt64)1 << 43),
    Sharpen = ((UInt64)1 << 45),
    ClusterMask = ((UInt64)1 << 46),
    Dehaze = ((UInt64)1 << 47),
    PathMask = ((UInt64)1 << 48),
    CA = ((UInt64)1 << 49),
    GrabCut = ((UInt64)1 << 50),

    Light = ((UInt64)1 << 51),
    Color = ((UInt64)1 << 52),
    Effects = ((UInt64)1 << 53),
    BlackAndWhite = ((UInt64)1 << 54),
    ColorRangeFilter = ((UInt64)1 << 55),
    GeometryFilter = ((UInt64)1 << 56),

    /// <summary>
    /// All sets every bit, unused ones included, so All.HasFlag(x) is true for any x.
    /// </summary>
    All = UInt64.MaxValue,
    PhotoEditor = Navigator | Crop | TiltShift | ToneCurve | Vignetting | Frame | Texture | BasicLight | Presets | Watermark | ColorBalance
}
