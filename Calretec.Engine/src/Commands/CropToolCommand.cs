/*
 * Toggles the crop tool: when it is already active the dummy tool takes over, otherwise the crop
 * tool becomes active. First throws when the tool manager holds no CropTool or no DummyTool.
 */
using System.Linq;

using Editor.DesignSurface.Tools;

using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class CropToolCommand : EngineBaseCommand
{
    public CropToolCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override void Execute(object? parameter)
    {
        ITool tool = this.ViewModel!.DesignerContext.ToolManager.Tools.OfType<Tools.CropTool>().First();
        ITool dummy = this.ViewModel.DesignerContext.ToolManager.Tools.OfType<Tools.DummyTool>().First();

        this.ViewModel.DesignerContext.ToolManager.ActiveTool =
            this.ViewModel.DesignerContext.ToolManager.ActiveTool == tool ? dummy : tool;
    }
}
