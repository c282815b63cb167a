using System.Linq;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// The colorize palette's settings reach the picture only through the render chain; the chain is
/// WPF, so the filters it creates and the settings it reads are taken from the metadata.
/// </summary>
public class ColorizeRenderTests
{
    [Fact]
    public void TheRenderChainTintsWithTheColorizeSettings()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");
        var chain = engine.Methods(engine.Type("Calretec.Engine.Models", "RenderingEngineEditorV2"))
            .Single(m => engine.Md.GetString(m.Name) == "CreateRenderChain");

        var created = engine.Tokens(chain, ToolPaletteTests.Newobj).Select(t => engine.Name(t.token)).ToHashSet();
        var read = engine.Tokens(chain, ToolPaletteTests.Call, ToolPaletteTests.Callvirt).Select(t => engine.Member(t.token)).ToHashSet();

        Assert.Contains("ColorizedBitmapSRGB", created);
        Assert.Contains("ColorizeSettings.get_Hue", read);
        Assert.Contains("ColorizeSettings.get_Saturation", read);
    }
}
