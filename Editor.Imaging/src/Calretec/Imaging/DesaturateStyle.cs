namespace Calretec.Imaging;

/// <summary>
/// Enumerates the possible desaturation filter styles.
/// </summary>
public enum DesaturateStyle
{
    /// <summary>
    /// No style.
    /// </summary>
    None,

    /// <summary>
    /// Linear style.
    /// </summary>
    Linear,

    /// <summary>
    /// Radial style.
    /// </summary>
    Radial,

    /// <summary>
    /// Brush style.
    /// </summary>
    Brush,

    /// <summary>
    /// Geometry style.
    /// </summary>
    Geometry,

    /// <summary>
    /// Whole image (no gradient or strokes).
    /// </summary>
    Global = None,
    Gradient = Linear,
    Paint = Brush,
    Painting = Brush
};
