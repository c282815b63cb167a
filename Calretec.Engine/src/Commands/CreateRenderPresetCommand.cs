/*
 * Forwards to the view model's CreatePresetCommand with the same parameter; it is also disabled
 * while the crop tool is active.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class CreateRenderPresetCommand : EngineBaseCommand
{
    public CreateRenderPresetCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
        => !this.IsInCropTool && this.ViewModel!.CreatePresetCommand.CanExecute(parameter);

    public override void Execute(object? parameter)
        => this.ViewModel!.CreatePresetCommand.Execute(parameter);
}
