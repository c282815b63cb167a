/*
 * Wraps a paint-filter model and keeps its Strokes collection in step with an observable
 * collection of StrokeInfoViewModel wrappers, in both directions. A change on either side is
 * copied to the other while a flag is set. Each handler returns at once while the other side's
 * flag is set, so copied changes do not echo back. Only Add, Remove and Reset are mirrored; other
 * collection actions fall through the switch.
 */
using Calretec.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Calretec.Core;
using Calretec.Engine.Models;
using Calretec.Engine.ViewModels;
using Editor.DesignSurface.Tools;

namespace Calretec.Engine.Tools.Behaviors;

public class PaintFilterInfoViewModel : AdjustmentsLayerInfoViewModel<PaintFilterInfo>
{
    private ToolBehavior _Behavior;
    private ObservableCollection<StrokeInfoViewModel> _Strokes;

    public PaintFilterInfoViewModel(ToolBehavior behavior, PaintFilterInfo model)
        : base(model)
    {
        _Behavior = behavior;
        // Filled before the CollectionChanged handlers are attached, so wrapping the existing
        // strokes is not copied back into the model.
        _Strokes = [];

        foreach (var stroke in model.Strokes)
        {
            _Strokes.Add(new(_Behavior, stroke));
        }

        Model.Strokes.CollectionChanged += Model_StrokesChanged;
        Strokes.CollectionChanged += ViewModel_StrokesChanged;
    }

    private bool _StrokesChanging;
    private bool _ModelStrokesChanging;

    private void ViewModel_StrokesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_ModelStrokesChanging)
            return;
        _StrokesChanging = true;

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Added items are inserted at consecutive positions starting from
                // NewStartingIndex, keeping both lists in the same order.
                int newLocation = e.NewStartingIndex;

                foreach (StrokeInfoViewModel stroke in e.NewItems)
                {
                    Model.Strokes.Insert(newLocation++, stroke.Model);
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (StrokeInfoViewModel stroke in e.OldItems)
                {
                    Model.Strokes.Remove(stroke.Model);
                }
                break;

            case NotifyCollectionChangedAction.Reset:
                Model.Strokes.Clear();
                break;
        }

        _StrokesChanging = false;
    }

    private void Model_StrokesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (_StrokesChanging)
            return;
        _ModelStrokesChanging = true;

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                int newLocation = e.NewStartingIndex;

                foreach (StrokeInfo stroke in e.NewItems)
                {
                    Strokes.Insert(newLocation++, new(_Behavior, stroke));
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (StrokeInfo stroke in e.OldItems)
                {
                    // Finds the wrapper whose Model is this exact instance; First throws if there
                    // is none.
                    Strokes.Remove(Strokes.First(s => ReferenceEquals(s.Model, stroke)));
                }
                break;

            case NotifyCollectionChangedAction.Reset:
                // Removes wrappers one at a time from the end; the Remove events this raises are
                // ignored by ViewModel_StrokesChanged because _ModelStrokesChanging is set.
                while (Strokes.Count > 0)
                    Strokes.RemoveAt(Strokes.Count - 1);

                break;
        }

        _ModelStrokesChanging = false;
    }

    public ToolBehavior Behavior => _Behavior;

    public ObservableCollection<StrokeInfoViewModel> Strokes => _Strokes;
}
