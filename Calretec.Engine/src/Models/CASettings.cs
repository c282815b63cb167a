/*
 * Chromatic aberration settings: an Intensity, purple and green hue range bounds that default to
 * one third and two thirds, an Nsr value and a Grad of 20. It also has non-serialized flags for
 * which slider is being dragged. IsDefault and IsIdentity look only at Intensity, so other values
 * can change and the settings still count as default.
 */
using Newtonsoft.Json;
namespace Calretec.Engine.Models;

public class CASettings : SettingsBase
{
    public CASettings()
    {
    }

    /// <summary>
    /// Restores the same values the field initializers give; the two sets must be kept in step.
    /// </summary>
    protected override void OnResetCore()
    {
        Intensity = 0;
        PurpleMin = 1 / 3d;
        PurpleMax = 2 / 3d;
        GreenMin = 1 / 3d;
        GreenMax = 2 / 3d;
        Nsr = 0;
        Grad = 20;
    }

    /// <summary>
    /// Both are true whenever Intensity is zero, whatever the other values are.
    /// </summary>
    public override bool IsDefault => _intensity.IsZero();
    public override bool IsIdentity => _intensity.IsZero();

    private double _intensity;
    private double _nsr;

    public double Intensity { get => _intensity; set => SetAndRaisePropertyChanged(ref _intensity, value); }

    private double _purpleMin = 1 / 3d;
    private double _purpleMax = 2 / 3d;
    private double _greenMin = 1 / 3d;
    private double _greenMax = 2 / 3d;
    public double PurpleMin { get => _purpleMin; set => SetAndRaisePropertyChanged(ref _purpleMin, value); }
    public double PurpleMax { get => _purpleMax; set => SetAndRaisePropertyChanged(ref _purpleMax, value); }
    public double GreenMin { get => _greenMin; set => SetAndRaisePropertyChanged(ref _greenMin, value); }
    public double GreenMax { get => _greenMax; set => SetAndRaisePropertyChanged(ref _greenMax, value); }

    private double _grad = 20;
    public double Nsr { get => _nsr; set => SetAndRaisePropertyChanged(ref _nsr, value); }
    public double Grad { get => _grad; set => SetAndRaisePropertyChanged(ref _grad, value); }

    private bool _isDraggingIntensity;
    private bool _isDraggingNSR;
    private bool _isDraggingGRAD;

    /// <summary>
    /// The drag flags are left out of JSON but still raise change notification, so listeners can
    /// react while a slider moves.
    /// </summary>
    [JsonIgnore]
    public bool IsDraggingIntensity { get => _isDraggingIntensity; set => SetAndRaisePropertyChanged(ref _isDraggingIntensity, value); }
    [JsonIgnore]
    public bool IsDraggingNSR { get => _isDraggingNSR; set => SetAndRaisePropertyChanged(ref _isDraggingNSR, value); }
    [JsonIgnore]
    public bool IsDraggingGRAD { get => _isDraggingGRAD; set => SetAndRaisePropertyChanged(ref _isDraggingGRAD, value); }
}
