/*
 * Holds colorize parameters: a hue, a saturation and two flags, each reported by name when set.
 */
namespace Calretec.Engine.Models;

public class ColorizeSettings : SettingsBase
{
    public ColorizeSettings() { }

    /// <summary>
    /// Saturation alone decides identity. Once IsZero holds for it, the effect counts as doing
    /// nothing, whatever Hue or the two flags hold.
    /// </summary>
    public override bool IsIdentity => Saturation.IsZero();

    double hue;
    public double Hue
    {
        get => hue;
        set => SetAndRaisePropertyChanged(ref hue, value, nameof(Hue));
    }

    double saturation;
    public double Saturation
    {
        get => saturation;
        set => SetAndRaisePropertyChanged(ref saturation, value, nameof(Saturation));
    }

    bool preserveLuminosity;
    public bool PreserveLuminosity
    {
        get => preserveLuminosity;
        set => SetAndRaisePropertyChanged(ref preserveLuminosity, value, nameof(PreserveLuminosity));
    }

    bool colorize;
    public bool Colorize
    {
        get => colorize;
        set => SetAndRaisePropertyChanged(ref colorize, value, nameof(Colorize));
    }
}
