namespace Calretec.Imaging;

/// <summary>
/// Enumerates the available bitmap channels.
/// </summary>
public enum BitmapChannel
{
    /// <summary>
    /// RGB.
    /// </summary>
    RGB,

    /// <summary>
    /// Red.
    /// </summary>
    Red,

    /// <summary>
    /// Green.
    /// </summary>
    Green,

    /// <summary>
    /// Blue.
    /// </summary>
    Blue,

    /// <summary>
    /// Alpha.
    /// </summary>
    Alpha,

    /// <summary>
    /// Yellow.
    /// </summary>
    Yellow,

    /// <summary>
    /// Cyan.
    /// </summary>
    Cyan,

    /// <summary>
    /// Magenta.
    /// </summary>
    Magenta,

    /// <summary>
    /// Black.
    /// </summary>
    Black,

    /// <summary>
    /// Y.
    /// </summary>
    Y,

    /// <summary>
    /// U.
    /// </summary>
    U,

    /// <summary>
    /// V.
    /// </summary>
    V,

    /// <summary>
    /// Cr.
    /// </summary>
    Cr,

    /// <summary>
    /// Cb.
    /// </summary>
    Cb,

    /// <summary>
    /// L.
    /// </summary>
    L,

    /// <summary>
    /// A.
    /// </summary>
    A,

    /// <summary>
    /// B.
    /// </summary>
    B,

    /// <summary>
    /// Mean.
    /// </summary>
    Mean,

    /// <summary>
    /// Variance.
    /// </summary>
    Variance,

    /// <summary>
    /// Sigma.
    /// </summary>
    Sigma,
};
