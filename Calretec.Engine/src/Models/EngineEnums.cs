namespace Calretec.Engine.Models;

/// <summary>Which key a preset file was encrypted with (see CryptHelper.TryDecryptString).</summary>
public enum CryptionType
{
    None,
    Unknown,
    Free,
    Home,
    Premium
}

/// <summary>Which sections CreateProcessPresetDialog offers for a new preset.</summary>
public enum CreatePresetMode
{
    Partial,
    Standard,
    Complete
}

/// <summary>Preset list filter flags (PresetManager.Filter); All shows app and user presets.</summary>
[Flags]
public enum PresetFilter
{
    App = 1,
    User = 2,
    All = App | User,
    Favorites = 4,
    Featured = 8
}

/// <summary>Licence tier flags; Ultimate is the mask of the paid tiers (Standard = Plus, Pro).</summary>
[Flags]
public enum LicenseFlags
{
    Free = 1,
    Standard = 2,
    Pro = 4,
    Ultimate = Standard | Pro,
    Trial = 8
}

public enum EnlargeMode
{
    Percentage,
    Dimensions,
    WidthAndHeight,
    LongEdge,
    ShortEdge,
    Width,
    Height,
    Megapixels
}

public enum EnlargeUnit
{
    Pixels,
    Inches,
    Centimeters,
    Percents
}

public enum EnlargeResolutionUnit
{
    Inches,
    Centimeters
}

/// <summary>
/// The one wheel (Hue, Saturation) goes by three names: the render colours with it in Basic,
/// ColorBalanceSettings.IsIdentity counts it in Common, and the reset and the preflight call it
/// All (the free mode). They are one value, the default. ThreeWay is read as any mode but those and
/// SplitToning: shadows, midtones and highlights.
/// </summary>
public enum ColorBalanceMode
{
    All,
    Basic = All,
    Common = All,
    ThreeWay,
    SplitToning
}

public enum HSLMode
{
    Color,
    BlackAndWhite
}

public enum DeblurMode
{
    Auto,
    Manual
}

public enum KeystoneMode
{
    Vertical,
    Horizontal,
    Both
}

public enum GrabCutShapeType
{
    Stroke,
    Lasso,
    Rectangle,
    Geometry
}
