using Xunit;

namespace Engine.Tests;

/// <summary>
/// Choosing a preset, frame or texture in the edit pane applies it to the open image's settings,
/// and the render decides from the licence whether exports carry the watermark. Both sides are
/// WPF (the pane, EngineViewModel), so what feeds what is read from the metadata.
/// </summary>
public class PresetSelectionTests
{
    [Fact]
    public void AChoiceInTheListsIsAppliedToTheOpenImage()
    {
        using var editor = new EngineAssembly("Engine.dll");
        string Handler(string name) => editor.Steps(editor.Method("Engine.Views", "EditPane", name));

        // The item added to the selection becomes the open image's preset, or its frame's or texture's id.
        var preset = Handler("PresetListBox_SelectionChanged");
        Assert.True(EngineAssembly.Feeds(preset, "callvirt SelectionChangedEventArgs.get_AddedItems", "callvirt IList.get_Item", "isinst Preset", "stloc.0"));
        Assert.True(EngineAssembly.Feeds(preset, "callvirt FreeEditorShellViewModel.get_ActiveViewModel", "ldloc.0", "callvirt EngineViewModel.set_SelectedPreset"));
        Assert.True(EngineAssembly.Feeds(Handler("frameListBox_SelectionChanged"), "callvirt EngineViewModel.get_Settings", "callvirt Settings.get_Frame",
            "callvirt SelectionChangedEventArgs.get_AddedItems", "callvirt IList.get_Item", "isinst Frame", "callvirt Frame.get_Id", "callvirt FrameSettings.set_FrameId"));
        Assert.True(EngineAssembly.Feeds(Handler("textureListBox_SelectionChanged"), "callvirt EngineViewModel.get_Settings", "callvirt Settings.get_Texture",
            "callvirt SelectionChangedEventArgs.get_AddedItems", "callvirt IList.get_Item", "isinst Texture", "callvirt Texture.get_Id", "callvirt TextureSettings.set_TextureId"));
    }

    [Fact]
    public void TheRenderLocksExportsBelowTheTierWithTheWatermark()
    {
        using var engine = new EngineAssembly("Calretec.Engine.dll");

        // DesignerContext.HasWatermark (read by the export) = a trial, or a preset, frame or
        // texture above the tier the licence flags give.
        Assert.True(EngineAssembly.Feeds(engine.Steps(engine.Method("Calretec.Engine.ViewModels", "EngineViewModel", "UpdateImageAsync")),
            "callvirt PresetManager.get_IsTrial", "brtrue.s", "call EngineViewModel.get_HasWatermark", "br.s", "ldc.i4.1", "callvirt IDesignerContext.set_HasWatermark"));
        Assert.True(EngineAssembly.Feeds(engine.Steps(engine.Method("Calretec.Engine.ViewModels", "EngineViewModel", "get_HasWatermark")),
            "ldfld EngineViewModel._hasFrameWatermark", "brtrue.s", "ldfld EngineViewModel._hasPresetWatermark", "brtrue.s", "ldfld EngineViewModel._hasTextureWatermark"));
    }
}
