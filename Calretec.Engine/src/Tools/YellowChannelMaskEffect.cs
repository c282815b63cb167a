/*
 * A mask effect whose pixel shader loads from a named shader resource, addressed by a pack URI
 * into MaskEffect's assembly.
 */
using System.Windows.Media.Effects;

namespace Calretec.Engine.Tools
{
    public class YellowChannelMaskEffect : MaskEffect
    {
        public YellowChannelMaskEffect()
        { }

        protected override PixelShader GetPixelShader()
        {
            return new PixelShader()
            { UriSource = UriHelper.MakePackUri("Editor.MaskEffects.YCM.ps", typeof(MaskEffect).Assembly) };
        }

    }
}
