/*
 * Runs a photo montage editor on a design surface: it keeps an ordered list of montage elements
 * (Masks) over a chosen backdrop image, turns pointer input into crop, resize, move, rotate,
 * text-edit, select or create actions, and renders the result to a bitmap. A press goes through
 * OnButtonDown, which classifies it with GetAction. For resize, move and rotate presses it opens a
 * settings-change scope and pushes a task. OnDrag, OnDragEnd and OnClickEnd then update the
 * element or the crop rectangle and close the scope. OnAttach and OnDetach set up and tear down
 * the undo service, the view model subscription and the rendered images. Montage edit transactions
 * are tracked on a private stack with a nesting counter, and crop and text coordinates convert
 * between relative 0..1 values and pixels of the selected backdrop.
 */
using Editor.DesignSurface.Tools;
using Calretec.Controls;
using Calretec.Controls.Commands;
using Calretec.Core;
using Calretec.Core.Undo;
using Calretec.Engine.Models;
using Calretec.Engine.Properties;
using Calretec.Imaging;
using Calretec.Imaging.Extensions;
using Calretec.Imaging.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Engine.Tools.Behaviors
{
    public partial class PhotoMontageBehavior :
        MaskBaseBehavior<
            MontageElementInfo,
            MontageElementInfoViewModel,
            PhotoMontageSettings>,
        IAldeTroBehavior,
        ISceneEditTransactionFactory
    {
        /// <summary>
        /// Crop rectangle in backdrop pixels, captured on a press that hits a crop handle; OnDrag
        /// derives every new crop from this snapshot plus the total drag vector, so small per-event
        /// deltas never accumulate rounding or clamping errors.
        /// </summary>
        Rect _cropSnapRect;
        /// <summary>
        /// Position of the previous press; a new press within 3 units of it counts as a repeat in
        /// _dragCount, which is handed to each TranslateTask as _nCyclesDown.
        /// </summary>
        Point _dragSnappedPoint;
        Int32 _dragCount;

        /// <summary>
        /// One snapping engine shared by every resize, translate and rotate task this behavior
        /// pushes.
        /// </summary>
        internal SnappingEngine _snappingEngine;
        /// <summary>
        /// Handle sets used by GetAction: _moveHandle is tested against the selected element's
        /// bounds and render transform, _cropHandle against CropRect; a hit returns the Action
        /// value the handle was registered with.
        /// </summary>
        HandleHelper _moveHandle;
        HandleHelper _cropHandle;

        /// <summary>
        /// _currentDraggedMev holds the element created by the first drag step of a CreateShape
        /// gesture and is cleared in OnDragEnd, so the next gesture creates a new element.
        /// </summary>
        Action _currentAction;
        MontageElementInfoViewModel _currentDraggedMev;

        public PhotoMontageBehavior(ToolBehaviorContext toolContext) : base(toolContext)
        {
            _snappingEngine = new SnappingEngine();
            _cropHandle = new HandleHelper();
            // Crop handles are placed in unit coordinates of CropRect: four corner points plus
            // four edges given as line segments between two corners, so a press anywhere along an
            // edge grabs that edge.
            _cropHandle.AddPointHandle(Action.CropTopLeft, new Point(0, 0), new Vector(-1, -1));
            _cropHandle.AddPointHandle(Action.CropTopRight, new Point(1, 0), new Vector(1, -1));
            _cropHandle.AddPointHandle(Action.CropBottomLeft, new Point(0, 1), new Vector(-1, 1));
            _cropHandle.AddPointHandle(Action.CropBottomRight, new Point(1, 1), new Vector(1, 1));
            _cropHandle.AddLineHandle(Action.CropTop, new Point(0, 0), new Point(1, 0), new Vector(0, -1));
            _cropHandle.AddLineHandle(Action.CropLeft, new Point(0, 0), new Point(0, 1), new Vector(-1, 0));
            _cropHandle.AddLineHandle(Action.CropRight, new Point(1, 0), new Point(1, 1), new Vector(1, 0));
            _cropHandle.AddLineHandle(Action.CropBottom, new Point(0, 1), new Point(1, 1), new Vector(0, 1));

            // Corner and edge-midpoint points resize, the Rotate point sits at the right-middle
            // position, and the four edge lines plus the whole unit area all map to Move, so a
            // press on the body of the selected element starts a translate.
            _moveHandle = new HandleHelper();
            _moveHandle.AddPointHandle(Action.MoveTopLeft, new Point(0, 0), new Vector(-1, -1), 4.5, 11);
            _moveHandle.AddPointHandle(Action.MoveTopRight, new Point(1, 0), new Vector(1, -1), 4.5, 11);
            _moveHandle.AddPointHandle(Action.MoveBottomLeft, new Point(0, 1), new Vector(-1, 1), 4.5, 11);
            _moveHandle.AddPointHandle(Action.MoveBottomRight, new Point(1, 1), new Vector(1, 1), 4.5, 11);
            _moveHandle.AddPointHandle(Action.MoveTop, new Point(.5, 0), new Vector(0, -1), 4.5, 11);
            _moveHandle.AddPointHandle(Action.MoveBottom, new Point(.5, 1), new Vector(0, 1), 4.5, 11);
            _moveHandle.AddPointHandle(Action.MoveLeft, new Point(0, .5), new Vector(0, -1), 4.5, 11);
            _moveHandle.AddPointHandle(Action.MoveRight, new Point(1, .5), new Vector(0, 1), 4.5, 11);
            _moveHandle.AddPointHandle(Action.Rotate, new Point(1, .5), new Vector(1, 0), 30, 14);
            _moveHandle.AddLineHandle(Action.Move, new Point(0, 0), new Point(1, 0), new Vector(0, -1));
            _moveHandle.AddLineHandle(Action.Move, new Point(0, 0), new Point(0, 1), new Vector(-1, 0));
            _moveHandle.AddLineHandle(Action.Move, new Point(1, 0), new Point(1, 1), new Vector(1, 0));
            _moveHandle.AddLineHandle(Action.Move, new Point(0, 1), new Point(1, 1), new Vector(0, 1));
            _moveHandle.AddAreaHandle(Action.Move, new Rect(0, 0, 1, 1));

            // The two forward commands share CanBringForward and the two backward commands share
            // CanSendBackward, so each pair is enabled exactly while the selected item is not
            // already at that end of Masks.
            BringToFrontCommand = new RelayCommandOld(OnBringToFront, CanBringForward);
            BringForwardCommand = new RelayCommandOld(OnBringForward, CanBringForward);
            SendBackwardCommand = new RelayCommandOld(OnSendBackward, CanSendBackward);
            SendToBackCommand = new RelayCommandOld(OnSendToBack, CanSendBackward);
            DeleteBackdropCommand = new RelayCommandOld(OnDeleteBackdrop, CanDeleteBackdrop);
            EditCommand = new RelayCommandOld(OnEdit, CanEdit);

            // The filter string for the file picker and the extension regex used by
            // IsAcceptableImageFile come from one call, which keeps what the dialog offers and
            // what the code accepts in step.
            ImageFileFilter = FilterHelperEx.GetCodecBasedImageFileFilter(false, out Regex r, false);
            ImageExtensionRegex = r;
        }

        /// <summary>
        /// Open montage edit transactions paired with their type; CreateEditTransaction pushes onto
        /// it and the completed and canceled callbacks pop the top entry.
        /// </summary>
        private readonly Stack<KeyValuePair<MontageEditTransaction, SceneEditTransactionType>> _montageEditTransactions =
            new Stack<KeyValuePair<MontageEditTransaction, SceneEditTransactionType>>();

        protected override bool CanDuplicate(object parameter) => this.SelectedItem != null;

        /// <summary>
        /// Clones an element by creating a new one of the same shape type through OnCreate, reading
        /// it back as the last entry of Masks, and copying geometry, angle, data and opacity; falls
        /// back to SelectedItem when the parameter is not a view model, and the copy ends up on top
        /// of the z-order at the same position.
        /// </summary>
        protected override void OnDuplicate(object parameter)
        {
            MontageElementInfoViewModel masterElement = parameter as MontageElementInfoViewModel ?? this.SelectedItem;

            this.OnCreate(masterElement.ShapeType);

            MontageElementInfoViewModel mev = this.Masks.Last();
            mev.ScaleX = masterElement.ScaleX;
            mev.ScaleY = masterElement.ScaleY;
            mev.TranslateX = masterElement.TranslateX;
            mev.TranslateY = masterElement.TranslateY;
            mev.Width = masterElement.Width;
            mev.Height = masterElement.Height;
            mev.Angle = masterElement.Angle;
            mev.Data = masterElement.Data;
            mev.Opacity = masterElement.Opacity;
        }

        /// <summary>
        /// Keeps at least one Foreground element: with Masks holding one foreground and two text
        /// elements, deleting the foreground returns false, while deleting either text element
        /// returns true.
        /// </summary>
        protected override bool CanDelete(object parameter)
        {
            if(!base.CanDelete(parameter))
                return false;

            var mev = parameter as MontageElementInfoViewModel ?? this.SelectedItem;

            if(mev.ShapeType == ShapeType.Foreground)
                return this.Masks.Count(m => m.ShapeType == ShapeType.Foreground) > 1;
            return true;
        }

        /// <summary>
        /// Gets the <see cref="RelayCommandOld"/> used to apply the Bring To Front
        /// request.
        /// </summary>
        public RelayCommandOld BringToFrontCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="RelayCommandOld"/> used to apply the Bring Forward
        /// request.
        /// </summary>
        public RelayCommandOld BringForwardCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="RelayCommandOld"/> used to apply the Send Backward
        /// request.
        /// </summary>
        public RelayCommandOld SendBackwardCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="RelayCommandOld"/> used to apply the Send To Back request.
        /// </summary>
        public RelayCommandOld SendToBackCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="RelayCommandOld"/> used to edit the selected item.
        /// </summary>
        public RelayCommandOld EditCommand { get; private set; }

        /// <summary>
        /// Gets the <see cref="RelayCommandOld"/> used to delete the
        /// backdrop.
        /// </summary>
        public RelayCommandOld DeleteBackdropCommand { get; private set; }

        /// <summary>
        /// Masks order is the z-order: Render adds elements to its canvas in list order and the
        /// hit-test helpers walk the list in reverse, so the last index is on top; bringing to
        /// front moves the item to the last index.
        /// </summary>
        private void OnBringToFront(object parameter)
        {
            this.Masks.Move(this.Masks.IndexOf(this.SelectedItem), this.Masks.Count - 1);
        }
        /// <summary>
        /// Moves the item one step up; CanBringForward guarantees idx + 1 is still a valid index.
        /// </summary>
        private void OnBringForward(object parameter)
        {
            int idx = this.Masks.IndexOf(this.SelectedItem);
            this.Masks.Move(idx, idx + 1);
        }
        /// <summary>
        /// Moves the item one step down; CanSendBackward guarantees idx is at least 1.
        /// </summary>
        private void OnSendBackward(object parameter)
        {
            int idx = this.Masks.IndexOf(this.SelectedItem);
            this.Masks.Move(idx, idx - 1);
        }
        private void OnSendToBack(object parameter)
        {
            this.Masks.Move(this.Masks.IndexOf(this.SelectedItem), 0);
        }
        private Boolean CanBringForward(object parameter)
        {
            return this.SelectedItem != null && this.Masks.IndexOf(this.SelectedItem) < this.Masks.Count - 1;
        }
        private Boolean CanSendBackward(object parameter)
        {
            return this.SelectedItem != null && this.Masks.IndexOf(this.SelectedItem) > 0;
        }
        /// <summary>
        /// Makes the selected element the one being edited; the EditingItem setter moves the
        /// IsEditing flag onto it.
        /// </summary>
        private void OnEdit(object parameter)
        {
            this.EditingItem = this.SelectedItem;
        }
        /// <summary>
        /// Enabled only when something is selected and it is not already the editing item.
        /// </summary>
        private Boolean CanEdit(object parameter)
        {
            return this.EditingItem != this.SelectedItem && this.SelectedItem != null;
        }
        /// <summary>
        /// Gets a selectable <see cref="IAldeTroElement"/> at the specified point.
        /// </summary>
        public IAldeTroElement GetSelectableElementAtPoint(Point pointerPosition, Boolean selectedOnly, IList<IAldeTroElement> ignoredElements = null)
        {
            // Walks Masks from last to first so the topmost element under the pointer wins,
            // skipping ignored elements; any positive HitTest result counts. With selectedOnly
            // set, a hit is returned only while some element is selected.
            if(selectedOnly)
            {
                foreach(var mev in this.Masks.Reverse())
                {
                    if(ignoredElements != null && ignoredElements.Contains(mev))
                        continue;
                    if(this.SelectedItem != null)
                    {
                        if(mev.HitTest(pointerPosition) > 0)
                            return mev;
                    }
                }
            } else
            {
                foreach(var mev in this.Masks.Reverse())
                {
                    if(ignoredElements != null && ignoredElements.Contains(mev))
                        continue;
                    if(mev.HitTest(pointerPosition) > 0)
                        return mev;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every element under the pointer, topmost first; unlike
        /// GetSelectableElementAtPoint it takes no ignore list.
        /// </summary>
        public List<IAldeTroElement> GetElementsAtPoint(Point pointerPosition)
        {
            var objs = new List<IAldeTroElement>();
            foreach(var mev in this.Masks.Reverse())
            {
                if(mev.HitTest(pointerPosition) > 0)
                    objs.Add(mev);
            }
            return objs;
        }

        /// <summary>
        /// Gets all <see cref="IAldeTroElement"/> items.
        /// </summary>
        public IList<IAldeTroElement> GetElements()
        {
            // Returns all elements in z-order, bottom first.
            return this.Masks.Select(m => m as IAldeTroElement).ToList();
        }

        /// <summary>
        /// When the deleted backdrop is the current one, the selection first moves to the first
        /// non-placeholder backdrop, which runs the SelectedBackdrop setter and loads that image
        /// before the item is removed; Enumerable.First throws if no such backdrop exists.
        /// </summary>
        protected void OnDeleteBackdrop(Object parameter)
        {
            var backdrop = (Backdrop)parameter;

            if(backdrop == this.SelectedBackdrop)
            {
                this.SelectedBackdrop = BackdropSource.Backdrops.First(b => !b.IsNewPlaceholder);
            }

            BackdropSource.DeleteItem(backdrop);
        }
        /// <summary>
        /// Only backdrops added by the user can be deleted.
        /// </summary>
        protected Boolean CanDeleteBackdrop(Object parameter)
        {
            return parameter is Backdrop && ((Backdrop)parameter).IsUser;
        }

        /// <summary>
        /// CropRect is reported in pixels derived from the backdrop size, so a view model size
        /// change re-raises both properties to make bindings re-read them.
        /// </summary>
        private void OnActiveViewModelSizeChanged(Object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(this.SelectedBackdrop), nameof(this.CropRect));
        }

        /// <summary>
        /// The undo service must exist before base.OnAttach runs. The background URL, the backdrop
        /// and a default element are all set up inside one settings-change scope, and the
        /// background and foreground images are computed only after that scope closes.
        /// </summary>
        protected override void OnAttach()
        {
            this.MontageUndoService = new UndoService();
            this.ActiveViewModel.SizeChanged += OnActiveViewModelSizeChanged;
            this.Settings.IsEditing = true;
            base.OnAttach();

            this.ActiveViewModel.BeginSettingsChanges(StringTable.Action_NewPhotoMontage);
            // An empty background setting defaults to the first backdrop's URL, so
            // IsCurrentBackground below can match something.
            if(String.IsNullOrEmpty(this.Settings.Background))
            {
                this.Settings.Background = BackdropSource.Backdrops.First().Url;
            }
            // Assigns the field rather than the property, so the setter's file checks, picker
            // dialog and background recomputation are skipped; First throws if no backdrop's Url
            // equals Settings.Background.
            this._selectedBackdrop = BackdropSource.Backdrops.First(IsCurrentBackground);
            this.RaisePropertyChanged(nameof(this.SelectedBackdrop));

            //create destination element if none are present.
            if(this.Masks.Count == 0)
            {
                // A montage starts with one Foreground element when none exists, which also
                // satisfies the CanDelete rule that one must remain.
                this.OnCreate(ShapeType.Foreground);

                var mev = this.Masks.Last();
                mev.Model.Width = 1;
                mev.Model.Height = 1;
                this.Select(mev);
            }

            this.ActiveViewModel.EndSettingsChanges();
            this.ActiveView.IsPhotoMontageAdornerVisible = true;
            this.ActiveViewModel.ComputeBackgroundImage();
            this.ActiveViewModel.ComputeForegroundImage();
            this.ActiveDocument.IsInPhotomontage = true;
        }

        /// <summary>
        /// Reverses OnAttach: unsubscribes, clears the editing flag, backdrop and clipart
        /// selections, disposes and clears the background and foreground images held by the
        /// rendering engine, and drops the undo service before base.OnDetach.
        /// </summary>
        protected override void OnDetach()
        {
            this.ActiveViewModel.SizeChanged -= OnActiveViewModelSizeChanged;
            this.Settings.IsEditing = false;
            this._selectedBackdrop = null;
            this.SelectedClipart = null;
            this.RaisePropertyChanged(nameof(this.SelectedBackdrop));

            // The direct casts require the rendering engine to be a RenderingEngineCutter8 holding
            // CustomBitmap images and throw InvalidCastException otherwise; the null-conditional
            // only covers an image that is already null.
            this.ActiveView.IsPhotoMontageAdornerVisible = false;
            ((CustomBitmap)((RenderingEngineCutter8)this.ActiveViewModel.RenderingEngine).BackgroundImage)?.Dispose();
            ((RenderingEngineCutter8)this.ActiveViewModel.RenderingEngine).BackgroundImage = null;
            ((CustomBitmap)((RenderingEngineCutter8)this.ActiveViewModel.RenderingEngine).ForegroundImage)?.Dispose();
            ((RenderingEngineCutter8)this.ActiveViewModel.RenderingEngine).ForegroundImage = null;
            this.ActiveDocument.IsInPhotomontage = false;

            this.MontageUndoService = null;
            base.OnDetach();
        }

        /// <summary>
        /// A settings-change scope still open when the behavior resumes is ended with the same
        /// arguments OnDragEnd uses for a finished drag, and the action is reset so no stale
        /// gesture continues.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if(this.ActiveViewModel.IsInSettingsChanges)
            {
                this.ActiveViewModel.EndSettingsChanges(true, false);
            }
            this.CurrentAction = Action.None;
        }

        /// <summary>
        /// Raises a change notification only when the value actually differs.
        /// </summary>
        public Action CurrentAction
        {
            get => this._currentAction;
            set
            {
                if(this._currentAction == value)
                    return;
                this._currentAction = value;
                this.RaisePropertyChanged(nameof(this.CurrentAction));
            }
        }

        /// <summary>
        /// Classifies a pointer position in priority order: a HitTest result above 1 on the
        /// selected item means text Edit, then the selected item's move, resize and rotate handles;
        /// with nothing selected, the crop handles. After that, other elements are checked from
        /// index 0 upward, giving Edit for a result above 1 and Select otherwise, and None when
        /// nothing is hit.
        /// </summary>
        private Action GetAction(Point pointerPosition, Int32 clickCount, out MontageElementInfoViewModel item)
        {
            Double hitTolerance = 9 / this.ActiveView.ZoomFactor;

            if(this.SelectedItem != null)
            {
                Boolean isDoubleClick = false;

                if(this.SelectedItem.HitTest(pointerPosition) > 1)
                {
                    item = this.SelectedItem;
                    return Action.Edit;
                }

                // The selected element's bounds and effective render transform place the
                // unit-coordinate handles on the rotated and scaled element; the zoom factor is
                // passed along to the handle hit test.
                Object? handle = this._moveHandle.HitTest(pointerPosition, this.SelectedItem.Bounds, this.SelectedItem.GetEffectiveRenderTransform(), this.ActiveView.Artboard.ZoomFactor);
                if(handle != null && handle is Action action)
                {
                    item = this.SelectedItem;
                    if(isDoubleClick && this.CanDuplicate(null))
                        return Action.Duplicate;
                    return action;
                } else if(isDoubleClick && this.CanDuplicate(null))
                {
                    item = this.SelectedItem;
                    return Action.Duplicate;
                }
            } else
            {
                // Crop handles are tested only when nothing is selected, against CropRect in
                // backdrop pixels with an identity transform.
                Object? handle = this._cropHandle.HitTest(pointerPosition, this.CropRect, Matrix.Identity, this.ActiveView.Artboard.ZoomFactor);
                if(handle != null && handle is Action action)
                {
                    item = this.SelectedItem;
                    return action;
                }
            }
            // Because this loop runs from index 0, where unselected elements overlap, the lowest
            // one in z-order is returned.
            foreach(MontageElementInfoViewModel mev in this.Masks)
            {
                if(mev == this.SelectedItem)
                    continue;
                Int32 hitTest = mev.HitTest(pointerPosition);
                if(hitTest > 0)
                {
                    item = mev;
                    return hitTest > 1 ? Action.Edit : Action.Select;
                }
            }
            item = null;
            return Action.None;
        }

        /// <summary>
        /// Uses only the first dropped object and only when it is a Clipart. The new element is a
        /// square of 100 screen units centered on the drop point: at zoom 2, a drop at (300, 200)
        /// gives width and height 50 and translate (275, 175).
        /// </summary>
        public void CreateFromDrop(IList elements, Point pointerPosition)
        {
            if(elements.Count <= 0 || !(elements[0] is Clipart))
                return;
            this.ActiveViewModel.BeginSettingsChanges(StringTable.Action_CreatePhotoMontageElement);
            this.Select(null);
            this.EditingItem = null;
            this.OnCreate(new object[] { ShapeType.Clipart, (elements[0] as Clipart).Url });

            MontageElementInfoViewModel mev = this.Masks.Last();
            mev.TranslateX = (pointerPosition.X - 50 / ActiveView.ZoomFactor);
            mev.TranslateY = (pointerPosition.Y - 50 / ActiveView.ZoomFactor);
            mev.Width = (100 / ActiveView.ZoomFactor);
            mev.Height = (100 / ActiveView.ZoomFactor);
            this.Select(mev);
            // ShapeType is reset to None after the drop, and the whole creation sits in one
            // settings-change scope.
            this.ShapeType = ShapeType.None;
            this.ActiveViewModel.EndSettingsChanges();
        }

        /// <summary>
        /// Counts repeated presses: two presses at (10, 10) and (11, 12) have a squared distance of
        /// 5, below 9, so _dragCount goes up; a press farther away resets it to 0.
        /// </summary>
        protected override Boolean OnButtonDown(Point pointerPosition, Int32 clickCount)
        {
            if(pointerPosition.DistanceSquared(this._dragSnappedPoint) < 3 * 3)
                this._dragCount++;
            else
                this._dragCount = 0;
            this._dragSnappedPoint = pointerPosition;

            this.PointerPosition = pointerPosition;
            this.CurrentAction = this.GetAction(pointerPosition, clickCount, out MontageElementInfoViewModel item);
            // The range checks rely on the Action numbering: crop handles are the contiguous
            // values 9 to 16, and the snapshot taken here is what OnDrag measures from.
            if(this.CurrentAction >= Action.CropTopLeft && this.CurrentAction <= Action.CropBottomRight)
                this._cropSnapRect = this.CropRect;
            // A CreateShape press clears selection and editing and returns without calling base;
            // the element itself is created on the first drag step.
            if(this.CurrentAction == Action.CreateShape)
            {
                this.Select(null);
                this.EditingItem = null;
                return true;
            }
            // The press is mapped through the inverse of the element's render transform into the
            // element's local space, where a collapsed selection places the text caret;
            // Matrix.Invert throws when the transform is not invertible, for example with a zero
            // scale.
            if(this.CurrentAction == Action.Edit)
            {
                this.Select(this.EditingItem = item);
                Matrix mi = item.GetEffectiveRenderTransform();
                mi.Invert();
                TextPointer textPointer = item.RichTextBox.GetPositionFromPoint(mi.Transform(pointerPosition), true);
                this.EditingItem.RichTextBox.Selection.Select(textPointer, textPointer);

                return true;
            }

            // Select becomes Move, so one press on an unselected element both selects it and
            // starts dragging it.
            if(this.CurrentAction == Action.Select)
            {
                this.Select(item);
                this.CurrentAction = Action.Move;
            } else if(this.CurrentAction == Action.Duplicate)
            {
                // A duplicate is made inside its own settings-change scope and then dragged as a
                // Move; OnDragEnd or OnResume closes that scope.
                this.ActiveViewModel.BeginSettingsChanges(StringTable.Action_DuplicatePhotoMontageElement);
                this.OnDuplicate(item);
                this.CurrentAction = Action.Move;
            } else if(this.CurrentAction == Action.None)
            {
                // A press on empty space clears the selection and returns without calling base.
                this.OnUnselect(null);
                return true;
            }
            this.IsHoverMontageElementInfo = this.SelectedItem != null;
            // Resize handles are the contiguous values 1 to 8; each maps to the EdgeFlags value
            // naming the edges the ResizeTask moves. The scope is opened before the task is pushed
            // so that every change the task makes lands in it.
            if(this.CurrentAction >= Action.MoveTopLeft && this.CurrentAction <= Action.MoveBottomRight)
            {
                this.EditingItem = null;
                ToolBehaviorBase task = new ResizeTask(this, this.SelectedItem, this._snappingEngine);
                switch(this.CurrentAction)
                {
                    case Action.MoveTopLeft:
                        ((ResizeTask)task).EdgeFlags = EdgeFlags.TopLeft;
                        break;
                    case Action.MoveTop:
                        ((ResizeTask)task).EdgeFlags = EdgeFlags.Top;
                        break;
                    case Action.MoveLeft:
                        ((ResizeTask)task).EdgeFlags = EdgeFlags.Left;
                        break;
                    case Action.MoveRight:
                        ((ResizeTask)task).EdgeFlags = EdgeFlags.Right;
                        break;
                    case Action.MoveBottom:
                        ((ResizeTask)task).EdgeFlags = EdgeFlags.Bottom;
                        break;
                    case Action.MoveTopRight:
                        ((ResizeTask)task).EdgeFlags = EdgeFlags.TopRight;
                        break;
                    case Action.MoveBottomLeft:
                        ((ResizeTask)task).EdgeFlags = EdgeFlags.BottomLeft;
                        break;
                    case Action.MoveBottomRight:
                        ((ResizeTask)task).EdgeFlags = EdgeFlags.BottomRight;
                        break;
                }
                this.ActiveViewModel.BeginSettingsChanges(StringTable.Action_MovePhotoMontageElement);
                this.PushBehavior(task);
            } else if(this.CurrentAction == Action.Move || this.CurrentAction == Action.MoveHandle)
            {
                this.EditingItem = null;
                // The translate task receives the repeat-press count gathered at the top of this
                // method.
                TranslateTask translateTask = new TranslateTask(this, this.SelectedItem, this._snappingEngine)
                {
                    _nCyclesDown = this._dragCount
                };
                this.ActiveViewModel.BeginSettingsChanges(StringTable.Action_MovePhotoMontageElement);
                this.PushBehavior(translateTask);
            } else if(this.CurrentAction == Action.Rotate)
            {
                this.EditingItem = null;
                RotateTask task = new RotateTask(this, this.SelectedItem, this._snappingEngine);
                this.ActiveViewModel.BeginSettingsChanges(StringTable.Action_RotatePhotoMontageElement);
                this.PushBehavior(task);
            }

            // Reached only for the paths that may have pushed a task or only selected an element;
            // CreateShape, Edit and None returned earlier.
            return base.OnButtonDown(pointerPosition, clickCount);
        }

        /// <summary>
        /// For CreateShape the rectangle is normalised from the two corners, so dragging up or left
        /// works: start (100, 80) and current (40, 120) give x 40, y 80, width 60 and height 40.
        /// The first drag step creates the element and later steps only resize the last element in
        /// Masks.
        /// </summary>
        protected override Boolean OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            this.PointerPosition = dragCurrentPosition;
            Vector vector = dragCurrentPosition - dragStartPosition;
            if(this.CurrentAction == Action.CreateShape)
            {
                Double x = Math.Min(dragStartPosition.X, dragCurrentPosition.X);
                Double y = Math.Min(dragStartPosition.Y, dragCurrentPosition.Y);
                Double w = Math.Abs(dragStartPosition.X - dragCurrentPosition.X);
                Double h = Math.Abs(dragStartPosition.Y - dragCurrentPosition.Y);
                if(this._currentDraggedMev == null)
                {
                    // Clipart elements take their source from SelectedClipart; other shape types
                    // get an empty string.
                    this.OnCreate(new object[] { this.ShapeType, this.ShapeType == ShapeType.Clipart ? this.SelectedClipart?.Url : String.Empty });
                    this._currentDraggedMev = this.Masks.Last();

                    this._currentDraggedMev.TranslateX = x;
                    this._currentDraggedMev.TranslateY = y;
                    this._currentDraggedMev.Width = w;
                    this._currentDraggedMev.Height = h;
                    return true;
                }
                var planned = this.Masks.Last();
                planned.TranslateX = Math.Min(dragStartPosition.X, dragCurrentPosition.X);
                planned.TranslateY = Math.Min(dragStartPosition.Y, dragCurrentPosition.Y);
                planned.Width = Math.Abs(dragStartPosition.X - dragCurrentPosition.X);
                planned.Height = Math.Abs(dragStartPosition.Y - dragCurrentPosition.Y);
                return true;
            }
            // Each crop handle edits the snapshot by the total drag vector with a minimum size of
            // 10 pixels. Left and top edges move the origin by the change in size, so the opposite
            // edge stays fixed: with X 50 and width 200, a drag of 30 to the right gives X 80 and
            // width 170, while a drag of 195 clamps the width to 10 and sets X to 240, keeping the
            // right edge at 250.
            if(this.CurrentAction >= Action.CropTopLeft && this.CurrentAction <= Action.CropBottomRight)
            {
                Rect result = this._cropSnapRect;
                if(this.CurrentAction == Action.CropRight)
                    result.Width = Math.Max(10, result.Width + vector.X);
                else if(this.CurrentAction == Action.CropBottom)
                    result.Height = Math.Max(10, result.Height + vector.Y);
                else if(this.CurrentAction == Action.CropLeft)
                {
                    Double w = result.Width;
                    result.Width = Math.Max(10, result.Width - vector.X);
                    result.X -= result.Width - w;
                } else if(this.CurrentAction == Action.CropTop)
                {
                    Double h = result.Height;
                    result.Height = Math.Max(10, result.Height - vector.Y);
                    result.Y -= result.Height - h;
                } else if(this.CurrentAction == Action.CropTopRight)
                {
                    Double h = result.Height;
                    result.Height = Math.Max(10, result.Height - vector.Y);
                    result.Y -= result.Height - h;
                    result.Width = Math.Max(10, result.Width + vector.X);
                } else if(this.CurrentAction == Action.CropBottomRight)
                {
                    result.Height = Math.Max(10, result.Height + vector.Y);
                    result.Width = Math.Max(10, result.Width + vector.X);
                } else if(this.CurrentAction == Action.CropTopLeft)
                {
                    Double w = result.Width;
                    result.Width = Math.Max(10, result.Width - vector.X);
                    result.X -= result.Width - w;
                    Double h = result.Height;
                    result.Height = Math.Max(10, result.Height - vector.Y);
                    result.Y -= result.Height - h;
                } else if(this.CurrentAction == Action.CropBottomLeft)
                {
                    Double w = result.Width;
                    result.Width = Math.Max(10, result.Width - vector.X);
                    result.X -= result.Width - w;
                    result.Height = Math.Max(10, result.Height + vector.Y);
                }
                // Assigning CropRect converts back to relative values and clips to the backdrop,
                // so the stored crop never leaves the image.
                this.CropRect = result;
            }
            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }
        /// <summary>
        /// Returns the point of the rectangle opposite the given crop handle, the one that stays in
        /// place while that handle moves; throws for any action that is not a crop handle.
        /// </summary>
        public Point GetFixedPoint(Action handle, Rect rect)
        {
            switch(handle)
            {
                case Action.CropTopLeft:
                    return rect.BottomRight;
                case Action.CropTop:
                    return rect.BottomCenter();
                case Action.CropLeft:
                    return rect.MiddleRight();
                case Action.CropRight:
                    return rect.MiddleLeft();
                case Action.CropBottom:
                    return rect.TopCenter(); ;
                case Action.CropTopRight:
                    return rect.BottomLeft;
                case Action.CropBottomLeft:
                    return rect.TopRight;
                case Action.CropBottomRight:
                    return rect.TopLeft;
                default:
                    throw new ArgumentOutOfRangeException(nameof(handle));
            }
        }
        /// <summary>
        /// Returns where the given crop handle itself sits on the rectangle, pairing with
        /// GetFixedPoint; throws for any action that is not a crop handle.
        /// </summary>
        public Point GetHandlePoint(Action handle, Rect rect)
        {
            switch(handle)
            {
                case Action.CropTopLeft:
                    return rect.TopLeft;
                case Action.CropTop:
                    return rect.TopCenter();
                case Action.CropLeft:
                    return rect.MiddleLeft();
                case Action.CropRight:
                    return rect.MiddleRight();
                case Action.CropBottom:
                    return rect.BottomCenter();
                case Action.CropTopRight:
                    return rect.TopRight;
                case Action.CropBottomLeft:
                    return rect.BottomLeft;
                case Action.CropBottomRight:
                    return rect.BottomRight;
                default:
                    throw new ArgumentOutOfRangeException(nameof(handle));
            }
        }

        /// <summary>
        /// A created shape is kept only when both dimensions are positive; it is then enlarged to
        /// at least 10 by 10, selected, and its scope is ended with true. A zero-sized one is not
        /// selected and its scope is ended with false. Any other drag that left a scope open is
        /// ended with true.
        /// </summary>
        protected override Boolean OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            this.PointerPosition = dragEndPosition;
            if(this.CurrentAction == Action.CreateShape)
            {
                MontageElementInfoViewModel planned = this.Masks.Last();
                if(planned.Width > 0 && planned.Height > 0)
                {
                    planned.Width = Math.Max(planned.Width, 10);
                    planned.Height = Math.Max(planned.Height, 10);
                    this.Select(planned);
                    this.ActiveViewModel.EndSettingsChanges(true, false);
                } else
                    this.ActiveViewModel.EndSettingsChanges(false, false);
                this._currentDraggedMev = null;
            } else if(this.ActiveViewModel.IsInSettingsChanges)
            {
                this.ActiveViewModel.EndSettingsChanges(true, false);
            }
            this.CurrentAction = Action.None;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        /// <summary>
        /// A single click that started CreateShape without dragging ends any open scope with false,
        /// matching how OnDragEnd treats a zero-sized shape.
        /// </summary>
        protected override Boolean OnClickEnd(Point pointerPosition, Int32 clickCount)
        {
            this.PointerPosition = pointerPosition;
            if(this.CurrentAction == Action.CreateShape && clickCount == 1 && this.ActiveViewModel.IsInSettingsChanges)
                this.ActiveViewModel.EndSettingsChanges(false, false);
            this.CurrentAction = Action.None;
            return base.OnClickEnd(pointerPosition, clickCount);
        }

        /// <summary>
        /// Reuses GetAction with a click count of 1 to set the hover item and cursor. Resize
        /// cursors rotate the handle's outward direction by the element's Angle: for MoveRight on
        /// an element at 90 degrees, Matrix.Rotate turns (1, 0) into (0, 1), and that vector is
        /// passed to GetSize.
        /// </summary>
        protected override Boolean OnHover(Point pointerPosition)
        {
            this.PointerPosition = pointerPosition;
            MontageElementInfoViewModel item;
            var action = this.GetAction(pointerPosition, 1, out item);
            this.HoverItem = item;
            if(item != null)
            {
                Matrix rot = Matrix.Identity;
                rot.Rotate(item.Angle);
                switch(action)
                {
                    case Action.MoveTopLeft:
                        this.Cursor = OtherCursors.GetSize(rot.Transform(new Vector(-1, -1)));
                        break;
                    case Action.MoveTop:
                        this.Cursor = OtherCursors.GetSize(rot.Transform(new Vector(0, -1)));
                        break;
                    case Action.MoveLeft:
                        this.Cursor = OtherCursors.GetSize(rot.Transform(new Vector(-1, 0)));
                        break;
                    case Action.MoveRight:
                        this.Cursor = OtherCursors.GetSize(rot.Transform(new Vector(1, 0)));
                        break;
                    case Action.MoveBottom:
                        this.Cursor = OtherCursors.GetSize(rot.Transform(new Vector(0, 1)));
                        break;
                    case Action.MoveTopRight:
                        this.Cursor = OtherCursors.GetSize(rot.Transform(new Vector(1, -1)));
                        break;
                    case Action.MoveBottomLeft:
                        this.Cursor = OtherCursors.GetSize(rot.Transform(new Vector(-1, 1)));
                        break;
                    case Action.MoveBottomRight:
                        this.Cursor = OtherCursors.GetSize(rot.Transform(new Vector(1, 1)));
                        break;
                    case Action.Select:
                        this.Cursor = Cursors.Hand;
                        break;
                    case Action.Move:
                    case Action.MoveHandle:
                        this.Cursor = this.IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab;
                        break;
                    case Action.Rotate:
                        // The rotation cursor is picked from the vector between the element's
                        // translate origin and the pointer, falling back to the grab cursors when
                        // GetRotation returns null.
                        this.Cursor = OtherCursors.GetRotation(pointerPosition - new Point(item.TranslateX, item.TranslateY)) ??
                            (this.IsDragging ? OtherCursors.Grabbing : OtherCursors.Grab);
                        break;
                    case Action.Edit:
                        this.Cursor = Cursors.IBeam;
                        break;
                    case Action.None:
                        break;
                }
            } else
                this.Cursor = action switch
                {
                    Action.CreateShape => this.ShapeType == ShapeType.Text ?
                        OtherCursors.CreateText : Cursors.Cross,
                    _ => null,
                };
            this.IsHoverMontageElementInfo = item != null;
            return true;
        }

        /// <summary>
        /// Clears everything OnHover sets, so no hover highlight or cursor outlives the pointer
        /// leaving the surface.
        /// </summary>
        protected override Boolean OnHoverExit()
        {
            this.HoverItem = null;
            this.Cursor = null;
            this.IsHoverMontageElementInfo = false;
            return base.OnHoverExit();
        }

        Boolean _isHoverMontageElementInfo;
        /// <summary>
        /// Raises a change notification only on an actual change; OnButtonDown, OnHover and
        /// OnHoverExit keep it in step with whether an element is under the pointer or selected.
        /// </summary>
        public Boolean IsHoverMontageElementInfo
        {
            get => this._isHoverMontageElementInfo;
            set
            {
                if(this._isHoverMontageElementInfo == value)
                    return;
                this._isHoverMontageElementInfo = value;
                RaisePropertyChanged(nameof(this.IsHoverMontageElementInfo));
            }
        }

        GrabCutDrawMode _drawMode;
        public GrabCutDrawMode DrawMode
        {
            get => this._drawMode;
            set => this.SetAndRaisePropertyChanged(ref this._drawMode, value, nameof(this.DrawMode));
        }

        public Boolean IsRelative => true;

        /// <summary>
        /// The setter casts directly, so an element of another IAldeTroElement type throws
        /// InvalidCastException, while null passes through to Select.
        /// </summary>
        IAldeTroElement IAldeTroBehavior.SelectedItem
        {
            get => this.SelectedItem;
            set => this.Select((MontageElementInfoViewModel)value);
        }

        private ShapeType _shapeType;
        /// <summary>
        /// PivotIndex is derived from ShapeType, so a real change of ShapeType also notifies
        /// PivotIndex.
        /// </summary>
        public ShapeType ShapeType
        {
            get => this._shapeType;
            set
            {
                if(!this.SetAndRaisePropertyChanged(ref this._shapeType, value))
                    return;
                this.RaisePropertyChanged(nameof(this.PivotIndex));
            }
        }

        private Int32 _shapeTypeIndex;
        /// <summary>
        /// The getter derives the index from ShapeType (Background 1, Clipart 2, Text 3, anything
        /// else 0). The setter stores the index and writes _shapeType directly for 0 to 3 without a
        /// ShapeType notification; for any other index it leaves _shapeType unchanged and raises
        /// ShapeType.
        /// </summary>
        public Int32 PivotIndex
        {
            get
            {
                switch(this.ShapeType)
                {
                    case ShapeType.Background:
                        return 1;
                    case ShapeType.Clipart:
                        return 2;
                    case ShapeType.Text:
                        return 3;
                    default:
                        return 0;
                }
            }
            set
            {
                if(!this.SetAndRaisePropertyChanged(ref this._shapeTypeIndex, value))
                    return;
                switch(this._shapeTypeIndex)
                {
                    case 0:
                        this._shapeType = ShapeType.None;
                        break;
                    case 1:
                        this._shapeType = ShapeType.Background;
                        break;
                    case 2:
                        this._shapeType = ShapeType.Clipart;
                        break;
                    case 3:
                        this._shapeType = ShapeType.Text;
                        break;
                    default:
                        this.RaisePropertyChanged(nameof(this.ShapeType));
                        break;
                }
            }
        }

        Regex _imageExtensionRegex;
        /// <summary>
        /// Set once in the constructor together with ImageFileFilter.
        /// </summary>
        public Regex ImageExtensionRegex
        {
            get => this._imageExtensionRegex;
            private set => this._imageExtensionRegex = value;
        }
        String _imageFileFilter;
        public String ImageFileFilter
        {
            get => this._imageFileFilter;
            private set => this._imageFileFilter = value;
        }

        /// <summary>
        /// Accepts a file name when the codec-derived extension regex matches it.
        /// </summary>
        public Boolean IsAcceptableImageFile(String fileName)
        {
            return this.ImageExtensionRegex.IsMatch(fileName);
        }

        private Backdrop _selectedBackdrop;
        /// <summary>
        /// Setting a placeholder opens a file picker. An accepted file is added and selected
        /// through AddUserBackdrop; otherwise the old selection is restored. Setting a real
        /// backdrop stores its URL and recomputes the background; a missing file or any exception
        /// removes it from BackdropSource and restores the old one. Both restores are queued on the
        /// dispatcher, so they run after this setter returns rather than inside it.
        /// </summary>
        public Backdrop SelectedBackdrop
        {
            get => this._selectedBackdrop;
            set
            {
                var oldSelectedBackdrop = this._selectedBackdrop;
                if(!this.SetAndRaisePropertyChanged(ref this._selectedBackdrop, value) || this._selectedBackdrop == null)
                    return;
                if(this._selectedBackdrop.IsNewPlaceholder)
                {
                    var filePicker = FilePicker.GetOpenFilePicker(Application.Current.MainWindow, StringTable.OpenBackdrop, this.ImageFileFilter, false);
                    if(filePicker.ShowDialog() && this.IsAcceptableImageFile(filePicker.FileName))
                    {
                        this.AddUserBackdrop(filePicker.FileName, true);
                        return;
                    } else
                    {
                        Application.Current.Dispatcher.BeginInvoke((System.Action)(() => this.SelectedBackdrop = oldSelectedBackdrop));
                    }
                } else
                {
                    var success = false;
                    if(File.Exists(this._selectedBackdrop.Url))
                    {
                        try
                        {
                            this.Settings.Background = this._selectedBackdrop.Url;
                            this.ActiveViewModel.ComputeBackgroundImage();
                            success = true;
                        } catch(Exception)
                        {
                        }
                    }
                    if(!success)
                    {
                        BackdropSource.DeleteItem(this._selectedBackdrop);
                        Application.Current.Dispatcher.BeginInvoke((System.Action)(() => this.SelectedBackdrop = this._selectedBackdrop = oldSelectedBackdrop));
                    }
                }
                // The pixel crop depends on the backdrop's size, so CropRect is re-raised after
                // every change that does not return early.
                this.RaisePropertyChanged(nameof(this.CropRect));
            }
        }

        /// <summary>
        /// Settings.CropRect is stored relative to the backdrop, from 0 to 1; this property scales
        /// it to pixels of the selected backdrop, so a backdrop of 2000 by 1000 turns (0.1, 0.2,
        /// 0.5, 0.5) into (200, 200, 1000, 500). Both accessors need a selected backdrop.
        /// </summary>
        public Rect CropRect
        {
            get
            {
                Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
                Matrix scaler = Matrix.Identity;
                scaler.Scale(size.Width, size.Height);
                return scaler.Transform(this.Settings.CropRect);
            }
            // The setter divides by the size and clips to the unit square: on that backdrop,
            // (-100, 0, 600, 1000) becomes (-0.05, 0, 0.3, 1) and is clipped to (0, 0, 0.25, 1). A
            // rectangle wholly outside the image becomes Rect.Empty, and an unchanged value raises
            // nothing.
            set
            {
                Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
                Matrix scaler = Matrix.Identity;
                scaler.Scale(1.0 / size.Width, 1.0 / size.Height);
                Rect r = scaler.Transform(value);
                r.Intersect(new Rect(0, 0, 1, 1));
                if(this.Settings.CropRect == r)
                    return;
                this.Settings.CropRect = r;
                this.RaisePropertyChanged(nameof(this.CropRect));
            }
        }

        /// <summary>
        /// Ignores files that do not exist and reuses a backdrop with the same Url, so a file is
        /// listed at most once. New user backdrops go to index 0 under the user category, and a
        /// failure while constructing one is swallowed. Selection, when asked for, is queued on the
        /// dispatcher.
        /// </summary>
        public void AddUserBackdrop(String file, Boolean select = false)
        {
            if(!File.Exists(file))
                return;
            Backdrop backdrop = BackdropSource.Backdrops.FirstOrDefault(HasFileUrl);
            if(backdrop == null)
            {
                Int32Size imageSize = ThumbnailHelper.GetImageSize(file);
                try
                {
                    backdrop = new Backdrop(file, Path.GetFileNameWithoutExtension(file), file, imageSize.Width, imageSize.Height)
                    {
                        IsUser = true,
                        Category = StringTable.PhotoMontage_UserBackdrops,
                    };
                    BackdropSource.Backdrops.Insert(0, backdrop);
                } catch(Exception)
                {
                }
            }
            if(!select)
                return;
            Application.Current.Dispatcher.BeginInvoke((System.Action)(() => this.SelectedBackdrop = backdrop));

            // Captures file so the search compares each backdrop's Url with the requested path.
            Boolean HasFileUrl(Backdrop candidate)
            {
                return candidate.Url == file;
            }
        }

        private Clipart _selectedClipart;
        /// <summary>
        /// Source of the clipart URL when a CreateShape drag creates a clipart element.
        /// </summary>
        public Clipart SelectedClipart
        {
            get => this._selectedClipart;
            set => this.SetAndRaisePropertyChanged(ref this._selectedClipart, value);
        }

        IAldeTroElement IAldeTroBehavior.EditingItem
        {
            get => this.EditingItem;
            set => this.EditingItem = (MontageElementInfoViewModel)value;
        }
        MontageElementInfoViewModel _editingItem;
        /// <summary>
        /// At most one element carries IsEditing at a time: the previous item is cleared and the
        /// new one set; assigning the current item again changes nothing.
        /// </summary>
        public virtual MontageElementInfoViewModel EditingItem
        {
            get => this._editingItem;
            set
            {
                var previousItem = this._editingItem;
                if(!SetAndRaisePropertyChanged(ref this._editingItem, value))
                    return;
                if(previousItem != null)
                    previousItem.IsEditing = false;
                if(value == null)
                    return;
                value.IsEditing = true;
            }
        }

        /// <summary>
        /// Takes one percent of the backdrop's width and height in pixels, keeps the smaller and
        /// divides by 1.3333333333333333: a backdrop of 2000 by 1000 gives min(20, 10) /
        /// 1.3333333333333333 = 7.5, so FontSizeAbsoluteToRelative is about 0.1333 and
        /// FontSizeMultiplier about 0.001333.
        /// </summary>
        public Double FontSizeRelativeToAbsolute =>
            Math.Min(
                    this.TextWidthRelativeToAbsolute(1 / 100.0),
                    this.TextHeightRelativeToAbsolute(1 / 100.0)
                ) / 1.3333333333333333;

        public Double FontSizeAbsoluteToRelative => 1 / FontSizeRelativeToAbsolute;

        public double FontSizeMultiplier => FontSizeAbsoluteToRelative * .01;

        /// <summary>
        /// The "Selection" key is ignored, and nothing happens without a selected item; every other
        /// key is passed to the selected element.
        /// </summary>
        public virtual void ApplyPropertyChange(String propertyKey, Object newValue)
        {
            if(propertyKey == "Selection")
                return;
            var selectedItem = this.SelectedItem;
            if(selectedItem == null)
                return;
            selectedItem.SetPropertyValue(propertyKey, newValue);
        }

        private UndoService undoService;

        /// <summary>
        /// Exists only between OnAttach and OnDetach; the undo members below use it without a null
        /// check, so they need the behavior attached.
        /// </summary>
        public UndoService MontageUndoService
        {
            get => this.undoService;
            set => this.undoService = value;
        }

        public void AddMontageUndoUnit(IUndoUnit undoUnit)
        {
            this.MontageUndoService.Add(undoUnit);
        }

        public event EventHandler<MontageEditTransactionEventArgs> EditTransactionCreated;

        public event EventHandler<MontageEditTransactionEventArgs> EditTransactionCompleting;

        public event EventHandler<MontageEditTransactionEventArgs> EditTransactionCompleted;

        public event EventHandler<MontageEditTransactionEventArgs> PostEditTransactionCompleted;

        public event EventHandler EditTransactionUpdated;

        public event EventHandler PostEditTransactionUpdated;

        public event EventHandler EditTransactionCanceled;

        public event EventHandler EditTransactionUndoRedo;

        public event EventHandler PostEditTransactionUndoRedo;

        /// <summary>
        /// True while the montage undo service is in the middle of an undo or a redo.
        /// </summary>
        public bool IsUndoingOrRedoing => MontageUndoService.IsUndoing || MontageUndoService.IsRedoing;

        /// <summary>
        /// Nesting depth of open edit transactions, raised in CreateEditTransaction and lowered on
        /// completion or cancellation. Created and Completing events fire only at depth 1, the
        /// outermost transaction, and Completed or Canceled only when the depth returns to 0.
        /// </summary>
        private Int32 _isSuspended;

        /// <summary>
        /// Undo and redo are blocked while any edit transaction is open.
        /// </summary>
        public Boolean CanUndo
        {
            get
            {
                if(this._isSuspended > 0)
                    return false;
                return this.MontageUndoService.CanUndo;
            }
        }

        public Boolean CanRedo
        {
            get
            {
                if(this._isSuspended > 0)
                    return false;
                return this.MontageUndoService.CanRedo;
            }
        }

        public String UndoDescription => this.MontageUndoService.UndoDescription;

        public String RedoDescription => this.MontageUndoService.RedoDescription;

        public bool IsUndoTargetReadOnly => false;

        /// <summary>
        /// Fires only for the outermost transaction, because CreateEditTransaction raises the depth
        /// before calling this.
        /// </summary>
        public void OnCreateNewEditTransaction(bool designSurfaceAware, MontageEditTransaction transaction)
        {
            if(this._isSuspended != 1 || this.EditTransactionCreated == null)
                return;
            this.EditTransactionCreated(this, new MontageEditTransactionEventArgs(transaction, designSurfaceAware));
        }

        public void OnCompletingEditTransaction(bool designSurfaceAware, MontageEditTransaction transaction)
        {
            if(this._isSuspended != 1 || this.EditTransactionCompleting == null)
                return;
            this.EditTransactionCompleting(this, new MontageEditTransactionEventArgs(transaction, designSurfaceAware));
        }

        /// <summary>
        /// Lowers the depth, raises Completed then PostEditTransactionCompleted when the outermost
        /// transaction closes, and then pops the top stack entry if there is one.
        /// </summary>
        public void OnCompletedEditTransaction(bool designSurfaceAware, MontageEditTransaction transaction)
        {
            --this._isSuspended;
            if(this._isSuspended == 0)
            {
                EventHandler<MontageEditTransactionEventArgs> transactionCompleted = this.EditTransactionCompleted;
                if(transactionCompleted != null)
                    transactionCompleted(this, new MontageEditTransactionEventArgs(transaction, designSurfaceAware));
                EventHandler<MontageEditTransactionEventArgs> postTransactionCompleted = this.PostEditTransactionCompleted;
                if(postTransactionCompleted != null)
                    postTransactionCompleted(this, new MontageEditTransactionEventArgs(transaction, designSurfaceAware));
            }
            this.PopMontageEditTransactionTransactionStack();
        }

        /// <summary>
        /// Raises the updated event and then its post variant, skipping either when it has no
        /// subscribers.
        /// </summary>
        public void OnUpdatedEditTransaction()
        {
            EventHandler editTransactionUpdated = this.EditTransactionUpdated;
            if(editTransactionUpdated != null)
                editTransactionUpdated(this, EventArgs.Empty);
            EventHandler transactionUpdated = this.PostEditTransactionUpdated;
            if(transactionUpdated == null)
                return;
            transactionUpdated(this, EventArgs.Empty);
        }

        public void OnUndoRedoEditTransaction()
        {
            EventHandler transactionUndoRedo = this.EditTransactionUndoRedo;
            if(transactionUndoRedo != null)
                transactionUndoRedo(this, EventArgs.Empty);
            EventHandler postTransactionUndoRedo = this.PostEditTransactionUndoRedo;
            if(postTransactionUndoRedo == null)
                return;
            postTransactionUndoRedo(this, EventArgs.Empty);
        }

        /// <summary>
        /// Mirrors completion: lowers the depth, raises Canceled only when it reaches 0, and pops
        /// the top stack entry.
        /// </summary>
        public void OnCanceledEditTransaction(bool notifyListeners, MontageEditTransaction transaction)
        {
            --this._isSuspended;
            if(this._isSuspended == 0 && this.EditTransactionCanceled != null)
                this.EditTransactionCanceled(this, new MontageEditTransactionEventArgs(transaction, notifyListeners));
            this.PopMontageEditTransactionTransactionStack();
        }

        private void PopMontageEditTransactionTransactionStack()
        {
            if(this._montageEditTransactions.Count <= 0)
                return;
            this._montageEditTransactions.Pop();
        }

        /// <summary>
        /// Defaults to a visible, document-changing transaction of Normal type.
        /// </summary>
        public ISceneEditTransaction CreateEditTransaction(string description)
        {
            return this.CreateEditTransaction(description, false, true);
        }

        public ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange)
        {
            return this.CreateEditTransaction(description, hidden, documentChange, SceneEditTransactionType.Normal);
        }

        /// <summary>
        /// Unless the new transaction is a DesignSurfaceUndoUnit, a stack with no
        /// DesignSurfaceUndoUnit entry has its top entry closed first: committed if it is a
        /// UserDocumentChange, canceled otherwise. With one UserDocumentChange on the stack, a new
        /// Normal request pops and commits it; the stack is then empty, so the Normal transaction
        /// is not pushed.
        /// </summary>
        public ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange, SceneEditTransactionType transactionType)
        {
            if(this._montageEditTransactions.Count > 0 && transactionType != SceneEditTransactionType.DesignSurfaceUndoUnit)
            {
                Boolean hasDSTransactions = false;
                foreach(KeyValuePair<MontageEditTransaction, SceneEditTransactionType> transaction in this._montageEditTransactions)
                {
                    if(transaction.Value == SceneEditTransactionType.DesignSurfaceUndoUnit)
                    {
                        hasDSTransactions = true;
                        break;
                    }
                }
                if(!hasDSTransactions)
                {
                    KeyValuePair<MontageEditTransaction, SceneEditTransactionType> transaction = this._montageEditTransactions.Pop();
                    if(transaction.Value == SceneEditTransactionType.UserDocumentChange)
                        transaction.Key.Commit(true);
                    else
                        transaction.Key.Cancel(true);
                }
            }
            MontageEditTransaction result;
            IUndoTransaction undoTransaction = this.MontageUndoService.CreateUndo(description, hidden);
            // The depth is raised before the Created event so that OnCreateNewEditTransaction sees
            // 1 for an outermost transaction.
            this._isSuspended += 1;
            result = new MontageEditTransaction(this, undoTransaction);
            this.OnCreateNewEditTransaction(true, result);
            // A transaction is tracked on the stack when others are already tracked or when it is
            // a UserDocumentChange or PhotomontageUndoTransaction; a Normal one opened on an empty
            // stack is not pushed.
            if(this._montageEditTransactions.Count > 0 || transactionType == SceneEditTransactionType.UserDocumentChange || transactionType == SceneEditTransactionType.PhotomontageUndoTransaction)
            {
                this._montageEditTransactions.Push(new KeyValuePair<MontageEditTransaction, SceneEditTransactionType>(result, transactionType));
            }
            return result;
        }

        /// <summary>
        /// True while any montage edit transaction is open.
        /// </summary>
        public bool HasOMontageTransaction => this._isSuspended > 0;

        /// <summary>
        /// Undo and Redo call the service first and then raise the undo-redo events, so listeners
        /// see the restored state.
        /// </summary>
        public void Undo(IUndoUnitContainer container = null)
        {
            this.MontageUndoService.Undo(container);
            this.OnUndoRedoEditTransaction();
        }

        public void Redo(IUndoUnitContainer container = null)
        {
            this.MontageUndoService.Redo(container);
            this.OnUndoRedoEditTransaction();
        }

        /// <summary>
        /// The scale fits the long edge without enlarging: a 4000 by 3000 background with longEdge
        /// 1000 gives min(0.25, 0.333, 1) = 0.25 and an output of 1000 by 750, while the default
        /// Int32.MaxValue keeps scale 1. Sizes round up, so a width of 4001 at 0.25 becomes 1001.
        /// </summary>
        public BitmapSource Render(Int32 longEdge = Int32.MaxValue)
        {
            Double scale = 1;
            Int32Size fullSize = this.Settings.GetBackgroundSize();
            _ = Math.Max(fullSize.Width, fullSize.Height);
            if(longEdge != Int32.MaxValue)
                scale = Math.Min(Math.Min((Double)longEdge / (Double)fullSize.Width, (Double)longEdge / (Double)fullSize.Height), 1.0);
            Int32 width = (Int32)Math.Ceiling(fullSize.Width * scale);
            Int32 height = (Int32)Math.Ceiling(fullSize.Height * scale);
            System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas() { Width = width, Height = height, ClipToBounds = true };
            // The background image is stretched to the full output size as the bottom layer of the
            // canvas.
            System.Windows.Controls.Image i = new System.Windows.Controls.Image()
            {
                Width = width,
                Height = height,
                Source = ((RenderingEngineCutter8)this.ActiveViewModel.RenderingEngine).BackgroundImage,
            };
            canvas.Children.Add(i);
            foreach(var mev in this.Masks)
            {
                // Only active Foreground elements are drawn, in Masks order, so later elements
                // cover earlier ones.
                if(mev.ShapeType == ShapeType.Foreground && mev.IsActive)
                {

                    var visualTransform = new MatrixTransform(mev.GetEffectiveRenderTransform());
                    var transforms = new TransformGroup();
                    // The output scale is applied after each element's own transform, so element
                    // positions kept in background pixels line up with the scaled background.
                    transforms.Children.Add(visualTransform);
                    transforms.Children.Add(new ScaleTransform(scale, scale));

                    // Each visual is sized in the element's own units; the combined transform does
                    // the positioning and scaling.
                    var iCap = mev.GetRenderVisual();
                    iCap.Width = mev.Width;
                    iCap.Height = mev.Height;
                    iCap.Opacity = mev.Opacity;
                    iCap.RenderTransform = transforms;

                    canvas.Children.Add(iCap);
                }
            }

            // The canvas is not in a visual tree, so it needs an explicit Measure and Arrange
            // before RenderTargetBitmap can draw it; the 96 DPI bitmap is frozen so it can be
            // shared across threads.
            var rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
            canvas.Measure(new Size(width, height));
            canvas.Arrange(new Rect(0, 0, width, height));
            rtb.Render(canvas);
            rtb.Freeze();
            // With the watermark flag set, the render is alpha-blended with a watermark chosen for
            // the output scale.
            if(this.ActiveViewModel.ShouldExportWithWatermark)
            {
                BitmapSource watermark = BaseRenderingEngine.GetWatermarkLevel(scale);
                AlphaBlendBitmap newBitmap = new AlphaBlendBitmap(rtb, watermark, true, true);
                newBitmap.Freeze();
                return newBitmap;
            }
            this.CropRect.AsInt32RectRound();
            return rtb;
        }

        /// <summary>
        /// Relative-to-pixel converters for text: X and width use the selected backdrop's width, Y
        /// and height its height, so on a 2000-pixel-wide backdrop 0.25 becomes 500 and 500 becomes
        /// 0.25. Each call needs a selected backdrop.
        /// </summary>
        public override Double TextTranslateXRelativeToAbsolute(Double radius)
        {
            Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
            return size.Width * radius;
        }
        public override Double TextTranslateXAbsoluteToRelative(Double radius)
        {
            Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
            return radius / size.Width;
        }
        public override Double TextTranslateYRelativeToAbsolute(Double radius)
        {
            Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
            return size.Height * radius;
        }
        public override Double TextTranslateYAbsoluteToRelative(Double radius)
        {
            Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
            return radius / size.Height;
        }
        public override Double TextWidthRelativeToAbsolute(Double radius)
        {
            Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
            return size.Width * radius;
        }
        public override Double TextWidthAbsoluteToRelative(Double radius)
        {
            Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
            return radius / size.Width;
        }
        public override Double TextHeightRelativeToAbsolute(Double radius)
        {
            Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
            return size.Height * radius;
        }
        public override Double TextHeightAbsoluteToRelative(Double radius)
        {
            Int32Size size = this.Settings.GetBackgroundSize(this.SelectedBackdrop.FullName);
            return radius / size.Height;
        }

        ToolBehaviorContext IAldeTroBehavior.ToolBehaviorContext => this.ToolBehaviorContext;

        /// <summary>
        /// Predicate for finding the backdrop whose Url matches the stored background setting.
        /// </summary>
        private Boolean IsCurrentBackground(Backdrop backdrop)
        {
            return backdrop.Url == this.Settings.Background;
        }

        /// <summary>
        /// The numbers are relied on: OnButtonDown treats 1 to 8 as resize handles, and
        /// OnButtonDown and OnDrag treat 9 to 16 as crop handles, so new members must stay outside
        /// those ranges or the range checks must change with them.
        /// </summary>
        public enum Action
        {
            None = 0,
            MoveTopLeft = 1,
            MoveTop = 2,
            MoveLeft = 3,
            MoveRight = 4,
            MoveBottom = 5,
            MoveTopRight = 6,
            MoveBottomLeft = 7,
            MoveBottomRight = 8,
            CropTopLeft = 9,
            CropTop = 10,
            CropLeft = 11,
            CropRight = 12,
            CropBottom = 13,
            CropTopRight = 14,
            CropBottomLeft = 15,
            CropBottomRight = 16,
            Select = 17,
            Duplicate = 18,
            Move = 19,
            MoveHandle = 20,
            Rotate = 21,
            CreateShape = 22,
            Edit = 23,
        }
    }
}
