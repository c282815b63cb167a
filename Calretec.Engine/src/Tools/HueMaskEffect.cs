/*
 * Mask effect that uses the HueMask.ps shader and adds two double parameters. OuterStart defaults
 * to 0.2 and feeds shader constant register 2. OuterEnd defaults to 0.6 and feeds register 3.
 */
using System.Windows;
using System.Windows.Media.Effects;

namespace Calretec.Engine.Tools;

public class HueMaskEffect : MaskEffect
{
    public HueMaskEffect()
    {
        // The constant callbacks fire only when a value changes, so these calls push the defaults
        // into the shader before either property is set.
        UpdateShaderValue(OuterStartProperty);
        UpdateShaderValue(OuterEndProperty);
    }

    public static readonly DependencyProperty OuterStartProperty = DependencyProperty.Register(
        nameof(OuterStart), typeof(double), typeof(LuminosityMaskEffect),
        new UIPropertyMetadata(0.2, PixelShaderConstantCallback(2)));

    public static readonly DependencyProperty OuterEndProperty = DependencyProperty.Register(nameof(OuterEnd),
        typeof(double), typeof(LuminosityMaskEffect), new UIPropertyMetadata(0.6, PixelShaderConstantCallback(3)));

    protected override PixelShader GetPixelShader()
    {
        return new PixelShader
        {
            UriSource = UriHelper.MakePackUri("HueMask.ps", typeof(MaskEffect).Assembly)
        };
    }

    public double OuterStart
    {
        get { return (double)GetValue(OuterStartProperty); }
        set { SetValue(OuterStartProperty, value); }
    }

    public double OuterEnd
    {
        get { return (double)GetValue(OuterEndProperty); }
        set { SetValue(OuterEndProperty, value); }
    }
}
