using System;
using System.Linq;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Says what the fourth channel holds, so it is read as alpha only when Alpha is set.
    /// </summary>
    public enum AlphaChannelUsage
    {
        Unused = 0,
        Alpha = 1,
        SurfaceBlur = 2
    }

    public enum CloneMode
    {
        Normal,
        Color,
        Detail,
        Heal
    }

    /// <summary>
    /// Expression type from combining 2 mask images
    ///</summary>
    public enum ExpressionType
    {
        // Adds the items in the collection
        Add = 0,
        // Subtracts the items in the collection
        Subtract = 1,
        // Multiplies the items in the collection
        Multiply = 2,
        // Divides the items in the collection
        Divide = 3
    }

    /// <summary>
    /// Stored by number, so existing values must not be renumbered.
    /// </summary>
    public enum ResizeMethod
    {
        SolneVo = 0,
        Box = 1,
        Triangle = 2,
        Robidoux = 3,
        RobidouxSharp = 4,
        RobidouxSoft = 5,
        Lanczos = 6
    }

    public enum SelectionView
    {
        OnTransparent = 0,
        OnColor = 1,
        OnBlack = 2,
        OnWhite = 3,
        BlackAndWhite = 4,
        Natural = 5,
        CutOut = OnTransparent,
        Overlay = OnColor,
        BlackMask = OnBlack,
        WhiteMask = OnWhite,
        ChromaKeyAlpha = BlackAndWhite,
    }

    /// <summary>
    /// Selects which unsharp-mask parameter preview is shown; None shows the normal result.
    /// </summary>
    public enum UnsharpMaskFlag
    {
        None = 0,
        ShowAmount = 1,
        ShowRadius = 2,
        ShowThreshold = 3
    }

    /// <summary>
    /// Flags can be combined to mark which adjustments a mask drives.
    /// </summary>
    [Flags]
    public enum MaskSemantic : uint
    {
        None = 0,

        // luminosity adjustment params
        Exposure = 0x00000001,
        Brightness = 0x00000004,
        Contrast = 0x00000008,

        // others
        Blur = 0x00000010,
        Temperature = 0x00000020,
        Tint = 0x00000040,
        Shadows = 0x00000080,
        Highlights = 0x00000100,

        // color-specific adjustment params
        Saturation = 0x00000200,
        Vibrance = 0x00000400,

        // others
        Clarity = 0x00000800,
        Sharpness = 0x00001000,
        Whites = 0x00002000,
        Blacks = 0x00004000,

        SmoothColor = 0x00008000
    };
}
