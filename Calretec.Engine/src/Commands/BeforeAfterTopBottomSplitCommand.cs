/*
 * Switches the view to the BeforeAfterTopBottom mode. CanExecute always returns true, so the
 * command stays enabled, and Execute instead returns without change when the view's CanDualView is
 * false.
 */
using Calretec.Core.MVVM;
using Calretec.DesignSurface.Models;
using Calretec.DesignSurface.ViewModels;
using Calretec.Engine.ViewModels;
using Calretec.Engine.Views;
using Calretec.Controls;

namespace Calretec.Engine.Commands;

public class BeforeAfterTopBottomSplitCommand : EngineBaseCommand
{
    public BeforeAfterTopBottomSplitCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter) => true;

    public override void Execute(object? parameter)
    {
        if (!this.View.CanDualView) return;

        this.View.ViewMode = BeforeAfterMode.BeforeAfterTopBottom;
    }
}
