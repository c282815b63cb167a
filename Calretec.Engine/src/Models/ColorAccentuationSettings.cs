/*
 * Holds change-notifying Saturation and Vibrance values, both defaulting to 0, with no reset or
 * identity overrides of its own.
 */
namespace Calretec.Engine.Models;

public class ColorAccentuationSettings : SettingsBase
{
    public ColorAccentuationSettings()
    {

    }

    private double _saturation;
    public double Saturation { get => _saturation; set => SetAndRaisePropertyChanged(ref _saturation, value); }

    private double _vibrance;
    public double Vibrance { get => _vibrance; set => SetAndRaisePropertyChanged(ref _vibrance, value); }
}
