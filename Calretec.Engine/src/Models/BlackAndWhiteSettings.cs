/*
 * Black-and-white mix settings built from six hue stops that split the hue circle into bands. Each
 * band has one value, Red through Magenta at indices 0 to 5, and Smoothness sets how wide the
 * blend between neighbouring bands is. Any property change clears the cached Table, and the next
 * read rebuilds it with GetTable(0, false). Both table builders put the stops in ascending order
 * with Unwrap and cap the smoothness with GoodSmoothness. They then sample a piecewise hue
 * function into a 512-entry dng_1d_table. EvalIndex and Eval turn a hue into a fractional band
 * index, so callers can blend two band values.
 */
using Newtonsoft.Json;
using Calretec;
using Calretec.Core.MVVM;
using Calretec.Imaging;
using System.ComponentModel;

namespace Calretec.Engine.Models;

public class BlackAndWhiteSettings : SettingsBase
{
    public BlackAndWhiteSettings()
    {
        PropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// Every property change drops the cached table, including changes to ShowMaskIndex and
    /// IsEnabled.
    /// </summary>
    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _table = null;
    }

    /// <summary>
    /// Only IsEnabled decides identity; nonzero band values have no effect while the mix is
    /// disabled.
    /// </summary>
    public override bool IsIdentity => !_isEnabled;

    private bool _isEnabled;
    public bool IsEnabled
    {
        get => _isEnabled;
        set => SetAndRaisePropertyChanged(ref _isEnabled, value);
    }

    #region Stops

    /// <summary>
    /// The default stops are 60 degrees apart. Band 0 spans [-30, 30), and the last band wraps from
    /// 270 around to 330.
    /// </summary>
    private double[] _hueStops = new double[] { -30, 30, 90, 150, 210, 270 };
    private double _smoothness = 30;

    public double[] HueStops
    {
        get => _hueStops;
        // The setter stores an unwrapped copy, not the caller's array.
        set => SetAndRaisePropertyChanged(ref _hueStops, Unwrap(value));
    }

    /// <summary>
    /// Splits the fractional index into two neighbouring bands and their weights. For index 0.75:
    /// key0 0, t 0.75, s 0.25, key1 1. For index 5.5, key1 wraps to 0.
    /// </summary>
    public void Eval(double hue, out int key0, out double s, out int key1, out double t)
    {
        var index = EvalIndex(hue);
        key0 = (int)index;
        t = index - key0;
        s = 1 - t;
        key1 = (key0 + 1) % HueStops.Length;
    }

    /// <summary>
    /// With the default stops and smoothness 30, the index goes 0 at hue 0, 0.25 at 15, 0.5 at 30,
    /// 0.75 at 45 and 1 at 60. It holds flat at i only where a band is wider than twice the
    /// smoothness. This method uses _smoothness as stored, not capped by GoodSmoothness.
    /// </summary>
    public double EvalIndex(double hue)
    {
        // [start, start + 360)

        hue = MathHelper.Range(hue, _hueStops[0], _hueStops[0] + 360);

        // The wrap-around band after the last stop ends at the first stop plus 360.
        for (int i = 0; i < _hueStops.Length; i++)
        {
            // The last stop's band ends at the first stop plus 360.
            int j = (i + 1) % _hueStops.Length;
            var end = j == 0 ? _hueStops[0] + 360 : _hueStops[j];
            if (hue >= _hueStops[i] && hue < end)
            {
                if (hue < _hueStops[i] + _smoothness)
                {
                    // Within smoothness above stop i the index ramps from the previous band; at
                    // hue = stop i it equals i - 1/2, wrapped.
                    return ((i - 1 + _hueStops.Length) % _hueStops.Length) + 0.5 + 0.5 * (hue - _hueStops[i]) / _smoothness;
                }
                else
                {
                    // In the last smoothness degrees before the band's end, the index ramps from i
                    // up to i + 0.5. The next band starts at that same half step.
                    if (hue < end - _smoothness)
                    {
                        return i;
                    }
                    else
                    {
                        // Example: band 1 ends at 90 with smoothness 20, so hue 80 gives t = 0.5
                        // and index 1.25.
                        var t = (hue - (end - _smoothness)) / _smoothness;
                        return i + 0.5 * t;
                    }
                }
            }
        }
        // Reached only when the hue lies in no band, for example when the stops are not ascending.
        return 0;
    }

    /// <summary>
    /// The index order here matches the value array that GetTable builds and the indices used by
    /// SetValue.
    /// </summary>
    public double GetValue(int index)
    {
        return index switch
        {
            0 => Red,
            1 => Yellow,
            2 => Green,
            3 => Cyan,
            4 => Blue,
            5 => Magenta,
            _ => throw new IndexOutOfRangeException(),
        };
    }

    public void SetValue(int index, double value)
    {
        // Values set through this method are clamped to [-1, 1]; the colour property setters
        // themselves do not clamp.
        value = value.Clamp(-1, 1);
        switch (index)
        {
            case 0:
                Red = value;
                break;
            case 1:
                Yellow = value;
                break;
            case 2:
                Green = value;
                break;
            case 3:
                Cyan = value;
                break;
            case 4:
                Blue = value;
                break;
            case 5:
                Magenta = value;
                break;
            default:
                throw new IndexOutOfRangeException();
        }
    }

    public double Smoothness { get => _smoothness; set => SetAndRaisePropertyChanged(ref _smoothness, value); }
    #endregion

    #region Adjustments
    private double _red;
    private double _yellow;
    private double _green;
    private double _cyan;
    private double _blue;
    private double _magenta;
    public double Red { get => _red; set => SetAndRaisePropertyChanged(ref _red, value); }
    public double Yellow { get => _yellow; set => SetAndRaisePropertyChanged(ref _yellow, value); }
    public double Green { get => _green; set => SetAndRaisePropertyChanged(ref _green, value); }
    public double Cyan { get => _cyan; set => SetAndRaisePropertyChanged(ref _cyan, value); }
    public double Blue { get => _blue; set => SetAndRaisePropertyChanged(ref _blue, value); }
    public double Magenta { get => _magenta; set => SetAndRaisePropertyChanged(ref _magenta, value); }

    /// <summary>
    /// With -1, no band matches in ShowMask, so the mask is zero everywhere.
    /// </summary>
    private int _showMaskIndex = -1;
    [JsonIgnore]
    public int ShowMaskIndex { get => _showMaskIndex; set => SetAndRaisePropertyChanged(ref _showMaskIndex, value); }

    #endregion

    /// <summary>
    /// Walks backward from the second-to-last stop and subtracts 360 until each stop is no greater
    /// than the one after it; the last stop never moves. Example: {300, 30, 90} becomes {-60, 30,
    /// 90}. The input array is copied, not changed.
    /// </summary>
    internal static double[] Unwrap(double[] stops)
    {
        var length = stops.Length;
        var values = new double[length];
        Array.Copy(stops, values, length);
        var i = values.Length - 1;

        while (i-- > 0)
        {
            while (values[i] > values[i + 1])
            {
                values[i] -= 360;
            }
        }

        return values;
    }

    /// <summary>
    /// Finds the smallest gap between neighbouring stops, including the wrap gap from the last stop
    /// to the first plus 360. The result is capped at half of that gap so the blend zones of two
    /// stops never overlap. With the default stops, every gap is 60, so the cap is 30.
    /// </summary>
    internal static double GoodSmoothness(double smoothness, double[] stops)
    {
        var nearestStop = stops[0] + 360 - stops[stops.Length - 1];

        for (int i = 0; i < stops.Length - 1; i++)
        {
            nearestStop = Math.Min(stops[(i + 1) % stops.Length] - stops[i], nearestStop);
        }
        return Math.Min(smoothness, nearestStop * 0.5);
    }

    /// <summary>
    /// Each stop gets two knots, at stop - delta and stop + delta. The left knot takes the previous
    /// band's value and the right knot takes this band's value, so values cross over within 2 *
    /// delta of each stop and stay flat between. The first stop's left knot uses the last band's
    /// value. The values array is read by stop index and needs one entry per stop.
    /// </summary>
    internal static dng_1d_table GetTable(double[] stops, double[] values, double smoothness, double baseLuminosity, double min, double max, bool toLunma)
    {
        var input = new List<double>();
        var output = new List<double>();

        var delta = smoothness;
        int i, c;

        for (c = stops.Length, i = 0; i < c; i++)
        {
            int mark = i % c;
            int red = (i - 1 + c) % c;

            input.Add(stops[mark] - delta);
            input.Add(stops[mark] + delta);
            output.Add(values[red]);
            output.Add(values[mark]);
        }

        // The first knot is repeated one period later so the curve closes around the hue circle.
        input.Add(input[0] + 360.000091552734);
        output.Add(output[0]);
        dng_1d_function function;
        if (toLunma)
        {
            // toLunma selects the luminance variant of the equalizer function; the bounds and
            // baseLuminosity are narrowed to float.
            function = new dng_hue_equalizer_function_luminance(input.ToArray(), output.ToArray(), 360.0f, (float)baseLuminosity, (float)min, (float)max);
        }
        else
        {
            function = new dng_hue_equalizer_function(input.ToArray(), output.ToArray(), 360.0f, (float)baseLuminosity, (float)min, (float)max);
        }

        var table = new dng_1d_table(512);
        table.Initialize(function, false);
        return table;
    }

    /// <summary>
    /// Uses the same knot layout as GetTable, but the selected band's value is 1 and every other
    /// band's is 0, with no output bounds. This yields a mask of one band that fades over the
    /// smoothness zones.
    /// </summary>
    internal static dng_1d_table ShowMask(double[] stops, int showMaskIndex, double smoothness)
    {
        var input = new List<double>();
        var output = new List<double>();

        var delta = smoothness;
        int i, c, mark;

        for (c = stops.Length, i = 0; i < c; i++)
        {
            mark = i % c;
            int red = (i - 1 + c) % c;

            input.Add(stops[mark] - delta);
            input.Add(stops[mark] + delta);
            output.Add(showMaskIndex == red ? 1 : 0);
            output.Add(showMaskIndex == mark ? 1 : 0);
        }

        input.Add(input[0] + 360.000091552734);
        output.Add(output[0]);
        dng_1d_function function = new dng_hue_equalizer_function(input.ToArray(), output.ToArray(), 360.0f, 0, float.MinValue, float.MaxValue);

        var table = new dng_1d_table(512);
        table.Initialize(function, false);
        return table;
    }

    public dng_1d_table GetMaskTable()
    {
        var stops = Unwrap(HueStops);
        var smoothness = GoodSmoothness(Smoothness, stops);
        return ShowMask(stops, ShowMaskIndex, smoothness);

    }

    /// <summary>
    /// Without a mask, output is bounded to [-1, 1] and the luminance variant is used. With a mask,
    /// the bounds are the float extremes and the plain equalizer function is used.
    /// </summary>
    public dng_1d_table GetTable(double baseLuminosity, bool hasMask)
    {
        var stops = Unwrap(HueStops);
        var smoothness = GoodSmoothness(Smoothness, stops);
        return GetTable(stops, [Red, Yellow, Green, Cyan, Blue, Magenta],
            smoothness,
            baseLuminosity,
            hasMask ? float.MinValue : -1,
            hasMask ? float.MaxValue : 1,
            !hasMask);
    }

    /// <summary>
    /// This cache is cleared by OnPropertyChanged and rebuilt on the next Table read.
    /// </summary>
    private dng_1d_table _table;
    [JsonIgnore]
    public dng_1d_table Table => _table ??= GetTable(0, false);
}
