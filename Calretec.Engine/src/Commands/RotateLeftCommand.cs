/*
 * Turns the image the other way by reusing all of RotateRightCommand's logic, with an angle of 270
 * and its own undo label.
 */
using Calretec.Engine.ViewModels;

namespace Calretec.Engine.Commands
{
    public class RotateLeftCommand : RotateRightCommand
    {
        public RotateLeftCommand(EngineViewModel vm)
            : base(vm)
        {
        }

        protected override string UndoDescription
        {
            get
            {
                return "RotateLeft";
            }
        }

        protected override int Angle
        {
            get
            {
                // Adding 270 and then taking % 360 equals subtracting 90; for example, 90 becomes
                // 0.
                return 270;
            }
        }

        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter);
        }
    }
}
