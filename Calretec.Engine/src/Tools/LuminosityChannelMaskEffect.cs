/*
 * Mask effect whose pixel shader is the compiled luminosity channel mask; the Start and End values
 * and the Input sampler come from MaskEffect.
 */
using System.Windows;
using System.Windows.Media.Effects;


namespace Calretec.Engine.Tools
{
    public class LuminosityChannelMaskEffect: MaskEffect
    {
        public LuminosityChannelMaskEffect()
        {
        }

        protected override PixelShader GetPixelShader()
        {
            return new PixelShader { UriSource = UriHelper.MakePackUri("/Calretec.Filters;component/Shaders/ChannelMask/LuminosityChannelMask.ps", typeof(MaskEffect).Assembly) };
        }
    }
}
