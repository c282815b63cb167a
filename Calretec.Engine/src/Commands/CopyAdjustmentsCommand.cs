/*
 * Stores the current adjustments, as the string built by CreatePreset(null), in a static property
 * shared by every instance; the command is disabled while the crop tool is active.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class CopyAdjustmentsCommand : EngineBaseCommand
{
    public CopyAdjustmentsCommand(EngineViewModel vm) : base(vm)
    {
    }

    public static string? CopiedAdustments { get; set; }

    public override bool CanExecute(object? parameter)
        => !this.IsInCropTool;

    public override void Execute(object? parameter)
        => CopyAdjustmentsCommand.CopiedAdustments = this.ViewModel!.CreatePreset(null);
}
