/*
 * Mask effect whose pixel shader is built from the BlackChannelMask.ps pack resource in
 * MaskEffect's assembly.
 */
using System.Windows.Media.Effects;

namespace Calretec.Engine.Tools;

public class BlackChannelMaskEffect : MaskEffect
{
    public BlackChannelMaskEffect()
    {
    }

    protected override PixelShader GetPixelShader()
    {
        return new PixelShader
        {
            UriSource = UriHelper.MakePackUri("BlackChannelMask.ps", typeof(MaskEffect).Assembly)
        };
    }
}
