using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// Choosing a preset, frame or texture in the edit pane applies it to the open image's settings,
/// and the render decides from the licence whether exports carry the watermark. Both sides are
/// WPF (the pane, EngineViewModel), so what each method calls is read from the metadata.
/// </summary>
public class PresetSelectionTests
{
    static HashSet<string> Calls(EngineAssembly assembly, string ns, string type, string method) =>
        assembly.Methods(assembly.Type(ns, type))
            .Where(m => assembly.Md.GetString(m.Name) == method)
            .SelectMany(m => assembly.Tokens(m, ToolPaletteTests.Call, ToolPaletteTests.Callvirt))
            .Select(t => assembly.Member(t.token))
            .ToHashSet();

    [Theory]
    [InlineData("PresetListBox_SelectionChanged", "EngineViewModel.set_SelectedPreset")]
    [InlineData("frameListBox_SelectionChanged", "FrameSettings.set_FrameId")]
    [InlineData("textureListBox_SelectionChanged", "TextureSettings.set_TextureId")]
    public void AChoiceInTheListsIsAppliedToTheOpenImage(string handler, string setter)
    {
        using var editor = new EngineAssembly("Engine.dll");

        Assert.Contains(setter, Calls(editor, "Engine.Views", "EditPane", handler));
    }

    [Fact]
    public void TheRenderLocksExportsBelowTheTierWithTheWatermark()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");

        var calls = Calls(engine, "Calretec.Engine.ViewModels", "EngineViewModel", "UpdateImageAsync");

        // DesignerContext.HasWatermark (read by the export) = no licence or trial, or a preset,
        // frame or texture above the tier the licence flags give.
        Assert.Contains("IDesignerContext.set_HasWatermark", calls);
        Assert.Contains("PresetManager.get_IsTrial", calls);
        Assert.Contains("EngineViewModel.get_HasWatermark", calls);
    }
}
