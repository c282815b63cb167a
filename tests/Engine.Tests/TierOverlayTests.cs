using Xunit;

namespace Engine.Tests;

/// <summary>
/// The licence tier shows on the view: each render decides whether premium adjustments are used
/// below the tier, and the view's overlays (the activation panel, the tiled logo) follow the
/// render's flags. View and view model are WPF, so what feeds what is read from the metadata.
/// </summary>
public class TierOverlayTests
{
    [Fact]
    public void TheRenderDecidesThePremiumOverlayAndTheViewCreatesTheTierOverlays()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");

        var render = engine.Steps(engine.Method("Calretec.Engine.ViewModels", "EngineViewModel", "UpdateImageAsync"));
        var overlays = engine.Steps(engine.Method("Calretec.Engine.Views", "EngineView", "AddAdorners"));

        Assert.True(EngineAssembly.Feeds(render, "call EngineViewModel.GetComposedIsVisual", "call EngineViewModel.set_IsPremiumVisible"));
        // Each overlay is shown while its flag is on: the view model's IsPremiumVisible, the designer context's HasWatermark.
        Assert.True(EngineAssembly.Feeds(overlays, "newobj PremiumAdorner..ctor", "ldstr IsPremiumVisible", "call EngineView.get_ViewModel", "call EngineView.AddToolAdorner"));
        Assert.True(EngineAssembly.Feeds(overlays, "newobj LogoAdorner..ctor", "ldstr HasWatermark", "call EngineView.get_ViewModel", "callvirt SceneViewModel.get_DesignerContext", "call EngineView.AddToolAdorner"));
    }
}
