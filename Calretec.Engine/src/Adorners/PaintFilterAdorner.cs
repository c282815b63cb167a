/*
 * Draws the paint-filter tool overlay: a handle for each filter mask, red stroke dabs for the
 * hovered mask or the selected one in identity state, and a brush cursor that follows the pointer.
 * The active tool behavior is tracked through weak property-change listeners. When the adorner
 * attaches, it copies the behavior's state into its own fields, and it refreshes each field when
 * the matching notification arrives. The mask collection is followed more deeply with ordinary
 * events on the collection, each mask, each mask's stroke collection and each stroke, so any edit
 * ends in InvalidateVisual and OnRender rebuilds the picture from the copied state.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calretec.Core.MVVM;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners;

public class PaintFilterAdorner : AdornerBase
{
    private PaintFilterBehavior? paintFilterBehavior;
    private ObservableCollection<PaintFilterInfoViewModel>? _paintFilters;
    private double _brushSize;
    private double _hardness;
    private bool _isDragging;
    private Point? _pointerPosition;
    private PaintFilterInfoViewModel? _selectedItem;
    private PaintFilterInfoViewModel? _hoverItem;
    private PaintFilterBehavior.Action _currentAction;
    private bool _isIdentity;
    private Image _frame;
    private PaintFilterMode _mode;

    public PaintFilterAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
    {
        // Hit testing is off so the overlay never takes pointer input from the element being
        // painted on.
        IsHitTestVisible = false;

        // Attaches to a paint-filter tool already active at construction; any other tool type
        // gives null and OnRender then draws nothing.
        PaintFilterBehavior = ActiveToolBehavior as PaintFilterBehavior;
    }

    protected override void OnActiveToolBehaviorChanged(ToolBehavior? toolBehavior)
    {
        PaintFilterBehavior = toolBehavior as PaintFilterBehavior;
    }

    public PaintFilterBehavior? PaintFilterBehavior
    {
        get => paintFilterBehavior;
        set
        {
            // Old listeners are removed before the field changes, because RemoveWeakEventListener
            // reaches the behavior through this property and must still see the old one.
            if (paintFilterBehavior != null)
            {
                RemoveWeakEventListener();
            }

            paintFilterBehavior = value;

            if (paintFilterBehavior != null)
            {
                AddWeakEventListener();
            }

            InvalidateVisual();
        }
    }

    public ObservableCollection<PaintFilterInfoViewModel>? PaintFilters
    {
        get => _paintFilters;
        set
        {
            // Reassigning the same collection returns early, which keeps handlers from being
            // attached twice to the same masks and strokes.
            if (_paintFilters == value)
            {
                return;
            }

            // Every handler added for the old collection is removed first, at each of the four
            // levels, so masks that are no longer shown stop triggering redraws.
            if (_paintFilters != null)
            {
                _paintFilters.CollectionChanged -= PaintFilters_CollectionChanged;

                foreach (var item in _paintFilters)
                {
                    item.Strokes.CollectionChanged -= Strokes_CollectionChanged;

                    foreach (var stroke in item.Strokes)
                    {
                        stroke.PropertyChanged -= Stroke_PropertyChanged;
                    }

                    item.PropertyChanged -= Paintfilter_PropertyChanged;
                }
            }

            _paintFilters = value;
            RaisePropertyChanged(nameof(PaintFilters));

            // A null collection leaves the adorner with no mask subscriptions.
            if (_paintFilters == null)
            {
                return;
            }

            _paintFilters.CollectionChanged += PaintFilters_CollectionChanged;

            foreach (var item in _paintFilters)
            {
                item.PropertyChanged += Paintfilter_PropertyChanged;

                foreach (var stroke in item.Strokes)
                {
                    stroke.PropertyChanged += Stroke_PropertyChanged;
                }

                item.Strokes.CollectionChanged += Strokes_CollectionChanged;
            }
        }
    }

    private void PaintFilters_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Masks added later get the same handlers on the mask, its strokes and its stroke
                // collection as those present when the collection was assigned.
                foreach (PaintFilterInfoViewModel item in e.NewItems!)
                {
                    item.PropertyChanged += Paintfilter_PropertyChanged;

                    foreach (var stroke in item.Strokes)
                    {
                        stroke.PropertyChanged += Stroke_PropertyChanged;
                    }

                    item.Strokes.CollectionChanged += Strokes_CollectionChanged;
                }

                break;

            case NotifyCollectionChangedAction.Remove:
                // Removed masks lose all their handlers, including those on strokes still held in
                // their stroke collections.
                foreach (PaintFilterInfoViewModel item in e.OldItems!)
                {
                    item.Strokes.CollectionChanged -= Strokes_CollectionChanged;

                    foreach (var stroke in item.Strokes)
                    {
                        stroke.PropertyChanged -= Stroke_PropertyChanged;
                    }

                    item.PropertyChanged -= Paintfilter_PropertyChanged;
                }

                break;
        }

        // Every change to the mask list redraws, whatever its action.
        InvalidateVisual();
    }

    /// <summary>
    /// One handler serves the stroke collections of all masks, so it only adjusts stroke
    /// subscriptions and never needs to know which mask sent the event.
    /// </summary>
    private void Strokes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                // Items are cast to NotificationObject, which is enough to reach PropertyChanged.
                foreach (NotificationObject item in e.NewItems!)
                {
                    item.PropertyChanged += Stroke_PropertyChanged;
                }

                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (NotificationObject item in e.OldItems!)
                {
                    item.PropertyChanged -= Stroke_PropertyChanged;
                }

                break;
        }

        InvalidateVisual();
    }

    /// <summary>
    /// A change to any stroke just redraws, since OnRender reads stroke points and radii directly.
    /// </summary>
    private void Stroke_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        InvalidateVisual();
    }

    private void Paintfilter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        InvalidateVisual();
    }

    private void AddWeakEventListener()
    {
        // Snapshots every watched value before subscribing, so the first render after attaching
        // uses the behavior's current state. Assigning PaintFilters here also hooks the mask
        // collection.
        _mode = PaintFilterBehavior!.Mode;
        PaintFilters = PaintFilterBehavior.Masks;
        _brushSize = PaintFilterBehavior.BrushSize;
        _hardness = PaintFilterBehavior.Hardness;
        _pointerPosition = PaintFilterBehavior.PointerPosition;
        _isDragging = PaintFilterBehavior.IsDragging;
        _selectedItem = PaintFilterBehavior.SelectedItem;
        _hoverItem = PaintFilterBehavior.HoverItem;
        _currentAction = PaintFilterBehavior.CurrentAction;
        _isIdentity = PaintFilterBehavior.IsIdentity;

        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.Mode));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.Masks));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.BrushSize));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.Hardness));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.PointerPosition));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.IsDragging));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.SelectedItem));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.HoverItem));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.CurrentAction));
        PropertyChangedEventManager.AddListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.IsIdentity));
    }

    private void RemoveWeakEventListener()
    {
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.Mode));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.Masks));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.BrushSize));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.Hardness));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.PointerPosition));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.IsDragging));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.SelectedItem));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.HoverItem));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.CurrentAction));
        PropertyChangedEventManager.RemoveListener(PaintFilterBehavior, this, nameof(PaintFilterBehavior.IsIdentity));
    }

    protected override bool OnReceivePropertyChanged(object sender, string propertyName)
    {
        // Notifications the base class handles return right away. Any other one copies the changed
        // behavior value into its field, or re-hooks the mask collection through the PaintFilters
        // setter, and then redraws. Unknown names fall through to a plain redraw.
        if (base.OnReceivePropertyChanged(sender, propertyName))
        {
            return true;
        }

        if (propertyName == nameof(PaintFilterBehavior.Masks))
        {
            PaintFilters = PaintFilterBehavior.Masks;
        }
        else if (propertyName == nameof(PaintFilterBehavior.Mode))
        {
            _mode = PaintFilterBehavior.Mode;
        }
        else if (propertyName == nameof(PaintFilterBehavior.BrushSize))
        {
            _brushSize = PaintFilterBehavior.BrushSize;
        }
        else if (propertyName == nameof(PaintFilterBehavior.Hardness))
        {
            _hardness = PaintFilterBehavior.Hardness;
        }
        else if (propertyName == nameof(PaintFilterBehavior.PointerPosition))
        {
            _pointerPosition = PaintFilterBehavior.PointerPosition;
        }
        else if (propertyName == nameof(PaintFilterBehavior.IsDragging))
        {
            _isDragging = PaintFilterBehavior.IsDragging;
        }
        else if (propertyName == nameof(PaintFilterBehavior.SelectedItem))
        {
            _selectedItem = PaintFilterBehavior.SelectedItem;
        }
        else if (propertyName == nameof(PaintFilterBehavior.HoverItem))
        {
            _hoverItem = PaintFilterBehavior.HoverItem;
        }
        else if (propertyName == nameof(PaintFilterBehavior.CurrentAction))
        {
            _currentAction = PaintFilterBehavior.CurrentAction;
        }
        else if (propertyName == nameof(PaintFilterBehavior.IsIdentity))
        {
            _isIdentity = PaintFilterBehavior.IsIdentity;
        }

        InvalidateVisual();

        return true;
    }

    protected override void OnRender(DrawingContext dc)
    {
        if (PaintFilterBehavior == null)
        {
            return;
        }

        // Handle sizes are multiplied by InvZoomFactor; for example, with InvZoomFactor 0.5 the
        // plain handle radius is 3, the hovered one 3.5 and the selection dot 2.5.
        var handleSize = 6 * InvZoomFactor;
        var handleRadius = 7 * InvZoomFactor;
        var shapeBrush = Brushes.White;

        // Relies on PaintFilters being set here; AddWeakEventListener assigns it from the
        // behavior's Masks.
        foreach (var item in PaintFilters!)
        {
            // The handle sits on the first point of the first stroke, so each mask needs at least
            // one stroke with at least one point.
            var p = item.Strokes[0].Points[0];

            // Opacity is pushed for every mask and popped after the optional dabs, keeping push
            // and pop balanced whether or not anything is drawn.
            dc.PushOpacity(0.5);

            // Dabs appear for the hovered mask, and for the selected mask only while IsIdentity is
            // set; each stroke point becomes a red disc of that stroke's radius.
            if ((item == _selectedItem && _isIdentity) || item == _hoverItem)
            {
                var b = Brushes.Red;

                foreach (var s in item.Strokes)
                {
                    var r = s.Radius;

                    foreach (var ap in s.Points)
                    {
                        dc.DrawEllipse(b, null, ap, r, r);
                    }
                }
            }

            dc.Pop();

            // The hovered mask's handle is one unit larger, 7 against 6 before zoom scaling.
            var handle = _hoverItem == item ? handleRadius : handleSize;

            // Shadow pen first, then the white-filled handle on top of it.
            dc.DrawEllipse(null, WhitePenShadow, p, handle, handle);

            dc.DrawEllipse(shapeBrush, WhitePen, p, handle, handle);

            // A black dot inside the handle marks the selected mask.
            if (item == _selectedItem)
            {
                dc.DrawEllipse(Brushes.Black, null, p, 5 * InvZoomFactor, 5 * InvZoomFactor);
            }
        }

        // Without a pointer position only the mask handles are drawn.
        if (!_pointerPosition.HasValue)
        {
            return;
        }

        var radius = PaintFilterBehavior.GetBrushRadius();
        // The cursor centre is a half-transparent black disc (alpha 128 of 255) with a white line
        // of width 1 / ZoomFactor across it; the line's half-length is 0.8 of handleSize, so 4.8
        // at InvZoomFactor 1.
        dc.DrawEllipse(new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)), null, _pointerPosition.Value, handleSize, handleSize);

        dc.DrawLine(new Pen(Brushes.White, 1 / ZoomFactor),
            new Point(_pointerPosition.Value.X - handleSize * 0.8, _pointerPosition.Value.Y),
            new Point(_pointerPosition.Value.X + handleSize * 0.8, _pointerPosition.Value.Y));

        // The vertical line is left out in Erase mode, turning the plus sign into a minus sign.
        if (_mode != PaintFilterMode.Erase)
        {
            dc.DrawLine(new Pen(Brushes.White, 1 / ZoomFactor),
                new Point(_pointerPosition.Value.X, _pointerPosition.Value.Y - handleSize * 0.8),
                new Point(_pointerPosition.Value.X, _pointerPosition.Value.Y + handleSize * 0.8));
        }

        // The brush outline takes its radius from GetBrushRadius on the behavior, not from the
        // copied _brushSize.
        dc.DrawEllipse(null, WhitePenShadow, _pointerPosition.Value, radius, radius);
        dc.DrawEllipse(null, WhitePen, _pointerPosition.Value, radius, radius);

        // A hardness for which IsOne holds draws no falloff ring.
        if (_hardness.IsOne())
        {
            return;
        }

        // The falloff ring lies outside the brush circle and grows as hardness drops: radius 10
        // with hardness 0.5 gives 10 + 10 × 0.65 × 0.5 = 13.25, and hardness 0 gives 16.5.
        var innerRadius = radius + radius * 0.65f * (1 - _hardness);

        // Half opacity sets the falloff ring apart from the solid brush outline.
        dc.PushOpacity(0.5);
        dc.DrawEllipse(null, WhitePenShadow, _pointerPosition.Value, innerRadius, innerRadius);
        dc.DrawEllipse(null, WhitePen, _pointerPosition.Value, innerRadius, innerRadius);
        dc.Pop();
    }
}
