using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

/// <summary>
/// Disabled while the crop tool is active; Execute applies the preset passed as parameter.
/// </summary>
public class ApplyPresetCommand : EngineBaseCommand
{
    public ApplyPresetCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
        => !this.IsInCropTool;

    public override void Execute(object? parameter)
    {
        if (parameter is Calretec.Engine.Models.Preset preset)
            this.ViewModel!.SetPreset(preset);
    }
}
