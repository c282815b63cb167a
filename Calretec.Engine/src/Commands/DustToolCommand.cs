/*
 * Toggles the dust tool: when it is already active the dummy tool takes over, otherwise the dust
 * tool becomes active. First throws when the tool manager holds no DustTool or no DummyTool.
 */
using System.Linq;

using Editor.DesignSurface.Tools;

using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class DustToolCommand : EngineBaseCommand
{
    public DustToolCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override void Execute(object? parameter)
    {
        ITool tool = this.ViewModel!.DesignerContext.ToolManager.Tools.OfType<Tools.DustTool>().First();
        ITool dummy = this.ViewModel.DesignerContext.ToolManager.Tools.OfType<Tools.DummyTool>().First();

        this.ViewModel.DesignerContext.ToolManager.ActiveTool =
            this.ViewModel.DesignerContext.ToolManager.ActiveTool == tool ? dummy : tool;
    }
}
