/*
 * Holds dehaze parameters. Everything except Amount is marked JsonIgnore, so a copy read back from
 * JSON gets the initial values 5, 30, 0.024, 0.9 and 0.1 for Radius, RefineLambda,
 * RefineSigmaColor, W and T0, not any changed ones.
 */
using Newtonsoft.Json;

namespace Calretec.Engine.Models;

public class DehazeSettings : SettingsBase
{
    public DehazeSettings() { }

    /// <summary>
    /// Amount starts at 0. No IsDefault or IsIdentity override exists here, so those rules come
    /// from SettingsBase.
    /// </summary>
    double amount;
    public double Amount
    {
        get => amount;
        set => SetAndRaisePropertyChanged(ref amount, value, nameof(Amount));
    }

    int radius = 5;
    [JsonIgnore]
    public int Radius
    {
        get => radius;
        set => SetAndRaisePropertyChanged(ref radius, value, nameof(Radius));
    }

    double refineLambda = 30;
    [JsonIgnore]
    public double RefineLambda
    {
        get => refineLambda;
        set => SetAndRaisePropertyChanged(ref refineLambda, value, nameof(RefineLambda));
    }

    double refineSigmaColor = 0.024;
    [JsonIgnore]
    public double RefineSigmaColor
    {
        get => refineSigmaColor;
        set => SetAndRaisePropertyChanged(ref refineSigmaColor, value, nameof(RefineSigmaColor));
    }

    double w = 0.9;
    [JsonIgnore]
    public double W
    {
        get => w;
        set => SetAndRaisePropertyChanged(ref w, value, nameof(W));
    }

    double t0 = 0.1;
    [JsonIgnore]
    public double T0
    {
        get => t0;
        set => SetAndRaisePropertyChanged(ref t0, value, nameof(T0));
    }
}
