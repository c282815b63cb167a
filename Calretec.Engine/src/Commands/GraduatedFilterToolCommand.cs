/*
 * Makes the first GraduatedFilterTool in the tool manager active; it does not toggle back, and
 * First throws when there is none.
 */
using System.Linq;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class GraduatedFilterToolCommand : EngineBaseCommand
{
    public GraduatedFilterToolCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override void Execute(object? parameter) => this.ViewModel!.DesignerContext.ToolManager.ActiveTool =
        this.ViewModel.DesignerContext.ToolManager.Tools.OfType<Tools.GraduatedFilterTool>().First();
}
