/*
 * Reuses FlipXCommand's Execute with the scale signs swapped, so only FlipY is toggled, under its
 * own undo label.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands;

public class FlipYCommand : FlipXCommand
{
    public FlipYCommand(EngineViewModel vm) : base(vm)
    {
    }

    protected override string UndoDescription => "Vertically flip vignetting";

    public override bool CanExecute(object? parameter) => base.CanExecute(parameter);

    protected override double ScaleX => 1;

    protected override double ScaleY => -1;
}
