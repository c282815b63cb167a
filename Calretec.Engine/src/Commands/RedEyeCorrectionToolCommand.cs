/*
 * Activates the first RedEyeCorrectionTool registered with the designer's tool manager; First
 * throws when the tool list has no RedEyeCorrectionTool.
 */
using System.Linq;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands
{
    public class RedEyeCorrectionToolCommand : EngineBaseCommand
    {
        public RedEyeCorrectionToolCommand(EngineViewModel vm)
            : base(vm)
        {
        }

        public override void Execute(object parameter)
        {
            ViewModel.DesignerContext.ToolManager.ActiveTool = ViewModel.DesignerContext.ToolManager.Tools.OfType<RedEyeCorrectionTool>().First();
        }
    }
}
