using Calretec.DesignSurface.ViewModels;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

/// <summary>
/// CanExecute is always true and Execute does nothing, so invoking this command has no effect.
/// </summary>
public class ActivateCommand : EngineBaseCommand
{
    public ActivateCommand(EngineViewModel vm) : base(vm)
    {
    }

    public override bool CanExecute(object? parameter)
    {
        return true;
    }

    public override void Execute(object? parameter)
    {
    }
}
