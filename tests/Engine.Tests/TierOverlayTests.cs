using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// The licence tier shows on the view: each render decides whether premium adjustments are used
/// below the tier, and the view's overlays (the activation panel, the tiled logo) follow the
/// render's flags. View and view model are WPF, so what each method calls is read from the
/// metadata.
/// </summary>
public class TierOverlayTests
{
    static HashSet<string> Calls(EngineAssembly assembly, string ns, string type, string method, params byte[] opcodes) =>
        assembly.Methods(assembly.Type(ns, type))
            .Where(m => assembly.Md.GetString(m.Name) == method)
            .SelectMany(m => assembly.Tokens(m, opcodes))
            .Select(t => opcodes.Contains(ToolPaletteTests.Newobj) ? assembly.Name(t.token) : assembly.Member(t.token))
            .ToHashSet();

    [Fact]
    public void TheRenderDecidesThePremiumOverlayAndTheViewCreatesTheTierOverlays()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");

        var render = Calls(engine, "Calretec.Engine.ViewModels", "EngineViewModel", "UpdateImageAsync", ToolPaletteTests.Call, ToolPaletteTests.Callvirt);
        var overlays = Calls(engine, "Calretec.Engine.Views", "EngineView", "AddAdorners", ToolPaletteTests.Newobj);

        Assert.Contains("EngineViewModel.GetComposedIsVisual", render);
        Assert.Contains("EngineViewModel.set_IsPremiumVisible", render);
        Assert.Contains("PremiumAdorner", overlays);
        Assert.Contains("LogoAdorner", overlays);
    }
}
