/*
 * Selects the red channel mask shader for MaskEffect; the shader path is resolved against the
 * assembly that defines MaskEffect.
 */
using System.Windows;
using System.Windows.Media.Effects;


namespace Calretec.Engine.Tools
{
    public class RedChannelMaskEffect: MaskEffect
    {
        public RedChannelMaskEffect()
        {
        }

        protected override PixelShader GetPixelShader()
        {
            return new PixelShader { UriSource = UriHelper.MakePackUri("/Calretec.Filters;component/Shaders/ChannelMask/RedChannelMask.ps", typeof(MaskEffect).Assembly) };
        }
    }
}
