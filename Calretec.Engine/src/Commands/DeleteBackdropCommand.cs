/*
 * Forwards to the DeleteBackdropCommand of the photo montage behavior, which is found as the
 * DataContext of the active tool when that tool is a PhotoMontageTool. CanExecute is false when
 * the base check fails or no such behavior is active, and Execute then returns quietly.
 */
using System.Windows;

using Calretec.Controls.Commands;

using Calretec.Engine.Tools;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class DeleteBackdropCommand : EngineBaseCommand
{
    public DeleteBackdropCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
    {
        if (!base.CanExecute(parameter)) return false;
        if (this.ViewModel!.DesignerContext.ToolManager.ActiveTool is PhotoMontageTool tool
            && tool.DataContext is PhotoMontageBehavior t)
            return t.DeleteBackdropCommand.CanExecute(parameter);
        return false;
    }

    public override void Execute(object? parameter)
    {
        if (this.ViewModel!.DesignerContext.ToolManager.ActiveTool is not PhotoMontageTool tool) return;
        if (tool.DataContext is not PhotoMontageBehavior t) return;
        t.DeleteBackdropCommand.Execute(parameter);
    }
}
