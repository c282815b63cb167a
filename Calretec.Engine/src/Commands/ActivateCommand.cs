using Calretec.DesignSurface.ViewModels;
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

/// <summary>
/// CanExecute is always true. The editor window handles the routed Activate command itself (its
/// licence activation window), so Execute is not reached from there and does nothing.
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
