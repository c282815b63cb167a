/*
 * Makes the first DeblurTool in the tool manager active; unlike the crop command it does not
 * toggle back, and First throws when there is none.
 */
using System.Linq;

using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class DeblurToolCommand : EngineBaseCommand
{
    public DeblurToolCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override void Execute(object? parameter) => this.ViewModel!.DesignerContext.ToolManager.ActiveTool =
        this.ViewModel.DesignerContext.ToolManager.Tools.OfType<Tools.DeblurTool>().First();
}
