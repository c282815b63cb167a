/*
 * Forwards to the ResetCommand of the crop behavior, which is found as the DataContext of the
 * active tool when that tool is a CropTool. CanExecute is false when the base check fails or no
 * crop behavior is active, and Execute returns quietly in those same cases and when there is no
 * view model.
 */
using System.Windows;

using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class CropResetCommand : EngineBaseCommand
{
    public CropResetCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
    {
        if (!base.CanExecute(parameter)) return false;
        if (this.ViewModel!.DesignerContext.ToolManager.ActiveTool is Tools.CropTool tool
            && tool.DataContext is Tools.Behaviors.CropBehavior t)
            return t.ResetCommand.CanExecute(parameter);
        return false;
    }

    public override void Execute(object? parameter)
    {
        if (this.ViewModel is null) return;
        if (this.ViewModel.DesignerContext.ToolManager.ActiveTool is not Tools.CropTool tool) return;
        if (tool.DataContext is not Tools.Behaviors.CropBehavior t) return;
        t.ResetCommand.Execute(parameter);
    }
}
