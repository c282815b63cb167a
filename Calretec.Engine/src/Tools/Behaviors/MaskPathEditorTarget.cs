using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Models.UndoUnits;

namespace Calretec.Engine.Tools.Behaviors;

/// <summary>
/// Edits a working copy of a mask's path geometry and writes it back to the mask, with an undo
/// unit, when editing ends.
/// </summary>
public class MaskPathEditorTarget : PathEditorTarget, IWeakEventListener
{
    #region Instance Fields

    private MaskBehavior _owner;
    private PathFilterInfoViewModel _editingElement;
    private bool _updatingMaskElement;
    /// <summary>
    /// Starts true so a cache that was never filled counts as stale.
    /// </summary>
    private bool _pathChanged = true;
    private Rect _lastPathEditingBounds;

    #endregion

    #region Constructors

    public MaskPathEditorTarget(MaskBehavior behavior, PathFilterInfoViewModel element)
    {
        _owner = behavior;
        _editingElement = element;

        UpdateCachedPath();

        // Note: these are all weak event handlers to be efficient: you shouldn't have to worry about
        // when or if you need to unregister for these events.
        PropertyChangedEventManager.AddListener(_editingElement, this, nameof(PathFilterInfoViewModel.PathGeometry));
    }

    #endregion
    
    #region Public Methods

    public override void UpdateCachedPath()
    {
        if(_editingElement != null && _editingElement.PathGeometry != null)
        {
            _pathChanged = false;

            // Edits a detached copy, so the mask only changes when editing ends.
            PathGeometry = _editingElement.PathGeometry.CloneCurrentValue();
            // Poly segments are split so each point can be edited on its own; EndEditingInternal
            // collapses them again before writing back.
            PathGeometryHelper.SplitPolySegmentsToSingleSegments(PathGeometry);
        }
        else
            PathGeometry = new PathGeometry();
    }

    #endregion

    #region Properties

    public override IPathElement EditingElement => _editingElement;

    #endregion
    
    #region PathEditor

    public override void RemovePath()
    {
        // Taken before EndEditing, which may finalize the path through the owner.
        var behavior = _owner;

        EndEditing(false);

        if(_editingElement != null)
            behavior.RemovePath();
    }

    #endregion
    
    #region DesignSurfaceEditor

    protected override void BeginEditingInternal() 
    {
        base.BeginEditingInternal();

        _lastPathEditingBounds = PathGeometry.Bounds;
    }

    protected override void EndEditingInternal(bool pathJustCreated)
    {
        base.EndEditingInternal(pathJustCreated);

        if(_editingElement != null)
        {
            // Cloned so the cached working copy stays split into single segments while the written
            // value is collapsed.
            var pathGeometry = PathGeometry.CloneCurrentValue();
            var newMaskBounds = pathGeometry.Bounds;

            // If we're creating a path with a single point, we want to make sure that the top/left points
            // match up to what the user selected as the start point
            if(pathJustCreated)
            {
                var startPoint = PathGeometryHelper.GetFirstPoint(PathGeometry);
                newMaskBounds.X = startPoint.X;
                newMaskBounds.Y = startPoint.Y;
            }

            PathGeometryHelper.CollapseSingleSegmentsToPolySegments(pathGeometry);

            // Added before the assignment so the unit captures the old geometry as well as the new
            // one.
            _owner.AddPenUndoUnit(new PropertyChangeUndoUnit(EditingElement, nameof(PathFilterInfoViewModel.PathGeometry),
               _editingElement.PathGeometry, pathGeometry) {
                   IgnoreNextToggle = true,
                   CouldNotMerge = true });

            // setting this property on the mask will map to the underlying mask element
            _updatingMaskElement = true;
            _editingElement.PathGeometry = pathGeometry;
            _updatingMaskElement = false;

            // If we've completed the path, then we finalize it
            var figure = PathGeometryHelper.GetLastFigure(_editingElement.PathGeometry);
            // An open last figure leaves the path editable; only a closed one is finalized.
            if(figure.IsClosed)
            {
                _owner.FinalizePath(_editingElement, true);
            }
        }
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Only PropertyChangedEventManager events are handled; any other manager reports the event as
    /// not handled.
    /// </summary>
    public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
        if(managerType == typeof(PropertyChangedEventManager))
            return OnReceivePropertyChanged(sender, ((PropertyChangedEventArgs)e).PropertyName);

        return false;
    }
        
    protected virtual bool OnReceivePropertyChanged(object sender, string propertyName)
    {
        if(propertyName != nameof(PathFilterInfoViewModel.PathGeometry))
            return false;

        // Outside changes, such as undo, reload the working copy; our own write-back is ignored.
        if(!_updatingMaskElement)
            UpdateCachedPath();

        return true;
    }

    #endregion
}
