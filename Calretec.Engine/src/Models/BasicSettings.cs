/*
 * Holds the basic tone and colour adjustment values as change-notifying properties, each setter
 * going through SettingsBase's SetAndRaisePropertyChanged. IsColorMatrixOnly checks whether the
 * public double properties declared on the runtime type still equal those of a newly constructed
 * instance, with Exposure and Saturation left out. Auto, AutoExposure, AutoBlackPoint and HDR are
 * kept out of JSON. While the Auto setter runs, _isSetAutoCore is true, so the class's own
 * PropertyChanged handler returns at once for that change.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Reflection;

namespace Calretec.Engine.Models;

public class BasicSettings : SettingsBase
{
    /// <summary>
    /// True only inside the Auto setter, so OnPropertyChanged can skip the notification that Auto
    /// itself raises.
    /// </summary>
    private bool _isSetAutoCore;

    public BasicSettings()
    {
        PropertyChanged += OnPropertyChanged;
    }

    public bool IsColorMatrixOnly()
    {
        // The baseline comes from the runtime type's parameterless constructor, so field
        // initializers count as defaults: WhitePoint 1, SigmaS 16 and ClarityRadius 50 are
        // unchanged values, not changed ones.
        var defaultObject = Activator.CreateInstance(GetType());

        // DeclaredOnly limits the check to properties declared on the runtime type itself, so
        // inherited properties are never compared. AutoBlackPoint, AutoExposure and HDR are
        // declared doubles here, so they are compared even though JSON ignores them.
        foreach (var prop in GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance))
        {
            if (prop.PropertyType != typeof(double))
            {
                continue;
            }
            // Exposure and Saturation can differ from their defaults and the result can still be
            // true.
            if (prop.Name == nameof(Exposure))
            {
                continue;
            }
            if (prop.Name == nameof(Saturation))
            {
                continue;
            }
            var newValue = (double)prop.GetValue(this, null);
            var oldValue = (double)prop.GetValue(defaultObject, null);
            // The comparison is exact, with no tolerance, so a value of 0.0000001 against a
            // default of 0 already returns false.
            if (newValue != oldValue)
            {
                return false;
            }
        }
        return true;
    }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (_isSetAutoCore)
        {
            return;
        }
        if (!Auto)
        {
            return;
        }
        if (!Exposure.IsClose(AutoExposure))
        {
            return;
        }
        if (!BlackPoint.IsClose(AutoBlackPoint))
        {
            return;
        }
    }

    /// <summary>
    /// Not serialized, and this plain setter raises no change notification, unlike the adjustment
    /// properties below.
    /// </summary>
    [JsonIgnore]
    public double AutoBlackPoint { get => _autoBlackPoint; set => _autoBlackPoint = value; }

    [JsonIgnore]
    public double AutoExposure { get => _autoExposure; set => _autoExposure = value; }

    /// <summary>
    /// WhitePoint starts at 1, while every other tone value here starts at 0.
    /// </summary>
    private double _whitePoint = 1;
    private double _minBlackPoint;
    private double _autoBlackPoint;
    private double _blackPoint;
    private double _autoExposure;
    private double _exposure;
    public double MinBlackPoint { get => _minBlackPoint; set => SetAndRaisePropertyChanged(ref _minBlackPoint, value); }
    public double BlackPoint { get => _blackPoint; set => SetAndRaisePropertyChanged(ref _blackPoint, value); }
    public double WhitePoint { get => _whitePoint; set => SetAndRaisePropertyChanged(ref _whitePoint, value); }

    private double _temperature;
    private double _tint;
    private double _contrast;
    private double _brightness;
    private double _shadows;
    private double _blacks;
    private double _whites;
    private double _highlights;
    private double _saturation;

    public double Temperature { get => _temperature; set => SetAndRaisePropertyChanged(ref _temperature, value); }
    public double Tint { get => _tint; set => SetAndRaisePropertyChanged(ref _tint, value); }
    public double Exposure { get => _exposure; set => SetAndRaisePropertyChanged(ref _exposure, value); }
    public double Contrast { get => _contrast; set => SetAndRaisePropertyChanged(ref _contrast, value); }
    public double Brightness { get => _brightness; set => SetAndRaisePropertyChanged(ref _brightness, value); }
    public double Shadows { get => _shadows; set => SetAndRaisePropertyChanged(ref _shadows, value); }
    public double Highlights { get => _highlights; set => SetAndRaisePropertyChanged(ref _highlights, value); }
    public double Saturation { get => _saturation; set => SetAndRaisePropertyChanged(ref _saturation, value); }
    public double Whites { get => _whites; set => SetAndRaisePropertyChanged(ref _whites, value); }
    public double Blacks { get => _blacks; set => SetAndRaisePropertyChanged(ref _blacks, value); }

    /// <summary>
    /// SigmaR and SigmaS start at 0.1 and 16, so a new instance is not all zeros.
    /// </summary>
    private double _sigmaR = 0.1;
    private double _sigmaS = 16;
    public double SigmaR { get => _sigmaR; set => SetAndRaisePropertyChanged(ref _sigmaR, value); }
    public double SigmaS { get => _sigmaS; set => SetAndRaisePropertyChanged(ref _sigmaS, value); }

    private double _bilaContrast;
    private double _bilaClarity;
    public double BilaContrast { get => _bilaContrast; set => SetAndRaisePropertyChanged(ref _bilaContrast, value); }
    public double BilaClarity { get => _bilaClarity; set => SetAndRaisePropertyChanged(ref _bilaClarity, value); }

    private double _microContrast;
    /// <summary>
    /// Clarity is stored in _microContrast, and the name checks in IsColorMatrixOnly use the
    /// property name, not the field name.
    /// </summary>
    public double Clarity { get => _microContrast; set => SetAndRaisePropertyChanged(ref _microContrast, value); }

    private double _vibrance;
    public double Vibrance { get => _vibrance; set => SetAndRaisePropertyChanged(ref _vibrance, value); }

    /// <summary>
    /// The clarity filter parameters default to radius 50, alpha and beta 1, and SigmaR 0.1.
    /// </summary>
    private double _clarityRadius = 50;
    private double _clarityAlpha = 1;
    private double _clarityBeta = 1;
    private double _claritySigmaR = 0.1;
    public double ClarityRadius { get => _clarityRadius; set => SetAndRaisePropertyChanged(ref _clarityRadius, value); }
    public double ClarityAlpha { get => _clarityAlpha; set => SetAndRaisePropertyChanged(ref _clarityAlpha, value); }
    public double ClarityBeta { get => _clarityBeta; set => SetAndRaisePropertyChanged(ref _clarityBeta, value); }
    public double ClaritySigmaR { get => _claritySigmaR; set => SetAndRaisePropertyChanged(ref _claritySigmaR, value); }

    private bool _autoCore;
    [JsonIgnore]
    public bool Auto
    {
        get => _autoCore;
        set
        {
            // The flag is set before the change is raised and cleared after it, so
            // OnPropertyChanged sees it only during this one notification.
            _isSetAutoCore = true;
            SetAndRaisePropertyChanged(ref _autoCore, value);
            _isSetAutoCore = false;
        }
    }

    private double _hdr;
    /// <summary>
    /// HDR is left out of JSON but still raises change notification.
    /// </summary>
    [JsonIgnore]
    public double HDR
    {
        get => _hdr;
        set => SetAndRaisePropertyChanged(ref _hdr, value);
    }
}
