/*
 * Drives one drag gesture on a single element through a shared protocol. OnDrag opens an edit
 * transaction on the first move, named by UndoUnitString, and hands each move to the _OnDrag hook
 * that subclasses override. OnDragEnd runs AllDone and then PopSelf. AllDone stops the
 * SnappingEngine, clears the snap lines on the adorner and commits the transaction. The helpers
 * round values before writing them to the element, so that stored geometry stays on the
 * RoundingHelper grid.
 */
using Calretec.Engine.Tools;
using System.Windows;
using System.Windows.Media;


namespace Calretec.Engine.Tools.Behaviors
{
    public class TransformTask: ToolBehavior
    {
        /// <summary>
        /// Which edges of the element the gesture acts on; read through TestFlags and
        /// GetAnchorPoint.
        /// </summary>
        private EdgeFlags _edgeFlags;
        private SnappingEngine _snappingEngine;
        private IAldeTroElement _editingElement;
        private IAldeTroBehavior _watermarkBehavior;

        public TransformTask(IAldeTroBehavior ctx,
            IAldeTroElement editingElement, SnappingEngine engine)
            : base(ctx.ToolBehaviorContext)
        {
            WatermarkBehavior = ctx;
            EditingElement = editingElement;
            SnappingEngine = engine;
        }

        public SnappingEngine SnappingEngine
        {
            get { return _snappingEngine; }
            set { _snappingEngine = value; }
        }

        public IAldeTroElement EditingElement
        {
            get { return _editingElement; }
            set { _editingElement = value; }
        }

        /// <summary>
        /// True when any of the given bits are set, not all of them; for example, testing Left|Top
        /// succeeds with only Left stored.
        /// </summary>
        public bool TestFlags(EdgeFlags flagsToTest)
        {
            return (_edgeFlags & flagsToTest) != 0;
        }

        public EdgeFlags EdgeFlags
        {
            get { return _edgeFlags; }
            set { _edgeFlags = value; }
        }

        public IAldeTroBehavior WatermarkBehavior
        {
            get { return _watermarkBehavior; }
            set { _watermarkBehavior = value; }
        }

        /// <summary>
        /// Starts from the centre of Bounds and moves each axis to the flagged edge; Left wins over
        /// Right and Top over Bottom. For example, bounds at (10,20) sized 100x50 give the centre
        /// (60,45), and Left|Bottom gives (10,70).
        /// </summary>
        protected Point GetAnchorPoint(EdgeFlags edgeFlags)
        {
            Rect rect = EditingElement.Bounds;
            Point anchorPoint = new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2);

            if ((edgeFlags & EdgeFlags.Left) != 0)
            {
                anchorPoint.X = rect.Left;
            }
            else if ((edgeFlags & EdgeFlags.Right) != 0)
            {
                anchorPoint.X = rect.Right;
            }

            if ((edgeFlags & EdgeFlags.Top) != 0)
            {
                anchorPoint.Y = rect.Top;
            }
            else if ((edgeFlags & EdgeFlags.Bottom) != 0)
            {
                anchorPoint.Y = rect.Bottom;
            }

            return anchorPoint;
        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            // EnsureEditTransaction also ignores repeat calls, so every move after the first adds
            // to the same single undo step.
            if (!IsEditTransactionOpen)
            {
                EnsureEditTransaction(UndoUnitString);
            }
            _OnDrag(dragStartPosition, dragCurrentPosition);

            return true;
        }

        /// <summary>
        /// Subclass hook for each drag move; runs inside the open transaction, and its return value
        /// is not used, since OnDrag always reports the drag as handled.
        /// </summary>
        protected virtual void _OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        { }

        /// <summary>
        /// Description given to the edit transaction; empty unless a subclass overrides it.
        /// </summary>
        public virtual string UndoUnitString
        {
            get { return string.Empty; }
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            // Snapping is stopped and the edits committed before PopSelf, so the transaction is
            // closed before this task is popped.
            AllDone();
            PopSelf();
            return true;
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            // Goes straight to PopSelf without AllDone, so a click commits no transaction and
            // leaves the snapping state untouched.
            PopSelf();
            return true;
        }

        /// <summary>
        /// All components are rounded first, but the element only receives those selected by flags,
        /// so the other properties keep their current values.
        /// </summary>
        protected void UpdateElementTransform(IAldeTroElement element, CompositeTransform transform, TransformFlags flags)
        {
            double scaleX = RoundingHelper.RoundScale(transform.ScaleX);
            double scaleY = RoundingHelper.RoundScale(transform.ScaleY);
            double translateX = RoundingHelper.RoundLength(transform.TranslateX);
            double translateY = RoundingHelper.RoundLength(transform.TranslateY);
            double skewX = RoundingHelper.RoundLength(transform.SkewX);
            double skewY = RoundingHelper.RoundLength(transform.SkewY);
            double angle = RoundingHelper.RoundAngle(transform.Rotation);

            if (0 != (flags & TransformFlags.ScaleX))
            {
                element.ScaleX = scaleX;
            }

            if (0 != (flags & TransformFlags.ScaleY))
            {
                element.ScaleY = scaleY;
            }

            if (0 != (flags & TransformFlags.TranslateX))
            {
                element.TranslateX = translateX;
            }

            if (0 != (flags & TransformFlags.TranslateY))
            {
                element.TranslateY = translateY;
            }

            if (0 != (flags & TransformFlags.Rotation))
            {
                element.Angle = angle;
            }
        }

        /// <summary>
        /// A dimension is written only when its flag is set and the rounded value is not close to
        /// the current one, which avoids redundant property changes.
        /// </summary>
        protected void SetRect(IAldeTroElement element, Rect rect, LayoutFlags flags)
        {
            double width = RoundingHelper.RoundLength(rect.Width);
            double height = RoundingHelper.RoundLength(rect.Height);

            if ((0 != (flags & LayoutFlags.Width)) && !DoubleExtensions.IsClose(width, element.Width))
            {
                element.Width = width;
            }

            if ((0 != (flags & LayoutFlags.Height)) && !DoubleExtensions.IsClose(height, element.Height))
            {
                element.Height = height;
            }
        }

        protected virtual void AllDone()
        {
            // The snap lines are cleared only when snapping was started, and Rect.Empty with null
            // removes them from the adorner.
            if (SnappingEngine.IsStarted)
            {
                SnappingEngine.Stop();
                ActiveView.WatermarkAdorner.UpdateSnapLines(Rect.Empty, null);
            }

            CommitEditTransaction();
        }
    }
}
