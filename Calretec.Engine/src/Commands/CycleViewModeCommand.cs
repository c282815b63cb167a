/*
 * Steps the view to its next before/after mode on each call, and does nothing when dual view is
 * not possible.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class CycleViewModeCommand : EngineBaseCommand
{
    public CycleViewModeCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter) => true;

    public override void Execute(object? parameter)
    {
        if (!this.View.CanDualView) return;

        switch (this.View.ViewMode)
        {
            // From Off it returns to the last before/after mode the view remembers, rather than
            // starting the cycle over.
            case Calretec.Controls.BeforeAfterMode.Off:
                this.View.ViewMode = this.View.LastBeforeAfterViewMode;
                break;
            case Calretec.Controls.BeforeAfterMode.Before:
                this.View.ViewMode = Calretec.Controls.BeforeAfterMode.BeforeAfterLeftRightDock;
                break;
            case Calretec.Controls.BeforeAfterMode.BeforeAfterLeftRightDock:
                this.View.ViewMode = Calretec.Controls.BeforeAfterMode.BeforeAfterLeftRight;
                break;
            case Calretec.Controls.BeforeAfterMode.BeforeAfterLeftRight:
                this.View.ViewMode = Calretec.Controls.BeforeAfterMode.BeforeAfterTopBottomDock;
                break;
            case Calretec.Controls.BeforeAfterMode.BeforeAfterTopBottomDock:
                this.View.ViewMode = Calretec.Controls.BeforeAfterMode.BeforeAfterTopBottom;
                break;
            // TopBottom wraps back to LeftRightDock, so repeated calls run LeftRightDock,
            // LeftRight, TopBottomDock, TopBottom and around again; Before enters the cycle at
            // LeftRightDock. After and any other mode have no case and stay unchanged.
            case Calretec.Controls.BeforeAfterMode.BeforeAfterTopBottom:
                this.View.ViewMode = Calretec.Controls.BeforeAfterMode.BeforeAfterLeftRightDock;
                break;
        }
    }
}
