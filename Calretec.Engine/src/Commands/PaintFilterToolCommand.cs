/*
 * Activates the first PaintFilterTool registered with the designer's tool manager; First throws
 * when the tool list contains no PaintFilterTool.
 */
using System.Linq;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands
{
    public class PaintFilterToolCommand : EngineBaseCommand
    {
        public PaintFilterToolCommand(EngineViewModel vm)
            : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.DesignerContext.ToolManager.ActiveTool = ViewModel.DesignerContext.ToolManager.Tools.OfType<PaintFilterTool>().First();
        }
    }
}
