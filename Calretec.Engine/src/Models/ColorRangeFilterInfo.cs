/*
 * A colour-range mask layer built around a picked Color. Its Position is clamped to the unit
 * square. Hue offsets, defaulting to ±20 degrees, and saturation offsets, defaulting to ±1, set a
 * window around the picked colour's hue and saturation, and Smoothness softens the window's edges.
 * HueTable and SatTable build 512-entry lookup curves on first read and cache them.
 * OnPropertyChanged drops the hue cache for any change except the saturation bounds, and the
 * saturation cache for any change except the hue bounds.
 */
using Newtonsoft.Json;
using Calretec.Imaging;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Models;

public class ColorRangeFilterInfo : AdjustmentsLayerInfo
{
    private dng_1d_table _hueTable;
    private dng_1d_table _satTable;

    public ColorRangeFilterInfo()
    {
        PropertyChanged += OnPropertyChanged;
    }

    public ColorRangeFilterInfo(Point position) : this()
    {
        _position = position;
    }

    private Point _position;
    private double _minHue = -20;
    private double _maxHue = 20;
    private double _minSaturation = -1;
    private double _maxSaturation = 1;
    private double _smoothness = 10;

    public Point Position
    {
        get => _position;
        // Each coordinate is clamped to [0, 1] before it is stored, so the stored point may differ
        // from the value passed in.
        set => SetAndRaisePropertyChanged(ref _position, new Point(value.X.Clamp(0, 1), value.Y.Clamp(0, 1)));
    }

    private Color _color;
    public Color Color
    {
        get => _color;
        set => SetAndRaisePropertyChanged(ref _color, value);
    }

    /// <summary>
    /// Computed on every read: the 8-bit channels are scaled to 0 to 1, converted, and the hue is
    /// scaled by 360 into degrees.
    /// </summary>
    public HSB HSB
    {
        get
        {
            RGB rgb = new(_color.R / (float)255, _color.G / (float)255, _color.B / (float)255);
            var hsb = new HSB();
            ColorUtility.RgbToHsb(rgb, ref hsb);
            hsb.Hue *= 360;
            return hsb;
        }
    }

    public double MinHue { get => _minHue; set => SetAndRaisePropertyChanged(ref _minHue, value); }
    public double MaxHue { get => _maxHue; set => SetAndRaisePropertyChanged(ref _maxHue, value); }
    public double MinSaturation { get => _minSaturation; set => SetAndRaisePropertyChanged(ref _minSaturation, value.Min(0)); }
    public double MaxSaturation { get => _maxSaturation; set => SetAndRaisePropertyChanged(ref _maxSaturation, value.Max(0)); }
    public double Smoothness { get => _smoothness; set => SetAndRaisePropertyChanged(ref _smoothness, value); }

    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(MinSaturation):
            case nameof(MaxSaturation):
                break;
            default:
                _hueTable = null;
                break;
        }
        switch (e.PropertyName)
        {
            case nameof(MinHue):
            case nameof(MaxHue):
                break;
            default:
                _satTable = null;
                break;
        }
    }

    [JsonIgnore]
    public dng_1d_table HueTable
    {
        get
        {
            if (_hueTable == null)
            {
                _hueTable = new dng_1d_table(512);

                var input = new List<double>();
                var output = new List<double>();

                // The window spans from the picked hue plus MinHue to the picked hue plus MaxHue.
                // If MaxHue is below MinHue, end moves up by 360, so the window wraps the long way
                // round.
                var start = HSB.Hue + MinHue;
                var end = HSB.Hue + MaxHue;

                while (end < start) end += 360;

                // The ramp half-width is capped at half the window so the rising and falling edges
                // never cross. With the defaults, width 40 and smoothness 10, the knots sit at hue
                // - 30, hue - 10, hue + 10 and hue + 30.
                var delta = Math.Min(Smoothness, (end - start) * 0.5);

                input.Add(start - delta);
                input.Add(start + delta);
                input.Add(end - delta);
                input.Add(end + delta);
                // The outputs 0, 1, 1, 0 form a trapezoid that is 1 inside the window; InvertMask
                // flips them to 1, 0, 0, 1.
                output.Add(InvertMask ? 1 : 0);
                output.Add(InvertMask ? 0 : 1);
                output.Add(InvertMask ? 0 : 1);
                output.Add(InvertMask ? 1 : 0);

                // The first knot is repeated one period later so the curve closes around the hue
                // circle.
                input.Add(input[0] + 360.000091552734);
                output.Add(output[0]);
                dng_1d_function function = new dng_hue_equalizer_function(input.ToArray(), output.ToArray(), 360.0f, 0, float.MinValue, float.MaxValue);

                _hueTable.Initialize(function, false);
            }
            return _hueTable;
        }
    }

    [JsonIgnore]
    public dng_1d_table SatTable
    {
        get
        {
            if (_satTable != null)
            {
                return _satTable;
            }

            var start = HSB.Hue + MinHue;
            var end = HSB.Hue + MaxHue;

            while (end < start) end += 360;

            // The hue ramp width in degrees is turned into a fraction of a turn times π; a delta
            // of 10 degrees gives about 0.0873.
            var smoothHue = (Math.Min(Smoothness, (end - start) * 0.5) / 360.0f) * Math.PI;

            var hueDelta = smoothHue;
            var s0 = HSB.Saturation + MinSaturation;
            var s3 = HSB.Saturation + MaxSaturation;
            // The saturation ramp is capped at half the saturation window. With the defaults the
            // window is 2 wide, so satDelta stays about 0.0873.
            var satDelta = Math.Min(hueDelta, (s3 - s0) * 0.5);
            // The knots sit at s0 ± satDelta and s3 ± satDelta; InvertMask is passed on to the
            // curve.
            dng_1d_function function = new dng_trapezoidal_curve(s0 - satDelta, s0 + satDelta, s3 - satDelta, s3 + satDelta, InvertMask);

            var table = new dng_1d_table(512);
            table.Initialize(function, false);
            return _satTable = table;
        }
    }

    /// <summary>
    /// Changing this value clears both cached tables, since its name falls into the default branch
    /// of both switches in OnPropertyChanged.
    /// </summary>
    private ParametricMaskEasingFunction _easingFunction;
    public ParametricMaskEasingFunction EasingFunction
    {
        get => _easingFunction;
        set => SetAndRaisePropertyChanged(ref _easingFunction, value);
    }
}
