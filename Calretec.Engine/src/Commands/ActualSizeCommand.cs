/*
 * Delegates both checks to the view's artboard: CanExecute asks its CanActualSize, and Execute
 * calls its ActualSize.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class ActualSizeCommand : EngineBaseCommand
{
    public ActualSizeCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
        => this.View.Artboard.CanActualSize();

    public override void Execute(object? parameter)
    {
        this.View.Artboard.ActualSize();
    }
}
