/*
 * Delegates both checks to the view's artboard: CanExecute asks its CanCenter, and Execute calls
 * its Center.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class CenterCommand : EngineBaseCommand
{
    public CenterCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
        => this.View.Artboard.CanCenter();

    public override void Execute(object? parameter)
        => this.View.Artboard.Center();
}
