/*
 * Switches the view to the Before mode; CanExecute is always true, but Execute returns without
 * change when the view cannot show dual view.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class BeforeCommand : EngineBaseCommand
{
    public BeforeCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
        => true;

    public override void Execute(object? parameter)
    {
        if (!this.View.CanDualView) return;

        this.View.ViewMode = Calretec.Controls.BeforeAfterMode.Before;
    }
}
