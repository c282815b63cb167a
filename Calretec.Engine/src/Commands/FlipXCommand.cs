/*
 * Toggles the orientation flip flags of the view model's settings inside one settings-change batch
 * labelled with UndoDescription. ScaleX and ScaleY are virtual, and a negative value toggles that
 * axis, so this class toggles FlipX and FlipYCommand toggles FlipY. The active tool is switched to
 * the dummy tool for the change and restored afterwards.
 */
using System.Linq;

using Editor.DesignSurface.Tools;

using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class FlipXCommand : EngineBaseCommand
{
    public FlipXCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter) => base.CanExecute(parameter);

    protected virtual double ScaleX => -1;

    protected virtual double ScaleY => 1;

    protected virtual string UndoDescription => "Horizontally flip vignetting";

    public override void Execute(object? parameter)
    {
        double radiusXAbsolute = this.ViewModel!.RadiusXRelativeToAbsolute;
        double radiusYAbsolute = this.ViewModel!.RadiusYRelativeToAbsolute;

        ITool tool = this.ViewModel!.DesignerContext.ToolManager.ActiveTool;
        if (this.ViewModel!.DesignerContext.ToolManager.ActiveTool is not Tools.DummyTool)
            this.ViewModel.DesignerContext.ToolManager.ActiveTool = this.ViewModel.DesignerContext.ToolManager
                .Tools.Where(t => t is Tools.DummyTool).First();

        this.ViewModel.BeginSettingsChanges(this.UndoDescription);

        // A value of -1 inverts the current flag, so running the command twice returns to the
        // original orientation.
        if (this.ScaleX < 0)
            this.ViewModel.Settings.Orientation.FlipX = !this.ViewModel.Settings.Orientation.FlipX;
        if (this.ScaleY < 0)
            this.ViewModel.Settings.Orientation.FlipY = !this.ViewModel.Settings.Orientation.FlipY;

        this.ViewModel.EndSettingsChanges(true, true);

        // Restores the tool that was active before; when that was already the dummy tool, nothing
        // is reassigned.
        if (this.ViewModel.DesignerContext.ToolManager.ActiveTool == tool) return;
        this.ViewModel.DesignerContext.ToolManager.ActiveTool = tool;
    }
}
