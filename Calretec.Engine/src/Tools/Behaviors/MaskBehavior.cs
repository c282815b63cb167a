/*
 * Runs the mask tool, which creates, selects and edits graduated, radial, paint and path masks on
 * the active image. Four observable view-model lists mirror the mask lists held in the mask
 * settings, and paired isUpdating flags stop each change from bouncing back and forth between the
 * two sides. A press goes through HitTest to choose an Action. OnDrag reshapes the pressed mask
 * from values snapshotted at button-down, and OnDragEnd or OnClickEnd then commits or discards the
 * settings-change session. Path masks are handed to a pen helper, for which this class also serves
 * editor targets and acts as a stacked undo-transaction factory backed by its own undo service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Calretec.Controls.Commands;
using Calretec.Core;
using Calretec.Core.Undo;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Calretec.Engine.Models;
using Calretec.Imaging;
using Calretec.Engine.Models.UndoUnits;

namespace Calretec.Engine.Tools.Behaviors
{
    public partial class MaskBehavior : FilterBehavior, IGetPathEditorTarget, ISceneEditTransactionFactory
    {
        /// <summary>
        /// Every interaction a press can start. HitTest or OnButtonDown picks one and holds it in
        /// CurrentAction until the drag or click ends. The prefix names the kind of mask the action
        /// edits, and OnDrag acts on a value only inside the branch for a selected item of that
        /// same kind.
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// Restored by both OnDragEnd and OnClickEnd, so no action carries over into the next
            /// gesture.
            /// </summary>
            None,

            /// <summary>
            /// Returned when a press lands on the centre, first point or start point of a mask
            /// other than the selected one. The press then only moves the selection to that mask.
            /// </summary>
            Select,

            Graduated_Create,
            Graduated_MoveGradientStartPoint,
            Graduated_MoveGradient,
            Graduated_MoveGradientEndPoint,
            Graduated_MoveGradientStartLine,
            Graduated_MoveGradientEndLine,
            /// <summary>
            /// OnDrag turns each of these into a MidPoint fraction measured over a different span.
            /// Value 0 uses the whole start-to-end length, 1 the half from the centre toward the
            /// start, and 2 the half from the centre toward the end.
            /// </summary>
            Graduated_ModeMidLine0,
            Graduated_ModeMidLine1,
            Graduated_ModeMidLine2,
            Graduated_RotateGradient,

            /// <summary>
            /// Left and Right change RadiusX, and Top and Bottom change RadiusY, each measured
            /// along the ellipse's rotated axes. ResizeOuter and ResizeInner scale both radii
            /// together by one ratio.
            /// </summary>
            Radial_Create,
            Radial_MoveGradientLeftPoint,
            Radial_MoveGradientRightPoint,
            Radial_MoveGradientTopPoint,
            Radial_MoveGradientBottomPoint,
            Radial_MoveGradient,
            Radial_RotateGradient,
            Radial_ResizeOuter,
            Radial_ResizeInner,

            /// <summary>
            /// OnButtonDown switches Paint_Create to Paint_Append right after the first dab, so the
            /// only paint actions OnDrag ever sees are Append and Move.
            /// </summary>
            Paint_Create,
            Paint_Append,
            Paint_Move,

            /// <summary>
            /// OnDrag has no branch for these, so they fall through to the base class. Path_Create
            /// and presses on a selected path go to the pen helper, and Path_TangentUpdate commits
            /// the settings session on click end.
            /// </summary>
            Path_Create,
            Path_Append,
            Path_DeletePoint,
            Path_CloseFigure,
            Path_Insert,
            Path_Adjust,
            Path_Extent,
            Path_Join,
            Path_TangentUpdate,
            Path_RedefineTangent,
            Path_ConvertPoint,
            Path_TangentDrag,
        }

        /// <summary>
        /// Built on the first attach and rebuilt whenever EditingElement is set to null, so pen
        /// state from a finished path is not reused.
        /// </summary>
        internal PenHelper penHelper;
        /// <summary>
        /// Both selection sets are built together with the pen helper and replaced along with it.
        /// The part set is layered on the element set, so the two must always be rebuilt as a pair.
        /// </summary>
        private PathElementSelectionSet pathElementSelectionSet;
        private PathPartSelectionSet pathPartSelectionSet;
        /// <summary>
        /// Start point, end point and midpoint of a graduated mask as they stood at button-down.
        /// The move, line and midline drags all measure from these and not from the live values.
        /// </summary>
        private Point initialStartPoint;
        private Point initialEndPoint;
        private double initialMidPoint;
        /// <summary>
        /// Centre, radii and angle of a radial mask at button-down. The resize actions scale these
        /// radii and the rotate action adds to this angle.
        /// </summary>
        private Point initialCenter;
        private double initialRadiusX;
        private double initialRadiusY;
        private double initialAngle;
        /// <summary>
        /// One list of points per stroke of the pressed paint mask, copied at button-down and
        /// indexed in the same order as the mask's Strokes.
        /// </summary>
        private List<List<Point>> initialStrokePoints;
        /// <summary>
        /// New instances start from whatever brush values were last set on any instance, because
        /// each brush setter also writes the matching static Last field.
        /// </summary>
        private double brushRadius = LastBrushRadius;
        private double brushFeather = LastBrushFeather;
        private double brushDensity = LastBrushDensity;
        private bool brushMask = LastBrushMask;
        /// <summary>
        /// Shared by all instances and publicly writable. These are the starting values only until
        /// a brush setter first changes them.
        /// </summary>
        public static double LastBrushRadius = 50.0;
        public static double LastBrushFeather = 0.2;
        public static double LastBrushDensity = 1.0;
        public static bool LastBrushMask = false;
        /// <summary>
        /// Each flag is set while the view list of that kind is pushing a change into the settings
        /// list. The matching OnModel handler returns at once while it is set, so the change is not
        /// copied back into the view list.
        /// </summary>
        private bool isUpdatingGraduatedModels;
        private bool isUpdatingRadialModels;
        private bool isUpdatingPaintModels;
        private bool isUpdatingPathModels;
        /// <summary>
        /// The opposite guards. Each is set while a settings change is being copied into the view
        /// list of that kind, so the view-list handler does not write it back into the settings.
        /// </summary>
        private bool isUpdatingGraduatedViewModels;
        private bool isUpdatingRadialViewModels;
        private bool isUpdatingPaintViewModels;
        private bool isUpdatingPathViewModels;
        /// <summary>
        /// Created fresh on each paint press. OnDrag feeds it every drag position and adds only the
        /// points it returns.
        /// </summary>
        private BrushStroke brushStroke;
        private ObservableCollection<GraduatedFilterInfoViewModel> graduatedFilters;
        private ObservableCollection<RadialFilterInfoViewModel> radialFilters;
        private ObservableCollection<PaintFilterInfoViewModel> paintFilters;
        private ObservableCollection<PathFilterInfoViewModel> pathFilters;
        /// <summary>
        /// Set from the hit test on every hover and cleared on hover exit. It can differ from
        /// SelectedItem.
        /// </summary>
        private IAdjustmentsLayerInfoViewModel hoverItem;
        private Action currentAction;
        private RelayCommandOld deleteCommand;
        private RelayCommandOld resetCommand;
        private RelayCommandOld newCommand;
        private PaintMode paintMode;
        private bool isHoverGraduatedFilterInfo;
        private Calretec.Imaging.GraduatedFilterType filterType;
        private Calretec.Engine.Tools.Behaviors.MaskType maskType;
        private double angle;
        /// <summary>
        /// Tool-level defaults copied into each new graduated mask (midPoint) or radial mask
        /// (feather) at creation.
        /// </summary>
        private double midPoint = 0.5;
        private double feather = 0.5;
        private IPathElement editingElement;
        /// <summary>
        /// Left null until the first CreateEditTransaction call builds it. It backs undo and redo
        /// for path editing, separate from the settings sessions used for the other masks.
        /// </summary>
        public Calretec.Core.Undo.UndoService PenUndoService;
        /// <summary>
        /// Transactions that a later CreateEditTransaction may close on its own, each paired with
        /// the type it was opened with.
        /// </summary>
        private readonly Stack<KeyValuePair<PenEditTransaction, SceneEditTransactionType>> transactionStack = new Stack<KeyValuePair<PenEditTransaction, SceneEditTransactionType>>();
        private System.Windows.Media.PathGeometry pathEditorTarget;
        /// <summary>
        /// Holds the single transaction opened by EnsureEditTransaction2 until
        /// CommitEditTransaction2 closes it.
        /// </summary>
        private ISceneEditTransaction editTransaction;
        /// <summary>
        /// Raised once per transaction created and lowered once per commit or cancel. Creation and
        /// completion events fire only at the outermost level, and CanUndo and CanRedo report false
        /// while the count is above zero.
        /// </summary>
        private int openTransactionCount;
        private TargetMap pathEditorTargetMap;

        /// <summary>
        /// The commands are built here rather than on attach, so bindings to them exist before the
        /// tool is first attached.
        /// </summary>
        public MaskBehavior(Editor.DesignSurface.Tools.ToolBehaviorContext toolContext) : base(toolContext)
        {
            InitializeCommands();
        }

        public PathElementSelectionSet PathElementSelectionSet
        {
            get
            {
                return pathElementSelectionSet;
            }
        }

        public PathPartSelectionSet PathPartSelectionSet
        {
            get
            {
                return pathPartSelectionSet;
            }
        }
        /// <summary>
        /// Read from the active view model on every call rather than cached, so it always points at
        /// the settings of whatever image is active at that moment.
        /// </summary>
        Calretec.Engine.Models.MaskSettings GetMaskSettings()
        {
            return this.ActiveViewModel.Settings.Mask;
        }

        /// <summary>
        /// Bound to the UI. Deletion works on whichever mask is selected, of any of the four kinds.
        /// </summary>
        public RelayCommandOld DeleteCommand
        {
            get
            {
                return deleteCommand;
            }
            private set
            {
                deleteCommand = value;
            }
        }

        public RelayCommandOld ResetCommand
        {
            get
            {
                return resetCommand;
            }
            private set
            {
                resetCommand = value;
            }
        }

        public RelayCommandOld NewCommand
        {
            get
            {
                return newCommand;
            }
            private set
            {
                newCommand = value;
            }
        }

        /// <summary>
        /// Delete and New share one availability rule, a non-null selection. Reset instead defers
        /// to the mask settings.
        /// </summary>
        protected void InitializeCommands()
        {
            DeleteCommand = new RelayCommandOld(ExecuteDelete, CanExecuteDelete);
            ResetCommand = new RelayCommandOld(ExecuteReset, CanExecuteReset);
            NewCommand = new RelayCommandOld(ExecuteNew, CanExecuteNew);
        }

        /// <summary>
        /// Hands the reset straight to the mask settings' own command, passing the same parameter
        /// to both execute and can-execute.
        /// </summary>
        void ExecuteReset(object parameter)
        {
            GetMaskSettings().ResetCommand.Execute(parameter);
        }

        bool CanExecuteReset(object parameter)
        {
            return GetMaskSettings().ResetCommand.CanExecute(parameter);
        }

        /// <summary>
        /// Removing from a view list runs the matching On*FiltersChanged handler, which removes the
        /// model from the settings. The *Models flag keeps the settings' own change event from then
        /// trying to remove the view model a second time.
        /// </summary>
        void ExecuteDelete(object parameter)
        {
            if (SelectedItem is GraduatedFilterInfoViewModel)
            {
                isUpdatingGraduatedModels = true;
                GraduatedFilters.Remove(SelectedItem as GraduatedFilterInfoViewModel);
                isUpdatingGraduatedModels = false;
            }
            else if (SelectedItem is RadialFilterInfoViewModel)
            {
                isUpdatingRadialModels = true;
                RadialFilters.Remove(SelectedItem as RadialFilterInfoViewModel);
                isUpdatingRadialModels = false;
            }
            else if (SelectedItem is PaintFilterInfoViewModel)
            {
                isUpdatingPaintModels = true;
                PaintFilters.Remove(SelectedItem as PaintFilterInfoViewModel);
                isUpdatingPaintModels = false;
            }
            else if (SelectedItem is PathFilterInfoViewModel)
            {
                isUpdatingPathModels = true;
                PathFilters.Remove(SelectedItem as PathFilterInfoViewModel);
                isUpdatingPathModels = false;
            }
            // The selection is cleared whichever list was hit, including when the selected item
            // matched none of the four kinds.
            SelectedItem = null;
        }

        /// <summary>
        /// New only drops the selection. With nothing selected, the next press that misses every
        /// mask falls through to a create action of the current MaskType.
        /// </summary>
        void ExecuteNew(object parameter)
        {
            SelectedItem = null;
        }

        bool CanExecuteNew(object parameter)
        {
            return SelectedItem != null;
        }

        bool CanExecuteDelete(object parameter)
        {
            return SelectedItem != null;
        }

        /// <summary>
        /// The four view lists are filled from the settings before any handler is subscribed, so
        /// the initial fill causes no syncing back into the settings.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();
            SelectedItem = null;
            HoverItem = null;
            GraduatedFilters = new ObservableCollection<GraduatedFilterInfoViewModel>();
            RadialFilters = new ObservableCollection<RadialFilterInfoViewModel>();
            PaintFilters = new ObservableCollection<PaintFilterInfoViewModel>();
            PathFilters = new ObservableCollection<PathFilterInfoViewModel>();

            // Each model is wrapped in a new view model, in the same order as the settings list,
            // so indices match on both sides from the start.
            foreach (var filter in GetMaskSettings().GraduatedFilters)
                GraduatedFilters.Add(new GraduatedFilterInfoViewModel(this, filter));

            foreach (var filter in GetMaskSettings().RadialFilters)
                RadialFilters.Add(new RadialFilterInfoViewModel(this, filter));

            foreach (var filter in GetMaskSettings().PaintFilters)
                PaintFilters.Add(new PaintFilterInfoViewModel(this, filter));

            foreach (var filter in GetMaskSettings().PathFilters)
                PathFilters.Add(new PathFilterInfoViewModel(this, filter));

            // Both directions are subscribed: view-list changes update the settings, and settings
            // changes, such as those from undo, update the view lists.
            GraduatedFilters.CollectionChanged += OnGraduatedFiltersChanged;
            RadialFilters.CollectionChanged += OnRadialFiltersChanged;
            PaintFilters.CollectionChanged += OnPaintFiltersChanged;
            PathFilters.CollectionChanged += OnPathFiltersChanged;
            GetMaskSettings().GraduatedFilters.CollectionChanged += OnModelGraduatedFiltersChanged;
            GetMaskSettings().RadialFilters.CollectionChanged += OnModelRadialFiltersChanged;
            GetMaskSettings().PaintFilters.CollectionChanged += OnModelPaintFiltersChanged;
            GetMaskSettings().PathFilters.CollectionChanged += OnModelPathFiltersChanged;


            // The pen helper and the selection sets survive a detach. A later attach only empties
            // the target map, disposing its cached targets.
            if (penHelper == null)
            {
                penHelper = new PenHelper(this, this);
                pathEditorTargetMap = new MaskBehavior.TargetMap(this);
                pathElementSelectionSet = new PathElementSelectionSet(this, new PathElementComparer());
                pathPartSelectionSet = new Calretec.Engine.Tools.Behaviors.PathPartSelectionSet(this, pathElementSelectionSet);
            }
            else
            {
                pathEditorTargetMap.Clear();
            }
            ActiveView.IsMaskAdornerVisible = true;
        }

        /// <summary>
        /// Handlers come off the lists reached through GetMaskSettings at this moment, so those
        /// must be the same settings objects that OnAttach subscribed to.
        /// </summary>
        protected override void OnDetach()
        {
            base.OnDetach();
            ActiveView.IsMaskAdornerVisible = false;

            GraduatedFilters.CollectionChanged -= OnGraduatedFiltersChanged;
            RadialFilters.CollectionChanged -= OnRadialFiltersChanged;
            PaintFilters.CollectionChanged -= OnPaintFiltersChanged;
            PathFilters.CollectionChanged -= OnPathFiltersChanged;
            GetMaskSettings().GraduatedFilters.CollectionChanged -= OnModelGraduatedFiltersChanged;
            GetMaskSettings().RadialFilters.CollectionChanged -= OnModelRadialFiltersChanged;
            GetMaskSettings().PaintFilters.CollectionChanged -= OnModelPaintFiltersChanged;
            GetMaskSettings().PathFilters.CollectionChanged -= OnModelPathFiltersChanged;


            // Setting the lists to null raises property-changed notices, so bound views let go of
            // the detached collections.
            GraduatedFilters = null;
            RadialFilters = null;
            PaintFilters = null;
            PathFilters = null;
        }

        /// <summary>
        /// Replacing the collection does not move its CollectionChanged subscriptions. OnAttach and
        /// OnDetach add and remove those by hand.
        /// </summary>
        public ObservableCollection<GraduatedFilterInfoViewModel> GraduatedFilters
        {
            get
            {
                return graduatedFilters;
            }

            set
            {
                SetAndRaisePropertyChanged(ref graduatedFilters, value, "GraduatedFilters");
            }
        }

        public ObservableCollection<RadialFilterInfoViewModel> RadialFilters
        {
            get
            {
                return radialFilters;
            }
            set
            {
                SetAndRaisePropertyChanged(ref radialFilters, value, "RadialFilters");
            }
        }

        public ObservableCollection<PaintFilterInfoViewModel> PaintFilters
        {
            get
            {
                return paintFilters;
            }
            set
            {
                SetAndRaisePropertyChanged(ref paintFilters, value, "PaintFilters");
            }
        }

        public ObservableCollection<PathFilterInfoViewModel> PathFilters
        {
            get
            {
                return pathFilters;
            }
            set
            {
                SetAndRaisePropertyChanged(ref pathFilters, value, "PathFilters");
            }
        }

        /// <summary>
        /// Copies a change in the settings' graduated list into the view list, and returns at once
        /// if the change started on the view side. Only Add, Remove and Reset are handled; Move and
        /// Replace change nothing here.
        /// </summary>
        void OnModelGraduatedFiltersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (isUpdatingGraduatedModels)
                return;

            isUpdatingGraduatedViewModels = true;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        // Inserting from NewStartingIndex keeps both lists in the same order. Two
                        // models added at index 3 get view models at 3 and 4.
                        var startIndex = e.NewStartingIndex;
                        foreach (Calretec.Engine.Models.GraduatedFilterInfo model in e.NewItems)
                        {
                            GraduatedFilters.Insert(startIndex++, new GraduatedFilterInfoViewModel(this, model));
                            // This selects the last element of the list, which is the new item
                            // only when it was added at the end.
                            SelectedItem = GraduatedFilters.Last();
                        }
                        break;
                    }

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (Calretec.Engine.Models.AdjustmentsLayerInfo model in e.OldItems)
                        {
                            // First throws if no view model wraps the removed model, so the two
                            // lists must be kept in step at all times. The match is by reference.
                            var viewModel = GraduatedFilters.First(item => item.Model == model);
                            GraduatedFilters.Remove(viewModel);

                            // A removed selection falls back to the last remaining item, or to
                            // null when the list is now empty.
                            if (SelectedItem == viewModel)
                                SelectedItem = GraduatedFilters.LastOrDefault();
                        }
                        break;
                    }

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        // Items are removed one by one from the end rather than with Clear, so the
                        // view list raises Remove events. OnGraduatedFiltersChanged then only
                        // drops the selection, because the view-model flag is set.
                        while (GraduatedFilters.Count > 0)
                            GraduatedFilters.RemoveAt(GraduatedFilters.Count - 1);

                        SelectedItem = null;
                        break;
                    }
            }

            isUpdatingGraduatedViewModels = false;
        }

        /// <summary>
        /// Same copying as the graduated handler, applied to radial masks and their pair of flags.
        /// </summary>
        void OnModelRadialFiltersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (isUpdatingRadialModels)
                return;

            isUpdatingRadialViewModels = true;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        var startIndex = e.NewStartingIndex;
                        foreach (Calretec.Engine.Models.RadialFilterInfo model in e.NewItems)
                        {
                            RadialFilters.Insert(startIndex++, new RadialFilterInfoViewModel(this, model));
                            SelectedItem = RadialFilters.Last();
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (Calretec.Engine.Models.AdjustmentsLayerInfo model in e.OldItems)
                        {
                            var viewModel = RadialFilters.First(item => item.Model == model);

                            RadialFilters.Remove(viewModel);

                            if (SelectedItem == viewModel)
                                SelectedItem = RadialFilters.LastOrDefault();
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        while (RadialFilters.Count > 0)
                            RadialFilters.RemoveAt(RadialFilters.Count - 1);

                        SelectedItem = null;
                        break;
                    }
            }
            isUpdatingRadialViewModels = false;

        }

        /// <summary>
        /// Same copying as the graduated handler, applied to paint masks and their pair of flags.
        /// </summary>
        void OnModelPaintFiltersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (isUpdatingPaintModels)
                return;

            isUpdatingPaintViewModels = true;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        var startIndex = e.NewStartingIndex;
                        foreach (Calretec.Engine.Models.PaintFilterInfo model in e.NewItems)
                        {
                            PaintFilters.Insert(startIndex++, new PaintFilterInfoViewModel(this, model));
                            SelectedItem = PaintFilters.Last();
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (Calretec.Engine.Models.AdjustmentsLayerInfo model in e.OldItems)
                        {
                            var viewModel = PaintFilters.First(item => item.Model == model);

                            PaintFilters.Remove(viewModel);

                            if (SelectedItem == viewModel)
                                SelectedItem = PaintFilters.LastOrDefault();
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        while (PaintFilters.Count > 0)
                            PaintFilters.RemoveAt(PaintFilters.Count - 1);

                        SelectedItem = null;
                        break;
                    }
            }
            isUpdatingPaintViewModels = false;

        }

        /// <summary>
        /// Same copying as the graduated handler, applied to path masks and their pair of flags.
        /// </summary>
        void OnModelPathFiltersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (isUpdatingPathModels)
                return;

            isUpdatingPathViewModels = true;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                {
                    var startIndex = e.NewStartingIndex;
                    foreach (Calretec.Engine.Models.PathFilterInfo model in e.NewItems)
                    {
                        PathFilters.Insert(startIndex++, new PathFilterInfoViewModel(this, model));
                        SelectedItem = PathFilters.Last();
                    }
                    break;
                }
            
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                {
                    foreach (Calretec.Engine.Models.AdjustmentsLayerInfo model in e.OldItems)
                    {
                        var viewModel = PathFilters.First(item => item.Model == model);

                        PathFilters.Remove(viewModel);

                        if (SelectedItem == viewModel)
                            SelectedItem = PathFilters.LastOrDefault();
                    }
                    break;
                }
            
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                {
                    while (PathFilters.Count > 0)
                        PathFilters.RemoveAt(PathFilters.Count - 1);

                    SelectedItem = null;
                    break;
                }
            }
            isUpdatingPathViewModels = false;
        }

        /// <summary>
        /// Pushes a change in the graduated view list into the settings. Adds are inserted at the
        /// same index and selected, removes take the model out, and a Reset clears the settings
        /// list.
        /// </summary>
        void OnGraduatedFiltersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This check runs before the guard, so removing the selected item clears the selection
            // even when the removal only mirrors a settings change.
            if (e.OldItems != null && e.OldItems.Contains(SelectedItem))
            {
                SelectedItem = null;
            }

            if (isUpdatingGraduatedViewModels)
                return;

            isUpdatingGraduatedModels = true;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        var startIndex = e.NewStartingIndex;
                        foreach (GraduatedFilterInfoViewModel viewModel in e.NewItems)
                        {
                            // Every added item becomes selected in turn, so after a multi-item add
                            // the last one stays selected.
                            this.GetMaskSettings().GraduatedFilters.Insert(startIndex++, viewModel.Model);
                            SelectedItem = viewModel;
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (GraduatedFilterInfoViewModel viewModel in e.OldItems)
                        {
                            this.GetMaskSettings().GraduatedFilters.Remove(viewModel.Model);
                            if (SelectedItem == viewModel)
                                SelectedItem = GraduatedFilters.LastOrDefault();
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        // A Clear on the view list raises Reset with no OldItems, so the selection
                        // check at the top does not fire. The selection is cleared here instead.
                        this.GetMaskSettings().GraduatedFilters.Clear();
                        SelectedItem = null;
                        break;
                    }
            }
            isUpdatingGraduatedModels = false;
        }

        /// <summary>
        /// Mirror of OnGraduatedFiltersChanged for the radial view list and the radial settings
        /// list.
        /// </summary>
        void OnRadialFiltersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.OldItems.Contains(SelectedItem))
            {
                SelectedItem = null;
            }
            if (isUpdatingRadialViewModels)
                return;

            isUpdatingRadialModels = true;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        var startIndex = e.NewStartingIndex;
                        foreach (RadialFilterInfoViewModel viewModel in e.NewItems)
                        {
                            this.GetMaskSettings().RadialFilters.Insert(startIndex++, viewModel.Model);
                            SelectedItem = viewModel;
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (RadialFilterInfoViewModel viewModel in e.OldItems)
                        {
                            this.GetMaskSettings().RadialFilters.Remove(viewModel.Model);
                            if (SelectedItem == viewModel)
                                SelectedItem = RadialFilters.LastOrDefault();
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        this.GetMaskSettings().RadialFilters.Clear();
                        SelectedItem = null;
                        break;
                    }
            }
            isUpdatingRadialModels = false;
        }

        /// <summary>
        /// Mirror of OnGraduatedFiltersChanged for the paint view list and the paint settings list.
        /// </summary>
        void OnPaintFiltersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.OldItems.Contains(SelectedItem))
            {
                SelectedItem = null;
            }
            if (isUpdatingPaintViewModels)
                return;

            isUpdatingPaintModels = true;

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        var startIndex = e.NewStartingIndex;
                        foreach (PaintFilterInfoViewModel viewModel in e.NewItems)
                        {
                            this.GetMaskSettings().PaintFilters.Insert(startIndex++, viewModel.Model);
                            SelectedItem = viewModel;
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (PaintFilterInfoViewModel viewModel in e.OldItems)
                        {
                            this.GetMaskSettings().PaintFilters.Remove(viewModel.Model);
                            if (SelectedItem == viewModel)
                                SelectedItem = PaintFilters.LastOrDefault();
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        this.GetMaskSettings().PaintFilters.Clear();
                        SelectedItem = null;
                        break;
                    }
            }
            isUpdatingPaintModels = false;
        }

        /// <summary>
        /// Mirror of OnGraduatedFiltersChanged for the path view list and the path settings list.
        /// CreatePathElement, RemovePath, MakeCompoundPath and FinalizePath all reach the settings
        /// through here.
        /// </summary>
        void OnPathFiltersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && e.OldItems.Contains(SelectedItem))
            {
                SelectedItem = null;
            }
            if (isUpdatingPathViewModels) return;
            isUpdatingPathModels = true;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        var startIndex = e.NewStartingIndex;
                        foreach (PathFilterInfoViewModel viewModel in e.NewItems)
                        {
                            this.GetMaskSettings().PathFilters.Insert(startIndex++, viewModel.Model);
                            SelectedItem = viewModel;
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        foreach (PathFilterInfoViewModel viewModel in e.OldItems)
                        {
                            this.GetMaskSettings().PathFilters.Remove(viewModel.Model);
                            if (SelectedItem == viewModel)
                                SelectedItem = PathFilters.LastOrDefault();
                        }
                        break;
                    }
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    {
                        this.GetMaskSettings().PathFilters.Clear();
                        SelectedItem = null;
                        break;
                    }
            }
            isUpdatingPathModels = false;
        }

        public IAdjustmentsLayerInfoViewModel HoverItem
        {
            get
            {
                return hoverItem;
            }
            set
            {
                SetAndRaisePropertyChanged(ref hoverItem, value, "HoverItem");
            }
        }

        /// <summary>
        /// Raises its change notice only when the value really changes. The setter in OnButtonDown
        /// that turns Paint_Create into Paint_Append therefore notifies twice within one press.
        /// </summary>
        public Action CurrentAction
        {
            get
            {
                return currentAction;
            }

            set
            {
                if (currentAction == value)
                    return;

                currentAction = value;
                RaisePropertyChanged("CurrentAction");
            }
        }

        public System.Windows.Media.PathGeometry PathEditorTarget { get => pathEditorTarget; set => pathEditorTarget = value; }

        /// <summary>
        /// Classifies what a press at this point would do and which mask it would act on. The
        /// selected mask's handles are tried first, then the centres (or first points) of the other
        /// masks, and only then does it fall back to creating a mask of the current MaskType. The
        /// grab radius is 9 screen pixels turned into image units, so at zoom 2 it is 4.5.
        /// </summary>
        Action HitTest(Point position, out IAdjustmentsLayerInfoViewModel item)
        {
            // Divides by the zoom so the handle hit area stays the same size on screen at any zoom
            // level.
            var tolerance = 9d / ActiveView.ZoomFactor;

            // Only the selected mask's own handles are tested here. A press on a graduated or
            // radial mask that misses every handle goes on to the scans below.
            if (this.SelectedItem != null)
            {
                if (this.SelectedItem is GraduatedFilterInfoViewModel)
                {
                    var graduatedFilter = (GraduatedFilterInfoViewModel)this.SelectedItem;
                    // The handles are tested in this order, so where they overlap the earlier one
                    // wins. On a freshly created gradient the start point, centre and end point
                    // all coincide, and the start point is the one picked.
                    if (position.Distance(graduatedFilter.StartPoint) < tolerance)
                    {
                        item = graduatedFilter;
                        return Action.Graduated_MoveGradientStartPoint;
                    }
                    if (position.Distance(graduatedFilter.Center) < tolerance)
                    {
                        item = graduatedFilter;
                        return Action.Graduated_MoveGradient;
                    }
                    if (position.Distance(graduatedFilter.EndPoint) < tolerance)
                    {
                        item = graduatedFilter;
                        return Action.Graduated_MoveGradientEndPoint;
                    }
                    // The start, end and arrow lines are tested by distance from the line, after
                    // all the point handles. A press near both a point and a line is therefore
                    // treated as a point drag.
                    if (graduatedFilter.StartLine.GetDistanceFromPoint(position) < tolerance)
                    {
                        item = graduatedFilter;
                        return Action.Graduated_MoveGradientStartLine;
                    }
                    if (graduatedFilter.EndLine.GetDistanceFromPoint(position) < tolerance)
                    {
                        item = graduatedFilter;
                        return Action.Graduated_MoveGradientEndLine;
                    }
                    if (graduatedFilter.ArrowLine.GetDistanceFromPoint(position) < tolerance)
                    {
                        item = graduatedFilter;
                        return Action.Graduated_RotateGradient;
                    }
                }
                else if (this.SelectedItem is RadialFilterInfoViewModel)
                {
                    var radialFilter = (RadialFilterInfoViewModel)this.SelectedItem;
                    // The centre is tested before the four axis points. On an ellipse smaller than
                    // the tolerance, a press there moves the ellipse instead of resizing it.
                    if (position.Distance(radialFilter.Center) < tolerance)
                    {
                        item = radialFilter;
                        return Action.Radial_MoveGradient;
                    }
                    if (position.Distance(radialFilter.LeftPoint) < tolerance)
                    {
                        item = radialFilter;
                        return Action.Radial_MoveGradientLeftPoint;
                    }
                    if (position.Distance(radialFilter.TopPoint) < tolerance)
                    {
                        item = radialFilter;
                        return Action.Radial_MoveGradientTopPoint;
                    }
                    if (position.Distance(radialFilter.RightPoint) < tolerance)
                    {
                        item = radialFilter;
                        return Action.Radial_MoveGradientRightPoint;
                    }
                    if (position.Distance(radialFilter.BottomPoint) < tolerance)
                    {
                        item = radialFilter;
                        return Action.Radial_MoveGradientBottomPoint;
                    }
                    // The outer-ring distance is kept because the rotate band below reuses it.
                    // Anything within three tolerances of the outer ring that is not caught as a
                    // resize counts as a rotate.
                    var outerDistance = radialFilter.GetDistance(position);
                    if (outerDistance < tolerance)
                    {
                        item = radialFilter;
                        return Action.Radial_ResizeOuter;
                    }
                    var innerDistance = radialFilter.GetDistanceInner(position);
                    if (innerDistance < tolerance)
                    {
                        item = radialFilter;
                        return Action.Radial_ResizeInner;
                    }
                    // At zoom 1 the tolerance is 9, so this rotate band reaches out to 27 units
                    // from the outer ring. Any press closer than 9 to either ring has already been
                    // caught as a resize.
                    if (outerDistance < 3 * tolerance)
                    {
                        item = radialFilter;
                        return Action.Radial_RotateGradient;
                    }
                }
                else if (this.SelectedItem is PathFilterInfoViewModel)
                {
                    // A selected path mask has no handles of its own here. Whether a press appends
                    // to it is decided after the scan over the other masks below.
                    var pathFilter = (PathFilterInfoViewModel)this.SelectedItem;
                    item = pathFilter;
                }
                else if (this.SelectedItem is PaintFilterInfoViewModel)
                {
                    var paintFilter = (PaintFilterInfoViewModel)this.SelectedItem;
                    // A paint mask is grabbed at the first point of its first stroke. This assumes
                    // it always has at least one stroke with at least one point.
                    if (position.Distance(paintFilter.Strokes[0].Points[0]) < tolerance)
                    {
                        item = paintFilter;
                        return Action.Paint_Move;
                    }
                    // Any press that misses the first point appends to the selected paint mask.
                    // While a paint mask is selected, the other masks below are therefore never
                    // reached.
                    item = this.SelectedItem;
                    return Action.Paint_Append;
                }
            }

            // The selected item is skipped here because its own handles were handled above. Ties
            // resolve in order: graduated, then radial, then paint, then path.
            foreach (var graduatedFilter in GraduatedFilters)
            {
                if (graduatedFilter != SelectedItem && position.Distance(graduatedFilter.Center) < tolerance)
                {
                    item = graduatedFilter;
                    return Action.Select;
                }
            }
            foreach (var radialFilter in RadialFilters)
            {
                if (radialFilter != SelectedItem && position.Distance(radialFilter.Center) < tolerance)
                {
                    item = radialFilter;
                    return Action.Select;
                }
            }
            foreach (var paintFilter in PaintFilters)
            {
                if (paintFilter != SelectedItem && position.Distance(paintFilter.Strokes[0].Points[0]) < tolerance)
                {
                    item = paintFilter;
                    return Action.Select;
                }
            }
            foreach (var pathFilter in PathFilters)
            {
                if (pathFilter != SelectedItem && position.Distance(pathFilter.StartPoint) < tolerance)
                {
                    item = pathFilter;
                    return Action.Select;
                }
            }
            // A path mask's centre is never tested. Other path masks are picked by their start
            // point, and a press anywhere else either continues the selected path or falls through
            // to a create.
            if (SelectedItem != null && SelectedItem is PathFilterInfoViewModel)
            {
                var selectedPathFilter = (PathFilterInfoViewModel)SelectedItem;
                item = SelectedItem;
                // Reached only when the selected item is a path. It appends only while the last
                // figure is still open.
                if (selectedPathFilter.PathGeometry.Figures.Count > 0 && !System.Windows.Media.PathGeometryHelper.GetLastFigure(selectedPathFilter.PathGeometry).IsClosed)
                {
                    return Action.Path_Append;
                }
            }

            // No mask is involved in a create, so the out item is cleared before the action is
            // chosen.
            item = null;
            // Throws when MaskType has no matching create action. Any new MaskType value needs a
            // case added here.
            switch (MaskType)
            {
                case MaskType.Graduated:
                    return Action.Graduated_Create;
                case MaskType.Radial:
                    return Action.Radial_Create;
                case MaskType.Brush:
                    return Action.Paint_Create;
                case MaskType.Path:
                    return Action.Path_Create;
                default:
                    // Reached when MaskType holds a value with no case above.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Runs the hit test, then starts the matching action. A create action builds the model and
        /// opens a settings-change session, which OnDragEnd or OnClickEnd later commits or
        /// discards. Afterwards the starting geometry is snapshotted, because OnDrag always applies
        /// the total offset to these snapshots rather than adding up small deltas.
        /// </summary>
        protected override bool OnButtonDown(Point pointerPosition, int clickCount)
        {
            // Recorded on every pointer event so that other code can read the current position.
            PointerPosition = pointerPosition;

            CurrentAction = HitTest(pointerPosition, out IAdjustmentsLayerInfoViewModel item);
            if (CurrentAction == Action.Graduated_Create)
            {
                // Start and end begin equal. OnDragEnd discards the new gradient if a drag never
                // separates them.
                var startPoint = PointToNormalizedPoint(pointerPosition);
                // Every adjustment value below is copied from the behavior's current tool values,
                // so a new mask starts with what the panel shows at that moment.
                var graduatedFilterInfo = new Calretec.Engine.Models.GraduatedFilterInfo(startPoint, startPoint);
                graduatedFilterInfo.Exposure = Exposure;
                graduatedFilterInfo.Temperature = Temperature;
                graduatedFilterInfo.Saturation = Saturation;
                graduatedFilterInfo.Contrast = Contrast;
                graduatedFilterInfo.Brightness= Brightness;
                graduatedFilterInfo.Vibrance = Vibrance;
                graduatedFilterInfo.Blur = Blur;
                graduatedFilterInfo.Clarity = Clarity;
                graduatedFilterInfo.Sharpness = Sharpness;
                graduatedFilterInfo.InvertMask = InvertMask;
                graduatedFilterInfo.FilterType = FilterType;
                graduatedFilterInfo.MidPoint = MidPoint;
                item = new GraduatedFilterInfoViewModel(this, graduatedFilterInfo);
                // Setting this flag suppresses the model-to-view echo while the view collection
                // pushes the new item into the settings. Without it the item would be inserted
                // twice.
                isUpdatingGraduatedModels = true;
                // The settings-change session must be opened before the Add so that the insertion
                // into the model is recorded inside it.
                ActiveViewModel.BeginSettingsChanges("Add Graduated Filter");
                GraduatedFilters.Add(item as GraduatedFilterInfoViewModel);
                isUpdatingGraduatedModels = false;
            }
            else if (CurrentAction == Action.Radial_Create)
            {
                // The tiny non-zero radii give the ellipse a valid size before the first drag.
                // OnDragEnd and OnClickEnd drop it if it never grows past 0.001.
                var radialFilterInfo = new Calretec.Engine.Models.RadialFilterInfo(PointToNormalizedPoint(pointerPosition), 0.000001, 0.000001);
                radialFilterInfo.Exposure = Exposure;
                radialFilterInfo.Temperature = Temperature;
                radialFilterInfo.Saturation = Saturation;
                radialFilterInfo.Contrast = Contrast;
                radialFilterInfo.Brightness= Brightness;
                radialFilterInfo.Vibrance = Vibrance;
                radialFilterInfo.Blur = Blur;
                radialFilterInfo.Clarity = Clarity;
                radialFilterInfo.Sharpness = Sharpness;
                radialFilterInfo.InvertMask = InvertMask;
                radialFilterInfo.Feather = Feather;
                item = new RadialFilterInfoViewModel(this, radialFilterInfo);
                // Same flag and session order as the graduated create, so the new radial model is
                // added to the settings once and within the session.
                isUpdatingRadialModels = true;
                ActiveViewModel.BeginSettingsChanges("Add Radial Filter");
                RadialFilters.Add(item as RadialFilterInfoViewModel);
                isUpdatingRadialModels = false;
            }
            else if (CurrentAction == Action.Path_Create)
            {
                // A new path is started by the pen helper and its result is returned at once. No
                // snapshot is taken and the base class never sees this press.
                return penHelper.OnButtonDown(pointerPosition);
            }
            else if (CurrentAction == Action.Paint_Create || CurrentAction == Action.Paint_Append)
            {
                // BrushRadius is in screen pixels. It is divided by the zoom and then made
                // relative to the image, so the brush looks the same size at any zoom.
                var radius = RadiusAbsoluteToRelative(BrushRadius / (double)ActiveView.ZoomFactor);
                var normalizedPoint = PointToNormalizedPoint(pointerPosition);
                // BrushStroke works in the same pointer coordinates that OnDrag later passes to
                // Append, so it is given the zoom-adjusted radius before normalisation, together
                // with the tool Feather.
                brushStroke = new BrushStroke(BrushRadius / (double)ActiveView.ZoomFactor, Feather, 0.25);
                brushStroke.Begin(pointerPosition);

                // The feather slider is stored inverted as a hardness value: a feather of 0.2
                // gives 0.8. The mode and the mask flag are stored as 1 or 0.
                var strokeInfo = new Calretec.Engine.Models.StrokeInfo(normalizedPoint, radius, 1 - BrushFeather, 1, 1, PaintMode == PaintMode.Positive ? 1 : 0, BrushMask ? 1 : 0);

                if (CurrentAction == Action.Paint_Create)
                {
                    var paintFilterInfo = new Calretec.Engine.Models.PaintFilterInfo(strokeInfo);
                    paintFilterInfo.Exposure = Exposure;
                    paintFilterInfo.Temperature = Temperature;
                    paintFilterInfo.Saturation = Saturation;
                    paintFilterInfo.Contrast = Contrast;
                    paintFilterInfo.Brightness= Brightness;
                    paintFilterInfo.Vibrance = Vibrance;
                    paintFilterInfo.Blur = Blur;
                    paintFilterInfo.Clarity = Clarity;
                    paintFilterInfo.Sharpness = Sharpness;
                    paintFilterInfo.InvertMask = InvertMask;

                    item = new PaintFilterInfoViewModel(this, paintFilterInfo);
                    // The session opened here stays open across the drag. Because the action has
                    // by then become Paint_Append, it is committed by OnDragEnd's general branch
                    // or by OnClickEnd.
                    isUpdatingPaintModels = true;
                    ActiveViewModel.BeginSettingsChanges("Add Paint Filter");
                    PaintFilters.Add(item as PaintFilterInfoViewModel);
                    isUpdatingPaintModels = false;
                    // After the first dab, later drags extend this same stroke, the same as in
                    // append mode.
                    CurrentAction = Action.Paint_Append;
                }
                else
                {
                    // Safe only because HitTest returns Paint_Append just while the selected item
                    // is a paint mask.
                    var paintFilter = (PaintFilterInfoViewModel)SelectedItem;
                    var lastStroke = paintFilter.Strokes.Last();
                    // In negative mode the density is inverted before the comparison, so a density
                    // of 0.8 compares as 0.2.
                    var opacity = PaintMode == PaintMode.Positive ? BrushDensity : 1 - BrushDensity;
                    var mask = BrushMask ? 1 : 0;
                    // New points join the last stroke only when all of its brush parameters still
                    // match. Otherwise a new stroke is started, so that strokes keep uniform
                    // parameters.
                    if (lastStroke.Hardness.IsClose(Feather) && lastStroke.Model.Radius.IsClose(radius) && lastStroke.Opacity.IsClose(opacity) && lastStroke.Mask.IsClose(mask))
                    {
                        // The array is copied, extended and reassigned rather than changed in
                        // place, so the Points setter sees a new array.
                        var points = new List<Point>(lastStroke.Points);
                        points.Add(pointerPosition);
                        lastStroke.Points = points.ToArray();
                    }
                    else
                    {
                        paintFilter.Strokes.Add(new StrokeInfoViewModel(this, strokeInfo));
                    }
                }
            }
            else if (CurrentAction == Action.Select)
            {
                // Select only changes the selection. The SelectedItem setter also switches
                // MaskType to the picked mask's kind.
                SelectedItem = item;
            }

            // The snapshot is taken from the item found or created by this press, which may differ
            // from what was selected before it.
            if (item != null)
            {
                if (item is GraduatedFilterInfoViewModel)
                {
                    var graduatedFilter = (GraduatedFilterInfoViewModel)item;
                    initialStartPoint = graduatedFilter.StartPoint;
                    initialEndPoint = graduatedFilter.EndPoint;
                    initialMidPoint = graduatedFilter.MidPoint;
                }
                else if (item is RadialFilterInfoViewModel)
                {
                    var radialFilter = (RadialFilterInfoViewModel)item;
                    initialCenter = radialFilter.Center;
                    initialRadiusX = radialFilter.RadiusX;
                    initialRadiusY = radialFilter.RadiusY;
                    initialAngle = radialFilter.Angle;
                }
                else if (item is PaintFilterInfoViewModel)
                {
                    var paintFilter = (PaintFilterInfoViewModel)item;
                    initialStrokePoints = new List<List<Point>>();
                    foreach (var stroke in paintFilter.Strokes)
                    {
                        // Copies the points so the drag moves the mask from a fixed origin instead
                        // of from points that have already been moved.
                        initialStrokePoints.Add(stroke.Points.ToList());
                    }
                }
                else if (item is PathFilterInfoViewModel)
                {
                    // Path masks hand all press handling over to the pen helper and skip the base
                    // class.
                    return penHelper.OnButtonDown(pointerPosition);
                }
            }
            // After any non-path press the flag simply tracks whether something is now selected.
            IsHoverGraduatedFilterInfo = SelectedItem != null;
            return base.OnButtonDown(pointerPosition, clickCount);
        }

        /// <summary>
        /// The static field is updated only when the value really changes. The same holds for the
        /// other three brush settings below.
        /// </summary>
        public double BrushRadius
        {
            get
            {
                return brushRadius;
            }
            set
            {
                if (!SetAndRaisePropertyChanged(ref brushRadius, value, "BrushRadius"))
                    return;

                LastBrushRadius = value;
            }
        }

        public double BrushFeather
        {
            get
            {
                return brushFeather;
            }
            set
            {
                if (!SetAndRaisePropertyChanged(ref brushFeather, value, "BrushFeather"))
                    return;

                LastBrushFeather = value;
            }
        }

        public double BrushDensity
        {
            get
            {
                return brushDensity;
            }
            set
            {
                if (!SetAndRaisePropertyChanged(ref brushDensity, value, "BrushDensity"))
                    return;

                LastBrushDensity = value;
            }
        }

        public bool BrushMask
        {
            get
            {
                return brushMask;
            }
            set
            {
                if (!SetAndRaisePropertyChanged(ref brushMask, value, "BrushMask"))
                    return;

                LastBrushMask = value;
            }
        }

        /// <summary>
        /// Picks positive or negative painting. It decides both the mode value stored in new
        /// strokes and whether BrushDensity is inverted when matching the last stroke.
        /// </summary>
        public PaintMode PaintMode
        {
            get
            {
                return paintMode;
            }
            set
            {
                SetAndRaisePropertyChanged(ref paintMode, value, "PaintMode");
            }
        }

        /// <summary>
        /// Moves whatever CurrentAction names, always measured from the snapshot taken at
        /// button-down plus the total drag offset. If the action and the selected type do not
        /// match, the call falls through to the base class.
        /// </summary>
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            PointerPosition = dragCurrentPosition;

            // The offset is the total movement since the press, not since the previous drag event.
            var offset = dragCurrentPosition - dragStartPosition;

            if (SelectedItem != null)
            {
                if (SelectedItem is GraduatedFilterInfoViewModel)
                {
                    var graduatedFilter = (GraduatedFilterInfoViewModel)SelectedItem;
                    if (CurrentAction == Action.Graduated_Create)
                    {
                        // Snaps the drag direction to 24 steps (15° apart) while Shift is held.
                        if (IsShiftDown)
                            offset = offset.Snap(24);

                        // While a gradient is being created, dragging moves the start point away
                        // from the fixed end point left at the press position.
                        graduatedFilter.StartPoint = dragStartPosition + offset;
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_MoveGradientStartPoint)
                    {
                        // Only the dragged point moves; the other point stays at its button-down
                        // position.
                        graduatedFilter.StartPoint = initialStartPoint + offset;
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_MoveGradientEndPoint)
                    {
                        graduatedFilter.EndPoint = initialEndPoint + offset;
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_MoveGradient)
                    {
                        // The move opens its own settings session on the first drag event only.
                        // OnDragEnd's general branch later commits it.
                        if (!ActiveViewModel.IsInSettingsChanges)
                            ActiveViewModel.BeginSettingsChanges("Move Gradient");

                        graduatedFilter.StartPoint = initialStartPoint + offset;
                        graduatedFilter.EndPoint = initialEndPoint + offset;
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_MoveGradientStartLine)
                    {
                        // Projects the drag onto the gradient axis, so the start line only slides
                        // along the axis and the end point stays put.
                        var direction = initialStartPoint - initialEndPoint;
                        direction.Normalize();
                        var plane = new System.Windows.Plane(direction, initialEndPoint);
                        double startDistance = plane.GetSignedDistanceFromPoint(initialStartPoint);
                        var dragStartDistance = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        var delta = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dragStartDistance;
                        // Example: with the start 100 units from the end along the axis and a drag
                        // 30 units back toward the end, newDistance is 70. The start point then
                        // lands 70 units from the fixed end point.
                        var newDistance = startDistance + delta;
                        graduatedFilter.StartPoint = initialEndPoint + direction * newDistance;
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_MoveGradientEndLine)
                    {
                        // The start-line case with the roles swapped: the start point stays fixed
                        // and the end point slides along the axis.
                        var direction = initialEndPoint - initialStartPoint;
                        direction.Normalize();
                        var plane = new System.Windows.Plane(direction, initialStartPoint);
                        double endDistance = plane.GetSignedDistanceFromPoint(initialEndPoint);
                        var dragStartDistance = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        var delta = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dragStartDistance;
                        var newDistance = endDistance + delta;
                        graduatedFilter.EndPoint = initialStartPoint + direction * newDistance;
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_ModeMidLine0)
                    {
                        var direction = initialEndPoint - initialStartPoint;
                        direction.Normalize();
                        var plane = new System.Windows.Plane(direction, initialStartPoint);
                        // A zero-length gradient would divide by zero below. The midline drags
                        // assume start and end points that differ.
                        var length = initialStartPoint.Distance(initialEndPoint);
                        var midDistance = length * initialMidPoint;
                        var dragStartDistance = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        var delta = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dragStartDistance;
                        // Turns the projected distance into a fraction of the gradient length.
                        // With a length of 100, an initial midpoint of 0.5 and a 20-unit drag, it
                        // becomes 0.7, clamped to 0 to 1.
                        MidPoint = ((midDistance + delta) / length).Clamp(0, 1);
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_ModeMidLine2)
                    {
                        // The measurement covers only the half from the centre to the end point.
                        // With a half-length of 50, a midpoint of 0.5 and a 10-unit drag outward,
                        // MidPoint becomes 0.7.
                        var center = initialStartPoint.Midpoint(initialEndPoint);
                        var direction = initialEndPoint - center;
                        direction.Normalize();
                        var plane = new System.Windows.Plane(direction, center);
                        var length = center.Distance(initialEndPoint);
                        var midDistance = length * initialMidPoint;
                        var dragStartDistance = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        var delta = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dragStartDistance;
                        MidPoint = ((midDistance + delta) / length).Clamp(0, 1);
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_ModeMidLine1)
                    {
                        // The same as the case above, but measured along the half from the centre
                        // toward the start point.
                        var center = initialStartPoint.Midpoint(initialEndPoint);
                        var direction = initialStartPoint - center;
                        direction.Normalize();
                        var plane = new System.Windows.Plane(direction, center);
                        var length = center.Distance(initialStartPoint);
                        var midDistance = length * initialMidPoint;
                        var dragStartDistance = plane.GetSignedDistanceFromPoint(dragStartPosition);
                        var delta = plane.GetSignedDistanceFromPoint(dragCurrentPosition) - dragStartDistance;
                        MidPoint = ((midDistance + delta) / length).Clamp(0, 1);
                        return true;
                    }
                    else if (CurrentAction == Action.Graduated_RotateGradient)
                    {
                        // Rotation opens its own session on the first drag event, as the move
                        // does, and OnDragEnd commits it.
                        if (!ActiveViewModel.IsInSettingsChanges)
                            ActiveViewModel.BeginSettingsChanges("Rotate Gradient");

                        // Rotates about the fixed midpoint and keeps the original half-length, so
                        // the gradient turns without stretching.
                        var center = initialStartPoint.Midpoint(initialEndPoint);
                        var startAngle = (initialStartPoint - center).AngleInDegrees();
                        var radiusVector = new Vector(initialStartPoint.Distance(center), 0);
                        var dragStartAngle = (dragStartPosition - center).AngleInDegrees();
                        var deltaAngle = (dragCurrentPosition - center).AngleInDegrees() - dragStartAngle;
                        // The gradient turns by the angle the pointer has swept around the centre
                        // since the press. With Shift held, the result is snapped in 15° steps.
                        var newAngle = startAngle + deltaAngle;
                        if (IsShiftDown)
                            newAngle = System.MathHelper.SnapToAngle(newAngle, 15);

                        var rotated = radiusVector.Rotated(newAngle);
                        graduatedFilter.StartPoint = center + rotated;
                        // The rotated vector is added for the start and subtracted for the end, so
                        // the two points stay on opposite sides of the centre.
                        graduatedFilter.EndPoint = center - rotated;
                        return true;
                    }
                }
                else if (SelectedItem is RadialFilterInfoViewModel)
                {
                    var radialFilter = (RadialFilterInfoViewModel)SelectedItem;
                    if (CurrentAction == Action.Radial_Create)
                    {
                        if (radialFilter != null)
                        {
                            // The offset is signed, so its absolute value is taken to keep the
                            // radii positive whichever way the drag goes.
                            radialFilter.RadiusX = Math.Abs(offset.X);
                            // A drag of (-40, 25) from the press gives radii of 40 and 25, with
                            // the centre fixed at the press point.
                            radialFilter.RadiusY = Math.Abs(offset.Y);
                            CommitEditTransaction();
                            return true;
                        }
                    }
                    else if (CurrentAction == Action.Radial_MoveGradient)
                    {
                        if (radialFilter != null)
                        {
                            // The centre follows the drag while the radii and angle stay at their
                            // snapshot values.
                            radialFilter.Center = initialCenter + offset;
                            return true;
                        }
                    }
                    else if (CurrentAction == Action.Radial_MoveGradientRightPoint || CurrentAction == Action.Radial_MoveGradientLeftPoint)
                    {
                        if (radialFilter != null)
                        {
                            // Uses the unit vector of the rotated X axis pointing toward the
                            // dragged handle. Dragging away from the centre along it therefore
                            // grows RadiusX whichever side is held.
                            var axis = new Vector((CurrentAction == Action.Radial_MoveGradientRightPoint) ? initialRadiusX : -initialRadiusX, 0).Rotated(initialAngle);
                            axis.Normalize();
                            var dragStartProjection = (dragStartPosition - initialCenter).Dot(axis);
                            var delta = (dragCurrentPosition - initialCenter).Dot(axis) - dragStartProjection;
                            // Takes the absolute value so that dragging past the centre flips the
                            // side instead of giving a negative radius.
                            radialFilter.RadiusX = Math.Abs(initialRadiusX + delta);
                            return true;
                        }
                    }
                    else if (CurrentAction == Action.Radial_MoveGradientTopPoint || CurrentAction == Action.Radial_MoveGradientBottomPoint)
                    {
                        if (radialFilter != null)
                        {
                            // RadiusY is handled like the X case, along the rotated Y axis. Bottom
                            // uses +RadiusY and Top uses -RadiusY, so dragging outward always
                            // grows the radius.
                            var axis = new Vector(0, (CurrentAction == Action.Radial_MoveGradientBottomPoint) ? initialRadiusY : -initialRadiusY).Rotated(initialAngle);
                            axis.Normalize();
                            var dragStartProjection = (dragStartPosition - initialCenter).Dot(axis);
                            var delta = (dragCurrentPosition - initialCenter).Dot(axis) - dragStartProjection;
                            radialFilter.RadiusY = Math.Abs(initialRadiusY + delta);
                            return true;
                        }
                    }
                    else if (CurrentAction == Action.Radial_ResizeOuter)
                    {
                        if (radialFilter != null)
                        {
                            var dragStartDistance = dragStartPosition.Distance(initialCenter);
                            // Scales both radii by the ratio of current to initial pointer
                            // distance from the centre, which keeps the aspect ratio. A drag from
                            // 50 to 75 units out scales by 1.5. Ratios of 0.001 or less are
                            // ignored so the ellipse cannot collapse.
                            var outer = dragCurrentPosition.Distance(initialCenter) / dragStartDistance;
                            if (outer > 0.001)
                            {
                                radialFilter.RadiusX = Math.Abs(initialRadiusX * outer);
                                radialFilter.RadiusY = Math.Abs(initialRadiusY * outer);
                            }
                            CommitEditTransaction();
                            return true;
                        }
                    }
                    else if (CurrentAction == Action.Radial_ResizeInner)
                    {
                        if (radialFilter != null)
                        {
                            // The inner ring is resized the same way as the outer one, by scaling
                            // both radii with the distance ratio. OnDragEnd checks the radii size
                            // only for create and outer resize.
                            var dragStartDistance = dragStartPosition.Distance(initialCenter);
                            var inner = dragCurrentPosition.Distance(initialCenter) / dragStartDistance;
                            if (inner > 0.001)
                            {
                                radialFilter.RadiusX = Math.Abs(initialRadiusX * inner);
                                radialFilter.RadiusY = Math.Abs(initialRadiusY * inner);
                            }
                            CommitEditTransaction();
                            return true;
                        }
                    }
                    else if (CurrentAction == Action.Radial_RotateGradient)
                    {
                        if (radialFilter != null)
                        {
                            // The new angle is the angle at button-down plus the angle the pointer
                            // has swept around the fixed centre since the press.
                            var dragStartAngle = (dragStartPosition - initialCenter).AngleInDegrees();
                            var newAngle = initialAngle + ((dragCurrentPosition - initialCenter).AngleInDegrees() - dragStartAngle);
                            if (IsShiftDown)
                                newAngle = System.MathHelper.SnapToAngle(newAngle, 15);

                            radialFilter.Angle = newAngle;
                            return true;
                        }
                    }
                }
                else if (SelectedItem is PaintFilterInfoViewModel)
                {
                    var paintFilter = (PaintFilterInfoViewModel)SelectedItem;
                    if (CurrentAction == Action.Paint_Append)
                    {
                        var lastStroke = paintFilter.Strokes.Last();
                        var points = new List<Point>(lastStroke.Points);
                        // The brush stroke thins the drag into the points to add. The array is
                        // replaced only when it grew, which avoids needless change notifications.
                        foreach (Point point in brushStroke.Append(dragCurrentPosition))
                            points.Add(point);

                        if (lastStroke.Points.Length < points.Count)
                            lastStroke.Points = points.ToArray();

                        return true;
                    }
                    else if (CurrentAction == Action.Paint_Move)
                    {
                        // Moving a paint mask opens a session on the first drag event, and
                        // OnDragEnd's general branch commits it.
                        if (!ActiveViewModel.IsInSettingsChanges)
                            ActiveViewModel.BeginSettingsChanges("Move Gradient");

                        // Each stroke is rebuilt from its button-down copy. This relies on the
                        // stroke count staying the same during the drag.
                        for (var strokeIndex = 0; strokeIndex < initialStrokePoints.Count; strokeIndex++)
                        {
                            var movedPoints = new List<Point>();
                            foreach (Point point in initialStrokePoints[strokeIndex])
                                movedPoints.Add(point + offset);

                            paintFilter.Strokes[strokeIndex].Points = movedPoints.ToArray();
                        }
                        return true;
                    }
                }
            }

            // Reached when the action does not fit the selected kind, such as any path action, or
            // when nothing is selected.
            return base.OnDrag(dragStartPosition, dragCurrentPosition);
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            PointerPosition = dragEndPosition;

            // The new gradient is committed only if the drag separated start and end. Otherwise
            // the session is ended without keeping the filter.
            if (CurrentAction == Action.Graduated_Create)
            {
                // Safe because OnButtonDown added and selected the new gradient for this action.
                var graduatedFilter = (GraduatedFilterInfoViewModel)SelectedItem;
                if (graduatedFilter.StartPoint != graduatedFilter.EndPoint)
                    ActiveViewModel.EndSettingsChanges(true, true);
                else
                    ActiveViewModel.EndSettingsChanges(false, true);
            }
            else if (CurrentAction == Action.Radial_Create || CurrentAction == Action.Radial_ResizeOuter)
            {
                var radialFilter = (RadialFilterInfoViewModel)SelectedItem;
                // Creating or outer-resizing is committed only if both radii exceed 0.001. A
                // degenerate ellipse is rolled back.
                if (radialFilter.RadiusX > 0.001 && radialFilter.RadiusY > 0.001)
                    ActiveViewModel.EndSettingsChanges(true, true);
                else
                    ActiveViewModel.EndSettingsChanges(false, true);
            }
            else
            {
                // Any other drag commits a session left open, such as one opened for a move or
                // rotate, or the session from a paint create that has since turned into
                // Paint_Append.
                if (ActiveViewModel.IsInSettingsChanges)
                    ActiveViewModel.EndSettingsChanges(true, true);
            }

            // Cleared before the base call, so the base drag-end logic sees no action still in
            // progress.
            CurrentAction = Action.None;
            return base.OnDragEnd(dragStartPosition, dragEndPosition);
        }

        /// <summary>
        /// Closes the session for a press that ended without a drag.
        /// </summary>
        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            PointerPosition = pointerPosition;
            // A plain click during create never dragged, so the zero-size filter that was just
            // added is discarded.
            if (CurrentAction == Action.Graduated_Create || CurrentAction == Action.Radial_Create)
            {
                ActiveViewModel.EndSettingsChanges(false, true);
            }
            else if (CurrentAction == Action.Path_TangentUpdate)
            {
                ActiveViewModel.EndSettingsChanges(true, true);
            }
            else if (CurrentAction == Action.Paint_Append && ActiveViewModel.IsInSettingsChanges)
            {
                // A single-click paint create has already turned into Paint_Append, so its one-dab
                // mask is committed here. Appending to an existing mask opens no session, so
                // nothing is ended for it.
                ActiveViewModel.EndSettingsChanges(true, true);
            }

            CurrentAction = Action.None;
            return base.OnClickEnd(pointerPosition, clickCount);
        }

        protected override bool OnKey(System.Windows.Input.Key key, bool isDown)
        {
            // Delete is consumed even when nothing is selected, so the key never reaches the base
            // behavior.
            if (key == System.Windows.Input.Key.Delete)
            {
                if (CanExecuteDelete(null))
                {
                    ExecuteDelete(null);
                }
                return true;
            }
            else
            {
                return base.OnKey(key, isDown);
            }
        }

        /// <summary>
        /// Updates the hover item and picks a cursor from the same hit test used on press. The
        /// cursor then always predicts what a click would do.
        /// </summary>
        protected override bool OnHover(Point pointerPosition)
        {
            PointerPosition = pointerPosition;

            var action = HitTest(pointerPosition, out IAdjustmentsLayerInfoViewModel item);

            // Hovering over the selected mask or any other mask sets HoverItem. Over empty canvas,
            // or where a press would create a mask, it is null.
            HoverItem = item;

            switch (action)
            {
                case Action.Select:
                    Cursor = System.Windows.Input.Cursors.Hand;
                    break;

                case Action.Graduated_Create:
                case Action.Radial_Create:
                case Action.Paint_Create:
                case Action.Path_Create:
                    Cursor = System.Windows.Input.Cursors.Cross;
                    break;

                case Action.Graduated_MoveGradientStartPoint:
                case Action.Graduated_MoveGradient:
                case Action.Graduated_MoveGradientEndPoint:
                case Action.Radial_MoveGradient:
                    // The grab cursor turns into grabbing while a drag is in progress.
                    Cursor = IsDragging ? System.Windows.Input.OtherCursors.Grabbing : System.Windows.Input.OtherCursors.Grab;
                    break;

                case Action.Graduated_MoveGradientStartLine:
                case Action.Graduated_MoveGradientEndLine:
                case Action.Graduated_ModeMidLine0:
                case Action.Graduated_ModeMidLine1:
                case Action.Graduated_ModeMidLine2:
                    var graduatedFilter = (GraduatedFilterInfoViewModel)item;
                    (graduatedFilter.EndPoint - graduatedFilter.StartPoint).Snap(8, out var sector);
                    switch (sector)
                    {
                        case 0:
                        case 4:
                            Cursor = System.Windows.Input.Cursors.SizeWE;
                            break;
                        case 1:
                        case 5:
                            Cursor = System.Windows.Input.Cursors.SizeNWSE;
                            break;
                        case 2:
                        case 6:
                            Cursor = System.Windows.Input.Cursors.SizeNS;
                            break;
                        case 3:
                        case 7:
                            Cursor = System.Windows.Input.Cursors.SizeNESW;
                            break;
                        default:
                            Cursor = System.Windows.Input.Cursors.SizeAll;
                            break;
                    }
                    break;

                case Action.Graduated_RotateGradient:
                case Action.Radial_RotateGradient:
                    var center = (action == Action.Graduated_RotateGradient) ? ((GraduatedFilterInfoViewModel)item).Center : ((RadialFilterInfoViewModel)item).Center;
                    // Uses the rotation cursor for the pointer's direction from the centre, and
                    // falls back to grab or grabbing when none is available.
                    Cursor = System.Windows.Input.OtherCursors.GetRotation(pointerPosition - center) ?? (IsDragging ? System.Windows.Input.OtherCursors.Grabbing : System.Windows.Input.OtherCursors.Grab);
                    break;

                case Action.Radial_MoveGradientLeftPoint:
                case Action.Radial_MoveGradientRightPoint:
                case Action.Radial_MoveGradientTopPoint:
                case Action.Radial_MoveGradientBottomPoint:
                case Action.Radial_ResizeOuter:
                case Action.Radial_ResizeInner:
                    var radialFilter = (RadialFilterInfoViewModel)item;
                    (pointerPosition - radialFilter.Center).Snap(8, out var radialSector);
                    switch (radialSector)
                    {
                        case 0:
                        case 4:
                            Cursor = System.Windows.Input.Cursors.SizeWE;
                            break;
                        case 1:
                        case 5:
                            Cursor = System.Windows.Input.Cursors.SizeNWSE;
                            break;
                        case 2:
                        case 6:
                            Cursor = System.Windows.Input.Cursors.SizeNS;
                            break;
                        case 3:
                        case 7:
                            Cursor = System.Windows.Input.Cursors.SizeNESW;
                            break;
                        default:
                            Cursor = System.Windows.Input.Cursors.SizeAll;
                            break;
                    }
                    break;

                // This covers Paint_Append, Paint_Move and Path_Append, which all show the pen
                // cursor.
                default:
                    Cursor = System.Windows.Input.Cursors.Pen;
                    break;
            }

            // Here the flag is true whenever the hit test found a mask, of any kind.
            IsHoverGraduatedFilterInfo = (item != null);
            return true;
        }

        /// <summary>
        /// Clears the hover state and restores the plain arrow cursor when the pointer leaves the
        /// surface.
        /// </summary>
        protected override bool OnHoverExit()
        {
            HoverItem = null;
            Cursor = System.Windows.Input.Cursors.Arrow;
            IsHoverGraduatedFilterInfo = false;

            return base.OnHoverExit();
        }

        /// <summary>
        /// Raises its change notice only when the value really changes. It is set by hover, by
        /// press and by hover exit.
        /// </summary>
        public bool IsHoverGraduatedFilterInfo
        {
            get
            {
                return isHoverGraduatedFilterInfo;
            }
            set
            {
                if (isHoverGraduatedFilterInfo == value)
                    return;

                isHoverGraduatedFilterInfo = value;
                RaisePropertyChanged("IsHoverGraduatedFilterInfo");
            }
        }

        /// <summary>
        /// Setting the tool value also writes it to the selected item, which is assumed to be a
        /// graduated filter whenever one is selected. Angle, Feather and FilterType follow the same
        /// pattern for their types.
        /// </summary>
        public double MidPoint
        {
            get
            {
                return midPoint;
            }
            set
            {
                if (midPoint == value)
                    return;

                midPoint = value;
                RaisePropertyChanged("MidPoint");

                if (SelectedItem == null)
                    return;

                ((SelectedItem as GraduatedFilterInfoViewModel)).MidPoint = value;
            }
        }

        /// <summary>
        /// Follows the MidPoint pattern: a change also writes the value into the selected graduated
        /// mask.
        /// </summary>
        public Calretec.Imaging.GraduatedFilterType FilterType
        {
            get
            {
                return filterType;
            }
            set
            {
                if (filterType == value)
                    return;

                filterType = value;
                RaisePropertyChanged("FilterType");

                if (SelectedItem == null)
                    return;

                ((SelectedItem as GraduatedFilterInfoViewModel)).FilterType = value;
            }
        }

        /// <summary>
        /// After base.CopyParameters, loads the selected mask's kind-specific values into the tool
        /// properties. Their setters then write the same value back into the selected item.
        /// </summary>
        protected override void CopyParameters()
        {
            base.CopyParameters();

            if (SelectedItem is GraduatedFilterInfoViewModel)
            {
                var graduatedFilter = (GraduatedFilterInfoViewModel)SelectedItem;
                FilterType = graduatedFilter.FilterType;
                MidPoint = graduatedFilter.MidPoint;
            }
            else if (SelectedItem is RadialFilterInfoViewModel)
            {
                var radialFilter = (RadialFilterInfoViewModel)SelectedItem;
                Feather = radialFilter.Feather;
            }
        }

        public Calretec.Engine.Tools.Behaviors.MaskType MaskType
        {
            get
            {
                return maskType;
            }
            set
            {
                // Changing the mask type drops the selection, so the next press creates a mask of
                // the new type.
                if (!SetAndRaisePropertyChanged(ref maskType, value, "MaskType"))
                    return;

                if (SelectedItem == null)
                    return;

                SelectedItem = null;
            }
        }

        public override IAdjustmentsLayerInfoViewModel SelectedItem
        {
            get
            {
                return base.SelectedItem;
            }
            set
            {
                // Assigning a mask also switches MaskType to match it before storing it. The
                // MaskType setter clears the selection first, and the value is then stored right
                // after.
                if (value == base.SelectedItem)
                    return;

                if (value != null)
                {
                    if (value is GraduatedFilterInfoViewModel)
                        MaskType = Calretec.Engine.Tools.Behaviors.MaskType.Graduated;
                    else if (value is RadialFilterInfoViewModel)
                        MaskType = Calretec.Engine.Tools.Behaviors.MaskType.Radial;
                    else if (value is PaintFilterInfoViewModel)
                        MaskType = Calretec.Engine.Tools.Behaviors.MaskType.Brush;
                    else if (value is PathFilterInfoViewModel)
                        MaskType = Calretec.Engine.Tools.Behaviors.MaskType.Path;
                }

                base.SelectedItem = value;
            }
        }

        public double Angle
        {
            get
            {
                return angle;
            }
            set
            {
                if (angle == value)
                    return;

                angle = value;
                RaisePropertyChanged("Angle");

                if (SelectedItem == null)
                    return;

                ((SelectedItem as RadialFilterInfoViewModel)).Angle = value;
            }
        }

        /// <summary>
        /// Besides updating the selected radial mask, this value sets the feather of new radial
        /// masks and is given to the BrushStroke built for each paint press.
        /// </summary>
        public double Feather
        {
            get
            {
                return feather;
            }
            set
            {
                if (feather == value)
                    return;

                feather = value;
                RaisePropertyChanged("Feather");

                if (SelectedItem == null)
                    return;

                ((SelectedItem as RadialFilterInfoViewModel)).Feather = value;
            }
        }

        /// <summary>
        /// Delegates to the target map, which builds and caches scene-path targets on demand.
        /// </summary>
        public PathEditorTarget GetPathEditorTarget(IPathElement element, PathEditMode pathEditMode)
        {
            return PathEditorTargetMap.GetPathEditorTarget(element, pathEditMode);
        }

        /// <summary>
        /// Asks for both modes. Only the scene-path lookup can create a target, so the list has two
        /// entries only when a clipping-mask target was stored earlier.
        /// </summary>
        public IEnumerable<PathEditorTarget> GetAllPathEditorTargets(IPathElement element)
        {
            var scenePathTarget = PathEditorTargetMap.GetPathEditorTarget(element, PathEditMode.ScenePath);
            var clippingMaskTarget = PathEditorTargetMap.GetPathEditorTarget(element, PathEditMode.ClippingMask);
            var list = new List<PathEditorTarget>();
            if (scenePathTarget != null)
                list.Add(scenePathTarget);

            if (clippingMaskTarget != null)
                list.Add(clippingMaskTarget);

            return list;
        }

        /// <summary>
        /// Passes the active view's zoom through to path-editing code.
        /// </summary>
        public double ZoomFactor
        {
            get
            {
                return ActiveView.ZoomFactor;
            }
        }

        /// <summary>
        /// A change made inside an open pen transaction, and not during undo or redo, is recorded
        /// so that undo can restore it. Clearing the element resets the pen helper, the target map
        /// and the selection sets, so the next path starts fresh.
        /// </summary>
        public IPathElement EditingElement
        {
            get
            {
                return editingElement;
            }
            set
            {
                // The old element is captured before the set, so the undo unit can restore it.
                var previousElement = editingElement;
                if (!SetAndRaisePropertyChanged(ref editingElement, value, nameof(EditingElement)))
                    return;

                if (HasOpenTransaction && !IsUndoingOrRedoing)
                    AddPenUndoUnit(new PropertyChangeUndoUnit(this, nameof(EditingElement), previousElement, EditingElement) { IgnoreNextToggle = true, CouldNotMerge = true });

                if (editingElement != null)
                    return;

                penHelper = new PenHelper(this, this);
                pathEditorTargetMap = new MaskBehavior.TargetMap(this);
                pathElementSelectionSet = new Calretec.Engine.Tools.Behaviors.PathElementSelectionSet(this, new PathElementComparer());
                pathPartSelectionSet = new Calretec.Engine.Tools.Behaviors.PathPartSelectionSet(this, pathElementSelectionSet);
            }
        }

        /// <summary>
        /// A new, empty path mask with the current adjustments, added to the list and selected;
        /// the pen then gives it its first point.
        /// </summary>
        public IPathElement CreatePathElement()
        {
            // A new path mask starts with no figures, so the pen helper supplies its first point.
            var info = new PathFilterInfo(new Point()) { PathGeometry = string.Empty };
            var element = new PathFilterInfoViewModel(this, info);
            // Adding to PathFilters runs OnPathFiltersChanged, which inserts the model into the
            // mask settings.
            PathFilters.Add(element);
            SelectedItem = element;
            return element;
        }

        /// <summary>Removes the path being edited.</summary>
        public void RemovePath()
        {
            // Does nothing unless a path mask is being edited. EditingElement is cleared before
            // the removal, which also rebuilds the pen helper and the selection sets.
            if (EditingElement is not PathFilterInfoViewModel element)
                return;
            EditingElement = null;
            PathFilters.Remove(element);
        }

        public void AddPenUndoUnit(IUndoUnit undoUnit)
        {
            PenUndoService.Add(undoUnit);
        }

        /// <summary>
        /// Opens at most one transaction at a time. Repeat calls return without effect until
        /// CommitEditTransaction2 runs.
        /// </summary>
        public void EnsureEditTransaction2(string description)
        {
            if (editTransaction != null)
                return;

            editTransaction = CreateEditTransaction(description);
        }

        public void CommitEditTransaction2()
        {
            if (editTransaction == null)
                return;

            editTransaction.Commit(true);
            editTransaction = null;
        }

        /// <summary>The figures of the others move into first, and the others are removed.</summary>
        public void MakeCompoundPath(IPathElement first, List<IPathElement> others)
        {
            // The figures are cloned into a clone of the first geometry, which is assigned back
            // only at the end, so the first path changes in a single step.
            var geometry = first.PathGeometry.CloneCurrentValue();
            foreach (var other in others)
            {
                foreach (var figure in other.PathGeometry.Figures)
                    geometry.Figures.Add(figure.CloneCurrentValue());
                // Each removal runs OnPathFiltersChanged, which takes the merged path's model out
                // of the mask settings.
                PathFilters.Remove(other as PathFilterInfoViewModel);
            }
            first.PathGeometry = geometry;
        }

        /// <summary>
        /// The path is complete: the pen lets go of it; without commit it is dropped.
        /// </summary>
        public void FinalizePath(IPathElement element, bool commit)
        {
            // EditingElement is cleared first in both cases, which resets the pen state before any
            // removal.
            EditingElement = null;
            if (!commit)
                PathFilters.Remove(element as PathFilterInfoViewModel);
        }


        /// <summary>
        /// Raised only for the outermost transaction, as tracked by openTransactionCount.
        /// </summary>
        public event EventHandler<PenEditTransactionEventArgs> EditTransactionCreated;

        public event EventHandler<PenEditTransactionEventArgs> EditTransactionCompleting;

        public event EventHandler<PenEditTransactionEventArgs> EditTransactionCompleted;

        public event EventHandler<PenEditTransactionEventArgs> PostEditTransactionCompleted;

        /// <summary>
        /// Raised on every Update call, at any nesting depth, first the main event and then the
        /// Post event.
        /// </summary>
        public event EventHandler EditTransactionUpdated;

        public event EventHandler PostEditTransactionUpdated;

        public event EventHandler EditTransactionCanceled;

        public event EventHandler EditTransactionUndoRedo;

        public event EventHandler PostEditTransactionUndoRedo;

        /// <summary>
        /// True while the pen undo service is undoing or redoing. EditingElement uses this to avoid
        /// recording the changes that undo itself makes.
        /// </summary>
        public bool IsUndoingOrRedoing
        {
            get
            {
                return PenUndoService.IsUndoing || PenUndoService.IsRedoing;
            }
        }

        /// <summary>
        /// Undo and redo stay disabled while any pen transaction is still open.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                if (openTransactionCount > 0)
                    return false;

                return PenUndoService.CanUndo;
            }
        }

        public bool CanRedo
        {
            get
            {
                if (openTransactionCount > 0)
                    return false;

                return PenUndoService.CanRedo;
            }
        }

        /// <summary>
        /// Passed straight through from the pen undo service.
        /// </summary>
        public string UndoDescription
        {
            get
            {
                return PenUndoService.UndoDescription;
            }
        }

        public string RedoDescription
        {
            get
            {
                return PenUndoService.RedoDescription;
            }
        }

        /// <summary>
        /// Explicit interface members that expose the behavior's modifier-key state to the path
        /// editor.
        /// </summary>
        bool IGetPathEditorTarget.IsAltDown
        {
            get
            {
                return IsAltDown;
            }
        }

        bool IGetPathEditorTarget.IsShiftDown
        {
            get
            {
                return IsShiftDown;
            }
        }

        /// <summary>
        /// Always false, so the path editor may always record undo units here.
        /// </summary>
        public bool IsUndoTargetReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Listeners hear only about the outermost transaction, when the open count is 1. Nested
        /// ones stay silent. This is also called from the PenEditTransaction constructor.
        /// </summary>
        public void OnCreateNewEditTransaction(bool designSurfaceAware, PenEditTransaction transaction)
        {
            if (openTransactionCount != 1 || EditTransactionCreated == null)
                return;

            EditTransactionCreated(this, new PenEditTransactionEventArgs(transaction, designSurfaceAware));
        }

        public void OnCompletingEditTransaction(bool designSurfaceAware, PenEditTransaction transaction)
        {
            if (openTransactionCount != 1 || EditTransactionCompleting == null)
                return;

            EditTransactionCompleting(this, new PenEditTransactionEventArgs(transaction, designSurfaceAware));
        }

        /// <summary>
        /// The count is lowered before the check, so completion events fire only when the outermost
        /// transaction ends.
        /// </summary>
        public void OnCompletedEditTransaction(bool designSurfaceAware, PenEditTransaction transaction)
        {
            openTransactionCount--;
            if (openTransactionCount == 0)
            {
                if (EditTransactionCompleted != null)
                    EditTransactionCompleted(this, new PenEditTransactionEventArgs(transaction, designSurfaceAware));

                if (PostEditTransactionCompleted != null)
                    PostEditTransactionCompleted(this, new PenEditTransactionEventArgs(transaction, designSurfaceAware));
            }

            PopEditTransaction();
        }

        /// <summary>
        /// Unlike creation and completion, updates are not filtered by nesting depth.
        /// </summary>
        public void OnUpdatedEditTransaction()
        {
            EditTransactionUpdated?.Invoke(this, EventArgs.Empty);

            PostEditTransactionUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void OnUndoRedoEditTransaction()
        {
            EditTransactionUndoRedo?.Invoke(this, EventArgs.Empty);

            PostEditTransactionUndoRedo?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Cancel lowers the count the same way commit does, but only the canceled event is raised,
        /// and only at the outermost level.
        /// </summary>
        public void OnCanceledEditTransaction(bool notifyListeners, PenEditTransaction transaction)
        {
            openTransactionCount--;
            if (openTransactionCount == 0 && EditTransactionCanceled != null)
            {
                EditTransactionCanceled(this, new PenEditTransactionEventArgs(transaction, notifyListeners));
            }

            PopEditTransaction();
        }

        /// <summary>
        /// Does nothing on an empty stack, since transactions that were never pushed also reach
        /// here.
        /// </summary>
        void PopEditTransaction()
        {
            if (transactionStack.Count <= 0)
            {
                return;
            }

            transactionStack.Pop();
        }

        /// <summary>
        /// Opens a transaction that is visible and changes the document, of the default type.
        /// </summary>
        public ISceneEditTransaction CreateEditTransaction(string description)
        {
            return CreateEditTransaction(description, false, true);
        }

        /// <summary>
        /// Uses the default value of SceneEditTransactionType, the enum's zero member.
        /// </summary>
        public ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange)
        {
            return CreateEditTransaction(description, hidden, documentChange, default(SceneEditTransactionType));
        }

        /// <summary>
        /// Opening a non-promoted transaction while others are stacked closes the top one first,
        /// unless a promoted one is on the stack: a Full entry is committed and any other is
        /// cancelled. A transaction is pushed only if the stack already holds entries or its type
        /// is Full or AssetAdd.
        /// </summary>
        public ISceneEditTransaction CreateEditTransaction(string description, bool hidden, bool documentChange, SceneEditTransactionType transactionType)
        {
            if (transactionStack.Count > 0 && transactionType != SceneEditTransactionType.Promoted)
            {
                // Any Promoted entry anywhere on the stack, not only on top, blocks the automatic
                // close.
                bool hasPromoted = false;
                foreach (var entry in transactionStack)
                {
                    if (entry.Value == SceneEditTransactionType.Promoted)
                    {
                        hasPromoted = true;
                        break;
                    }
                }

                if (!hasPromoted)
                {
                    // Only the top entry is closed, even when several are stacked.
                    var lastEntry = transactionStack.Pop();
                    if (lastEntry.Value == SceneEditTransactionType.Full)
                    {
                        lastEntry.Key.Commit();
                    }
                    else
                    {
                        lastEntry.Key.Cancel();
                    }
                }
            }

            IUndoTransaction undoTransaction = null;
            if (undoTransaction == null)
            {
                // The pen undo service is created lazily on first use. Members that read
                // PenUndoService directly expect a transaction to have been created first.
                if (PenUndoService == null)
                    PenUndoService = new UndoService();

                undoTransaction = PenUndoService.CreateUndo(description, hidden);
            }

            // The count is raised before the transaction is built, so creation notices see 1 for
            // the outermost transaction.
            openTransactionCount++;

            var penEditTransaction = new PenEditTransaction(this, undoTransaction);

            OnCreateNewEditTransaction(true, penEditTransaction);

            if (transactionStack.Count > 0 || transactionType == SceneEditTransactionType.Full || transactionType == SceneEditTransactionType.AssetAdd)
            {
                transactionStack.Push(new KeyValuePair<PenEditTransaction, SceneEditTransactionType>(penEditTransaction, transactionType));
            }
            return penEditTransaction;
        }

        /// <summary>
        /// True while any pen transaction made by CreateEditTransaction is still open.
        /// </summary>
        public bool HasOpenTransaction
        {
            get
            {
                return openTransactionCount > 0;
            }
        }
        /// <summary>
        /// The undo-redo events are raised after the undo service has run, so listeners see the
        /// restored state. This needs PenUndoService to exist already.
        /// </summary>
        public void Undo(IUndoUnitContainer container = null)
        {
            PenUndoService.Undo(container);

            OnUndoRedoEditTransaction();
        }

        public void Redo(IUndoUnitContainer container = null)
        {
            PenUndoService.Redo(container);

            OnUndoRedoEditTransaction();
        }

        public TargetMap PathEditorTargetMap
        {
            get
            {
                return pathEditorTargetMap;
            }
            set
            {
                SetAndRaisePropertyChanged(ref pathEditorTargetMap, value, nameof(PathEditorTargetMap));
            }
        }

        /// <summary>
        /// Cancel passes its notifyListeners flag here, and it is exposed as DesignSurfaceAware.
        /// </summary>
        public class PenEditTransactionEventArgs : EventArgs
        {
            public PenEditTransactionEventArgs(PenEditTransaction transaction, bool designerShouldListen)
            {
                Transaction = transaction;
                DesignSurfaceAware = designerShouldListen;
            }

            public PenEditTransaction Transaction { get; }

            public bool DesignSurfaceAware { get; }
        }

        /// <summary>
        /// Wraps a single undo transaction. Commit and Cancel act only once, since the inner
        /// transaction is cleared to null after either one. Disposing a transaction that is still
        /// open cancels it.
        /// </summary>
        public class PenEditTransaction : Core.DisposableObject, ISceneEditTransaction
        {
            /// <summary>
            /// The behavior that owns the open count and the stack this transaction reports to.
            /// </summary>
            private MaskBehavior behavior;
            private IUndoTransaction undoTransaction;

            /// <summary>
            /// Only MaskBehavior can create one. The constructor reports the new transaction to it
            /// at once.
            /// </summary>
            internal PenEditTransaction(MaskBehavior behavior, IUndoTransaction undoTransaction)
            {
                this.behavior = behavior;
                this.undoTransaction = undoTransaction;

                behavior.OnCreateNewEditTransaction(true, this);
            }

            /// <summary>
            /// Null once the transaction has been committed or canceled.
            /// </summary>
            public IUndoUnitContainer Container
            {
                get
                {
                    return this.undoTransaction?.Container;
                }
            }

            public void Commit(bool notifyDocument= true)
            {
                if (undoTransaction == null)
                    return;

                // The completing event is raised before the undo commit and the completed event
                // after it, so listeners see both states.
                behavior.OnCompletingEditTransaction(notifyDocument, this);
                undoTransaction.Commit();
                // Cleared before OnCompletedEditTransaction runs, so a Commit or Cancel called
                // again from a listener returns at once.
                undoTransaction = null;
                behavior.OnCompletedEditTransaction(notifyDocument, this);
            }

            public void Cancel(bool notifyDocument = true)
            {
                if (undoTransaction == null)
                    return;

                // Unlike Commit, a cancel raises no completing event before it acts.
                undoTransaction.Cancel();
                undoTransaction = null;
                behavior.OnCanceledEditTransaction(notifyDocument, this);
            }

            /// <summary>
            /// Raises the updated events on the behavior. The undo transaction is not touched.
            /// </summary>
            public void Update()
            {
                behavior.OnUpdatedEditTransaction();
            }

            /// <summary>
            /// Units go to the behavior's pen undo service, not straight to this transaction's undo
            /// object.
            /// </summary>
            public void AddUndoUnit(IUndoUnit undoUnit)
            {
                behavior.AddPenUndoUnit(undoUnit);
            }

            protected override void DisposeManagedResources()
            {
                if (undoTransaction != null)
                    Cancel(true);

                base.DisposeManagedResources();
            }
        }

        /// <summary>
        /// Caches one editor target per path element and edit mode. Only scene-path targets are
        /// created on demand. A clipping-mask lookup returns null unless a target was already
        /// stored.
        /// </summary>
        public class TargetMap
        {
            /// <summary>
            /// The behavior that each new MaskPathEditorTarget is built with.
            /// </summary>
            private MaskBehavior behavior;
            private Dictionary<IPathElement, PathEditorTarget> clippingMaskTargets;
            private Dictionary<IPathElement, PathEditorTarget> scenePathTargets;

            public TargetMap(MaskBehavior behavior)
            {
                this.behavior = behavior;
                scenePathTargets = new Dictionary<IPathElement, PathEditorTarget>();
                clippingMaskTargets = new Dictionary<IPathElement, PathEditorTarget>();
            }

            public PathEditorTarget GetPathEditorTarget(IPathElement IPathElement, PathEditMode pathType)
            {
                // Any mode other than ScenePath uses the clipping-mask dictionary.
                var targets = (pathType == PathEditMode.ScenePath) ? scenePathTargets : clippingMaskTargets;
                if (!targets.TryGetValue(IPathElement, out var target) && pathType != PathEditMode.ClippingMask && pathType == PathEditMode.ScenePath)
                {
                    if (IPathElement != null)
                    {
                        // On a scene-path miss a new target is created and cached, so later calls
                        // for the same element return the same instance.
                        target = new MaskPathEditorTarget(behavior, IPathElement as PathFilterInfoViewModel);
                        targets.Add(IPathElement, target);
                    }
                }
                // On a clipping-mask miss, TryGetValue leaves target null, and that null is what
                // is returned.
                return target;
            }

            public void Clear()
            {
                // Targets are disposed before the dictionaries are emptied, so no removed target
                // is left undisposed.
                foreach (var item in scenePathTargets.Values)
                {
                    (item as IDisposable)?.Dispose();
                }

                scenePathTargets.Clear();
                foreach (var item in clippingMaskTargets.Values)
                {
                    (item as IDisposable)?.Dispose();
                }

                clippingMaskTargets.Clear();
            }

            /// <summary>
            /// Returns a new list on each call, scene-path targets first, so callers can change the
            /// map while they iterate.
            /// </summary>
            public IEnumerable<PathEditorTarget> PathEditorTargets
            {
                get
                {
                    var list = new List<PathEditorTarget>(this.scenePathTargets.Values);
                    list.AddRange(this.clippingMaskTargets.Values);
                    return list;
                }
            }

        }

    }
}
