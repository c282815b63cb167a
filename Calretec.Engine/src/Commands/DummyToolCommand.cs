/*
 * Makes the first DummyTool in the tool manager active; CanExecute is false while a DummyTool is
 * already active, so the command is disabled then.
 */
using System.Linq;
using Calretec.DesignSurface.ViewModels;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class DummyToolCommand : EngineBaseCommand
{
    public DummyToolCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
        => this.ViewModel!.DesignerContext.ToolManager.ActiveTool is Tools.DummyTool ? false : true;

    public override void Execute(object? parameter) => this.ViewModel!.DesignerContext.ToolManager.ActiveTool =
        this.ViewModel.DesignerContext.ToolManager.Tools.OfType<Tools.DummyTool>().First();
}
