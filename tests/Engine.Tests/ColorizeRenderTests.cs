using Xunit;

namespace Engine.Tests;

/// <summary>
/// The colorize palette's settings reach the picture only through the render chain; the chain is
/// WPF, so what feeds the filter it creates is read from the metadata.
/// </summary>
public class ColorizeRenderTests
{
    [Fact]
    public void TheRenderChainTintsWithTheColorizeSettings()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        var chain = engine.Steps(engine.Method("Calretec.Engine.Models", "RenderingEngineEditorV2", "CreateRenderChain"));

        // The tint takes the chain's source, then the settings' hue, saturation and luminosity
        // flag, and becomes the chain's source.
        Assert.True(EngineAssembly.Feeds(chain, "ldarg.1", "callvirt Settings.get_Colorize", "callvirt ColorizeSettings.get_Hue",
            "callvirt Settings.get_Colorize", "callvirt ColorizeSettings.get_Saturation",
            "callvirt Settings.get_Colorize", "callvirt ColorizeSettings.get_PreserveLuminosity", "newobj ColorizedBitmapSRGB..ctor", "starg.s"));
    }
}
