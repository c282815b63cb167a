using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

/// <summary>
/// Toggles the dual view: from the single view back to the last before/after mode, and from any
/// before/after mode to the single view. Does nothing when the view cannot show a dual view.
/// </summary>
public class DualViewCommand : EngineBaseCommand
{
    public DualViewCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
        => true;

    public override void Execute(object? parameter)
    {
        if (!this.View.CanDualView) return;

        this.View.ViewMode = this.View.ViewMode == Calretec.Controls.BeforeAfterMode.Single
            ? this.View.LastBeforeAfterViewMode
            : Calretec.Controls.BeforeAfterMode.Single;
    }
}
