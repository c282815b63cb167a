/*
 * Moves the edited element by dragging, with snapping, a Shift constraint that keeps one axis and
 * an Alt hold that pauses updates. Button-down stores the start point, the element's translation
 * and its bounds in its parent. Each drag move then works out the whole offset from those stored
 * values, not step by step, and applies it only when it changes. A click without a drag changes
 * the selection instead: a double-click starts editing a text box, and a click while _nCyclesDown
 * is positive moves on to an element further down in the stack under the pointer.
 */
using Calretec.Engine.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;


namespace Calretec.Engine.Tools.Behaviors
{
    public class TranslateTask: TransformTask
    {
        private Point _startPoint;
        private Point _endPoint;
        /// <summary>
        /// Shift state read on each drag move; it decides whether BuildAndExecuteTransform keeps
        /// only the dominant axis.
        /// </summary>
        private bool _shiftDownOnLastDrag;
        private Vector _originalTranslation;
        /// <summary>
        /// Last offset actually applied; comparing against it skips repeated writes when the
        /// pointer or the snap result has not changed the outcome.
        /// </summary>
        private Vector _lastDelta;
        private Rect _originalBoundsInParent;
        private Vector _translationOnLastDrag;
        internal int _nCyclesDown = 0;


        public TranslateTask(IAldeTroBehavior ctx, IAldeTroElement vm, SnappingEngine engine)
            : base(ctx, vm, engine)
        {}

        protected virtual void Initialize()
        { }

        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            _startPoint = pointerPosition;
            _lastDelta = new Vector(0, 0);
            // These values are read before Initialize runs, so subclasses see the state as it was
            // at button-down.
            _originalTranslation = new Vector(EditingElement.TranslateX, EditingElement.TranslateY);
            _translationOnLastDrag = _originalTranslation;
            _originalBoundsInParent = EditingElement.BoundsInParent;
            Initialize();
            return true;
        }

        protected override void _OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            _endPoint = dragCurrentPosition;
            _shiftDownOnLastDrag = IsShiftDown;
            BuildAndExecuteTransform();
        }

        /// <summary>
        /// Keeps the larger component and zeroes the other; a tie zeroes X. For example, (30,-10)
        /// gives (30,0) and (5,5) gives (0,5).
        /// </summary>
        private Vector ModifyVectorForShift(Vector v)
        {
            Vector modifiedV = v;
            if (Math.Abs(v.X) > Math.Abs(v.Y))
            {
                modifiedV.Y = 0;
            }
            else
            {
                modifiedV.X = 0;
            }
            return modifiedV;
        }

        private void BuildAndExecuteTransform()
        {
            // Offset from the button-down point, not from the previous move. For example, start
            // (100,100) and current (130,108) give (30,8).
            Vector delta = _endPoint - _startPoint;

            // check if snapping should be engaged
            if (!SnappingEngine.IsStarted)
            {
                SnappingEngine.Start(WatermarkBehavior, EditingElement, null);
            }
            // Snapping tests the original bounds moved by the raw offset; the adjustment returned
            // is added to the offset, and the Shift constraint is applied after snapping. For
            // example, a snap of (-2,0) turns (30,8) into (28,8), and with Shift held that becomes
            // (28,0).
            Rect EditingElementBoundsInParent = _originalBoundsInParent;
            EditingElementBoundsInParent.Offset(delta);
            Vector snapAdjust = SnappingEngine.SnapRect(EditingElementBoundsInParent, EdgeFlags.All);
            Vector modifiedDelta = delta + snapAdjust;

            if (_shiftDownOnLastDrag)
            {
                modifiedDelta = ModifyVectorForShift(modifiedDelta);
            }
            
            // While Alt is held nothing is applied and _lastDelta stays unchanged, so the next
            // move without Alt is compared against the last offset that was applied.
            if (modifiedDelta != _lastDelta && !IsAltDown)
            {
                ApplyTranslation(modifiedDelta);
                _lastDelta = modifiedDelta;
            }
        }

        protected virtual void ApplyTranslation(Vector delta)
        {
            // Adds the offset to the translation stored at button-down, so the result is absolute
            // and errors from repeated moves do not add up.
            UpdateElementTransform(EditingElement, new CompositeTransform
            {
                TranslateX = _originalTranslation.X + delta.X,
                TranslateY = _originalTranslation.Y + delta.Y
            }, TransformFlags.Translate);
        }

        public override string UndoUnitString
        {
            get
            {
                return "transform";
            }
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            // On a double-click, the hit text box becomes both selected and the editing item,
            // unless it is already editing.
            if (clickCount == 2)
            {
                TextBoxInfoViewModel elem = WatermarkBehavior.GetSelectableElementAtPoint(pointerPosition) as TextBoxInfoViewModel;

                if (elem != null && !elem.IsEditing)
                {
                    WatermarkBehavior.SelectedItem = elem;
                    WatermarkBehavior.EditingItem = elem;
                }
            }
            else
            {
                if (_nCyclesDown > 0 && WatermarkBehavior.SelectedItem != null)
                {
                    List<IAldeTroElement> elements = WatermarkBehavior.GetElementsAtPoint(pointerPosition);
                    if (elements != null && elements.Count >= 2)
                    {
                        List<IAldeTroElement> exclusions = new List<IAldeTroElement>();
                        // Skips the first rank hits, counted modulo the number of hits. For
                        // example, with 3 elements and _nCyclesDown 4, rank is 1 and elements[0]
                        // is excluded; when rank is 0, nothing is excluded.
                        int rank = _nCyclesDown % elements.Count;
                        for (int i = 0; i < rank; i++)
                        {
                            if (i < elements.Count)
                            {
                                exclusions.Add(elements[i]);
                            }                            
                        }

                        WatermarkBehavior.SelectedItem = WatermarkBehavior.GetSelectableElementAtPoint(pointerPosition, true, exclusions);
                    }
                }
                else
                {
                    IAldeTroElement elem = WatermarkBehavior.GetSelectableElementAtPoint(pointerPosition);

                    // A click on empty space keeps the current selection.
                    if (WatermarkBehavior.SelectedItem != elem && elem != null)
                    {
                        WatermarkBehavior.SelectedItem = elem;
                    }
                }
            }

            return base.OnClickEnd(pointerPosition, clickCount);
        }        
    }
}
