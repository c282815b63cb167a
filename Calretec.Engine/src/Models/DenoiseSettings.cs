/*
 * Holds denoise parameters for a luminance and a color part, each with its own lambda, blend,
 * maximum sigma and SNR, plus attenuation, iteration count and a YUV flag. Lambda, MaxSigma,
 * LambdaAttenuation, Iterations and Sigma carry no JsonIgnore mark; all the others do, and keep
 * their initial values when settings are read back.
 */
using Newtonsoft.Json;

namespace Calretec.Engine.Models;

public class DenoiseSettings : SettingsBase
{
    public DenoiseSettings() { }

    public override bool IsIdentity
    {
        get
        {
            // The base rule wins first; only when it says no are the two noise levels checked.
            if (base.IsIdentity) return true;

            // Both levels at zero makes the filter identity, whatever Lambda, Iterations or the
            // blend values hold.
            return Sigma.IsZero() && SigmaColor.IsZero();
        }
    }

    double lambda = 20;
    double addnoise;
    [JsonIgnore]
    public double AddNoise
    {
        get => addnoise;
        set => SetAndRaisePropertyChanged(ref addnoise, value, nameof(AddNoise));
    }

    public double Lambda
    {
        get => lambda;
        set => SetAndRaisePropertyChanged(ref lambda, value, nameof(Lambda));
    }

    double blend = 0.6;
    [JsonIgnore]
    public double Blend
    {
        get => blend;
        set => SetAndRaisePropertyChanged(ref blend, value, nameof(Blend));
    }

    double maxSigma = 0.05;
    public double MaxSigma
    {
        get => maxSigma;
        set => SetAndRaisePropertyChanged(ref maxSigma, value, nameof(MaxSigma));
    }

    double lambdaColor = 20;
    [JsonIgnore]
    public double LambdaColor
    {
        get => lambdaColor;
        set => SetAndRaisePropertyChanged(ref lambdaColor, value, nameof(LambdaColor));
    }

    double blendColor = 0.8;
    [JsonIgnore]
    public double BlendColor
    {
        get => blendColor;
        set => SetAndRaisePropertyChanged(ref blendColor, value, nameof(BlendColor));
    }

    double maxSigmaColor = 0.05;
    [JsonIgnore]
    public double MaxSigmaColor
    {
        get => maxSigmaColor;
        set => SetAndRaisePropertyChanged(ref maxSigmaColor, value, nameof(MaxSigmaColor));
    }

    double lambdaAttenuation = 0.25;
    public double LambdaAttenuation
    {
        get => lambdaAttenuation;
        set => SetAndRaisePropertyChanged(ref lambdaAttenuation, value, nameof(LambdaAttenuation));
    }

    int iter = 3;
    public int Iterations
    {
        get => iter;
        set => SetAndRaisePropertyChanged(ref iter, value, nameof(Iterations));
    }

    double sigma;
    public double Sigma
    {
        get => sigma;
        set => SetAndRaisePropertyChanged(ref sigma, value, nameof(Sigma));
    }

    double snr;
    [JsonIgnore]
    public double SNR
    {
        get => snr;
        set => SetAndRaisePropertyChanged(ref snr, value, nameof(SNR));
    }

    double snrColor;
    [JsonIgnore]
    public double SNRColor
    {
        get => snrColor;
        set => SetAndRaisePropertyChanged(ref snrColor, value, nameof(SNRColor));
    }

    /// <summary>
    /// Marked JsonIgnore, so settings read from JSON start with SigmaColor at 0, and IsIdentity
    /// then depends on Sigma alone.
    /// </summary>
    double sigmaColor;
    [JsonIgnore]
    public double SigmaColor
    {
        get => sigmaColor;
        set => SetAndRaisePropertyChanged(ref sigmaColor, value, nameof(SigmaColor));
    }

    bool isYUV;
    [JsonIgnore]
    public bool IsYUV
    {
        get => isYUV;
        set => SetAndRaisePropertyChanged(ref isYUV, value, nameof(IsYUV));
    }
}
