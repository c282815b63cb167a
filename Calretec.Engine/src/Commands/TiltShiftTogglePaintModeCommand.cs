/*
 * Switches the active tilt-shift behavior between painting and erasing by inverting IsErase. The
 * command is enabled only when the view's event router has a TiltShiftBehavior active in Paint
 * style. Execute rechecks only that the behavior is present and returns when it is not.
 */
using Calretec.Engine.Tools;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.ViewModels;
using Calretec.Imaging;

namespace Calretec.Engine.Commands
{
    public class TiltShiftTogglePaintModeCommand: EngineBaseCommand 
    {
        public TiltShiftTogglePaintModeCommand(EngineViewModel vm)
            : base(vm)
        {
        }

        public override bool CanExecute(object parameter)
        {
            var tiltShiftBehavior = View.EventRouter.ActiveBehavior as TiltShiftBehavior;
            return tiltShiftBehavior != null && tiltShiftBehavior.TiltShiftStyle == TiltShiftStyle.Paint;
        }

        public override void Execute(object parameter)
        {
            var tiltShiftBehavior = View.EventRouter.ActiveBehavior as TiltShiftBehavior;
            if (tiltShiftBehavior == null) return;
            tiltShiftBehavior.IsErase = !tiltShiftBehavior.IsErase;            
        }
    }
}
