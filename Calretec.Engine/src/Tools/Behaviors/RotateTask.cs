/*
 * Rotates an element around its render-transform origin by following the pointer's angle about
 * that point. OnButtonDown records the pivot, the starting pointer angle and the element's angle.
 * Each drag adds the change in pointer angle to UnsnappedAngle, and UpdateRotation applies a
 * snapped or unsnapped result. OnKey reapplies the rotation when the Shift state changes, so
 * snapping switches on or off without moving the pointer.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Calretec.Controls;

namespace Calretec.Engine.Tools.Behaviors
{
    public class RotateTask : TransformTask
    {
        public RotateTask(IAldeTroBehavior toolContext, IAldeTroElement vm, SnappingEngine engine) : base(toolContext, vm, engine)
        {
        }

        double _previousAngle;
        Point _center;
        bool _isShiftDown;
        double _resolutionFactor = 1.0D;

        public double UnsnappedAngle { get; set; }

        private static readonly double SnappedAngleStep = 15D;
        private double PointToAngle(Point position)
        {
            // Atan2 converted to degrees and scaled by _resolutionFactor, which OnButtonDown
            // resets to 1.
            return _resolutionFactor * (Math.Atan2(position.Y - _center.Y, position.X - _center.X)).ToDegrees();
        }

        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            _resolutionFactor = 1.0D;
            
            _center = EditingElement.GetEffectiveRenderTransform().Transform(EditingElement.GetRenderTransformOriginInElementCoordinates());
            _previousAngle = PointToAngle(pointerPosition);
            UnsnappedAngle = EditingElement.Angle;
            _isShiftDown = ShouldSnapAngle;

            Initialize();

            return true;
        }

        protected override void _OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            var angle = PointToAngle(dragCurrentPosition);
            var delta = angle - _previousAngle;
            _previousAngle = angle;

            // Unwraps the jump at ±180: previous 170 and now -170 give a raw -340, plus 360 is 20,
            // so crossing the boundary doesn't add a full turn.
            if (delta > 180.0)
            {
                delta -= 360;
            }
            else if (delta < -180.0)
            {
                delta += 360;
            }

            // Accumulating the unsnapped value means small moves aren't swallowed by snapping, and
            // whole turns are kept.
            UnsnappedAngle += delta;

            UpdateRotation();
        }

        private void UpdateRotation()
        {
            var a = UnsnappedAngle;
            if (_isShiftDown)
            {
                a = Snap360(UnsnappedAngle, SnappedAngleStep);
            }
            else if (Math.Abs(Snap360(UnsnappedAngle, 90d) - UnsnappedAngle) < 1d)
            {
                a = Snap360(UnsnappedAngle, 90d);
            }

            ApplyRotation(RoundingHelper.RoundAngle(a));
        }

        private double Snap360(double angle, double snapStep)
        {
            // Math.Round rounds midpoints to even by default, so with a step of 15, 7.5 becomes 0
            // and 22.5 becomes 30.
            return snapStep * Math.Round(angle / snapStep);
        }

        protected virtual void ApplyRotation(double angle)
        {
            UpdateElementTransform(EditingElement, new CompositeTransform() { Rotation = angle }, TransformFlags.Rotation);
        }

        protected override bool OnKey(Key key, bool isDown)
        {
            var newShift = ShouldSnapAngle;
            if (_isShiftDown != newShift)
            {
                _isShiftDown = newShift;
                UpdateRotation();
            }

            return true;
        }

        protected bool ShouldSnapAngle => IsShiftDown;

        protected virtual void Initialize()
        {
        }

        public override string UndoUnitString => "Rotate";
    }
}
