/*
 * Mask effect whose pixel shader is built from the CyanChannelMask.ps pack resource in
 * MaskEffect's assembly.
 */
using System.Windows.Media.Effects;

namespace Calretec.Engine.Tools;

public class CyanChannelMaskEffect : MaskEffect
{
    public CyanChannelMaskEffect()
    {
    }

    protected override PixelShader GetPixelShader()
    {
        return new PixelShader
        {
            UriSource = UriHelper.MakePackUri("CyanChannelMask.ps", typeof(MaskEffect).Assembly)
        };
    }
}
