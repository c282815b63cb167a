/*
 * Colour balance settings: a Mode serialized as its enum name, a master hue and saturation, hue
 * and saturation pairs for shadows, midtones and highlights, separate split-toning shadow and
 * highlight pairs, and PreserveLuminosity, which defaults to true. IsIdentity looks only at the
 * saturations of the current mode, so hues and other modes' values are ignored. GetWheelProperty
 * builds the name of the property a wheel edits. For example, SplitToning with zone "Midtones" and
 * "Hue" gives "SplitToningShadowsHue", and in the zone modes "Midtones" with "Saturation" gives
 * "MidtonesSaturation".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Calretec.Engine.Models;

public class ColorBalanceSettings : SettingsBase
{
    public ColorBalanceSettings()
    {
    }

    /// <summary>
    /// Common checks only the master Saturation, and SplitToning checks its two saturations. Every
    /// other mode checks the shadows, midtones and highlights saturations.
    /// </summary>
    public override bool IsIdentity => Mode == ColorBalanceMode.Common
            ? Saturation.IsZero()
            : Mode == ColorBalanceMode.SplitToning
            ? SplitToningShadowsSaturation.IsZero() && SplitToningHighlightsSaturation.IsZero()
            : ShadowsSaturation.IsZero() && HighlightsSaturation.IsZero() && MidtonesSaturation.IsZero();

    [JsonConverter(typeof(StringEnumConverter))]
    public ColorBalanceMode Mode
    {
        get => _mode;
        set => SetAndRaisePropertyChanged(ref _mode, value);
    }

    [JsonIgnore]
    public bool IsLinear
    {
        // Uses the field keyword, so the backing store is compiler-generated; the value is not
        // serialized.
        get; set => SetAndRaisePropertyChanged(ref field, value);
    }

    /// <summary>
    /// The value the palette's wheel edits (<paramref name="value"/> is Hue or Saturation): the
    /// master one, or the picked zone's (Shadows, Midtones or Highlights) in three-way, or in split
    /// toning, which has no midtones (its shadows stand in).
    /// </summary>
    public string GetWheelProperty(string zone, string value) => Mode switch
    {
        ColorBalanceMode.All => value,
        ColorBalanceMode.SplitToning => nameof(ColorBalanceMode.SplitToning) + (zone == "Highlights" ? zone : "Shadows") + value,
        _ => zone + value,
    };

    public double Hue { get => _hue; set => SetAndRaisePropertyChanged(ref _hue, value); }
    public double Saturation { get => _saturation; set => SetAndRaisePropertyChanged(ref _saturation, value); }

    /// <summary>
    /// These property names must keep matching the strings GetWheelProperty builds by
    /// concatenation, or wheel bindings will point at nothing.
    /// </summary>
    public double ShadowsHue { get => _shadowsHue; set => SetAndRaisePropertyChanged(ref _shadowsHue, value); }
    public double SplitToningShadowsHue { get => _splitToningShadowsHue; set => SetAndRaisePropertyChanged(ref _splitToningShadowsHue, value); }
    public double SplitToningShadowsSaturation { get => _splitToningShadowsSaturation; set => SetAndRaisePropertyChanged(ref _splitToningShadowsSaturation, value); }
    public double SplitToningHighlightsHue { get => _splitToningHighlightsHue; set => SetAndRaisePropertyChanged(ref _splitToningHighlightsHue, value); }
    public double SplitToningHighlightsSaturation { get => _splitToningHighlightsSaturation; set => SetAndRaisePropertyChanged(ref _splitToningHighlightsSaturation, value); }
    public double ShadowsSaturation { get => _shadowsSaturation; set => SetAndRaisePropertyChanged(ref _shadowsSaturation, value); }
    public double MidtonesHue { get => _midtonesHue; set => SetAndRaisePropertyChanged(ref _midtonesHue, value); }
    public double MidtonesSaturation { get => _midtonesSaturation; set => SetAndRaisePropertyChanged(ref _midtonesSaturation, value); }
    public double HighlightsHue { get => _highlightsHue; set => SetAndRaisePropertyChanged(ref _highlightsHue, value); }
    public double HighlightsSaturation { get => _highlightsSaturation; set => SetAndRaisePropertyChanged(ref _highlightsSaturation, value); }

    private bool _preserveLuminosity = true;
    /// <summary>
    /// Mode starts as the enum's zero value.
    /// </summary>
    private ColorBalanceMode _mode;
    private double _hue;
    private double _saturation;
    private double _shadowsHue;
    private double _splitToningShadowsHue;
    private double _splitToningShadowsSaturation;
    private double _splitToningHighlightsHue;
    private double _splitToningHighlightsSaturation;
    private double _shadowsSaturation;
    private double _midtonesHue;
    private double _midtonesSaturation;
    private double _highlightsHue;
    private double _highlightsSaturation;

    public bool PreserveLuminosity { get => _preserveLuminosity; set => SetAndRaisePropertyChanged(ref _preserveLuminosity, value); }
}
