/*
 * Holds a single change-notifying blur Radius, defaulting to 0.
 */
namespace Calretec.Engine.Models;

public class BlurSettings : SettingsBase
{
    public BlurSettings()
    {
    }

    private double _radius;
    public double Radius { get => _radius; set => SetAndRaisePropertyChanged(ref _radius, value); }
}
