using System;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// Drags an edge or corner of the editing element (chosen by EdgeFlags) and scales it about the
    /// opposite edge or corner, which stays in place. Shift keeps the proportions on a corner drag.
    /// Subclasses decide how a scale is applied (ResizeTask turns it into a new size).
    /// </summary>
    public class ScaleTask : TransformTask
    {
        private Matrix _startInverse;
        private Point _anchor;

        public ScaleTask(IAldeTroBehavior toolBehavior, IAldeTroElement vm, SnappingEngine engine)
            : base(toolBehavior, vm, engine)
        {
        }

        /// <summary>The element's bounds when the button went down.</summary>
        public Rect StartBounds { get; private set; }

        /// <summary>The centre of StartBounds.</summary>
        public Point StartCenter { get; private set; }

        public Point StartPointerPosition { get; private set; }

        public Point CurrentPointerPosition { get; private set; }

        /// <summary>A copy of the element's transform when the button went down.</summary>
        public CompositeTransform StartTransform { get; private set; }

        protected virtual void Initialize()
        {
            StartBounds = EditingElement.Bounds;
            StartCenter = new Point(StartBounds.X + StartBounds.Width / 2, StartBounds.Y + StartBounds.Height / 2);
            StartTransform = EditingElement.RenderTransform.Clone();

            _startInverse = EditingElement.GetEffectiveRenderTransform();
            _startInverse.Invert();

            // The fixed point is the edge or corner opposite the dragged one.
            EdgeFlags opposite = EdgeFlags.None;
            if (TestFlags(EdgeFlags.Left)) opposite |= EdgeFlags.Right;
            if (TestFlags(EdgeFlags.Right)) opposite |= EdgeFlags.Left;
            if (TestFlags(EdgeFlags.Top)) opposite |= EdgeFlags.Bottom;
            if (TestFlags(EdgeFlags.Bottom)) opposite |= EdgeFlags.Top;
            _anchor = GetAnchorPoint(opposite);
        }

        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            StartPointerPosition = pointerPosition;
            CurrentPointerPosition = pointerPosition;
            Initialize();
            return true;
        }

        protected override void _OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            CurrentPointerPosition = dragCurrentPosition;

            // Both pointer positions are taken into the element's own (untransformed) space, where
            // the scale is the ratio of their distances from the fixed point on each dragged axis.
            Vector from = _startInverse.Transform(StartPointerPosition) - _anchor;
            Vector to = _startInverse.Transform(CurrentPointerPosition) - _anchor;

            var scale = new Vector(1, 1);
            if (TestFlags(EdgeFlags.LeftOrRight) && Math.Abs(from.X) > 1e-6)
                scale.X = to.X / from.X;
            if (TestFlags(EdgeFlags.TopOrBottom) && Math.Abs(from.Y) > 1e-6)
                scale.Y = to.Y / from.Y;

            if (IsShiftDown && TestFlags(EdgeFlags.LeftOrRight) && TestFlags(EdgeFlags.TopOrBottom))
            {
                double uniform = Math.Max(Math.Abs(scale.X), Math.Abs(scale.Y));
                scale = new Vector(Math.Sign(scale.X) * uniform, Math.Sign(scale.Y) * uniform);
            }

            ApplyScale(scale, _anchor);
        }

        /// <summary>
        /// Applies the scale about the fixed point center; the base scales the element's
        /// transform.
        /// </summary>
        protected virtual void ApplyScale(Vector scale, Point center)
        {
            var transform = StartTransform.Clone();
            TransformHelper.ApplyScale(transform, scale, StartCenter, center);
            UpdateElementTransform(EditingElement, transform, TransformFlags.ScaleX | TransformFlags.ScaleY | TransformFlags.TranslateX | TransformFlags.TranslateY);
        }

        public override string UndoUnitString => "Scale";
    }
}
