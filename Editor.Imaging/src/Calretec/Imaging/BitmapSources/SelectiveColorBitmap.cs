/*
 * Prepares a hue-selective adjustment. The constructor turns a target hue, a radius and a
 * smoothness into a 361-entry table holding one factor per whole degree. Hues within the inner
 * radius get 1 + saturation, hues beyond the outer radius get 1 - desaturation, and hues in
 * between ramp linearly.
 */
using Calretec.Imaging.Helpers;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public unsafe partial class SelectiveColorBitmap : ChainedBitmap
{
    #region Fields

    private float _hue;
    private float _radius;
    private float _smoothness;
    private float _hueRotation;
    private float _saturation;
    private float _desaturation;

    private float[] _lookup;

    private CodePath _codePath;

    #endregion

    #region Constructors

    protected SelectiveColorBitmap()
    {
    }

    public SelectiveColorBitmap(
        BitmapSource source,
        float hue,
        float radius,
        float smoothness,
        float hueRotation,
        float saturation,
        float desaturation) : base(source)
    {
        _hue = MathHelper.ModAngle(hue);
        _radius = MathHelper.ModAngle(radius);
        // Clamping keeps the ramp width of 2 * radius * smoothness above zero for a positive
        // radius, so e stays finite.
        _smoothness = FloatExtensions.Clamp(smoothness, 0.0001f, 0.9999f);

        _hueRotation = hueRotation;
        _saturation = saturation;
        _desaturation = desaturation;

        _lookup = new float[361];

        float d = _radius * (1.0f - _smoothness);
        float e = (float)(1.0 / ((_radius * (1.0f + _smoothness)) - d));

        for (int k = 0; k <= 360; k++)
        {
            // Example: radius 30 and smoothness 0.5 give d = 15 and e = 1/30. A degree at distance
            // 30 from the hue gets p = 0.5, so with saturation 0.2 and desaturation 0.4 its entry
            // is lerp(1.2, 0.6, 0.5) = 0.9.
            float p = FloatExtensions.Clamp((Math.Abs(MathHelper.SubtractAngle(MathHelper.ModAngle(k), hue)) - d) * e, 0.0f, 1.0f);

            _lookup[k] = MathHelper.Lerp(1.0f + _saturation, 1.0f - _desaturation, p);
        }
    }

    #endregion

    #region Properties

    public CodePath CodePath
    {
        get => _codePath;
        set => _codePath = value;
    }

    #endregion
}
