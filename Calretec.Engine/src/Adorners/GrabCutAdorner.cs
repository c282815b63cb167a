/*
 * Draws the GrabCut overlay above the adorned element: mask strokes, selection and hover outlines,
 * the brush cursor and the shape being created. It follows the active GrabCutBehavior. When the
 * tool changes, the behavior property is swapped: listeners are removed from the old behavior, the
 * new behavior's state is copied into fields, and weak property listeners are registered. Later
 * changes reach OnReceivePropertyChanged, which refreshes the matching field. The stroke
 * collection and each stroke are also watched, and these paths request a redraw. OnRender draws
 * from the cached fields plus the behavior's DrawMode and mLasso points.
 */
namespace Calretec.Engine.Adorners;

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;

/// <summary>
/// グラブカットのアドーナです。
/// </summary>
public class GrabCutAdorner : AdornerBase {
    /// <summary>
    /// Backing field for the behavior; it is null whenever the active tool is not a
    /// GrabCutBehavior, and OnRender then draws nothing.
    /// </summary>
    private GrabCutBehavior? grabCutBehavior = null;
    /// <summary>
    /// The collection this adorner is subscribed to, both for its change events and for each item's
    /// PropertyChanged; the Strokes setter keeps the two subscriptions in step.
    /// </summary>
    private ObservableCollection<GrabCutShapeInfoViewModel> strokes = null!;
    /// <summary>
    /// This field and those down to isMasking are copies of the behavior's properties.
    /// AttachBehavior takes them and OnReceivePropertyChanged refreshes them.
    /// </summary>
    private bool isIdentity = false;
    private GrabCutShapeInfoViewModel? selectedItem = default!;
    private GrabCutShapeInfoViewModel? hoverItem = default!;
    private GrabCutBehavior.Action currentAction;
    private Point? pointerPosition = null;
    private double brushSize = 0;
    private bool canEdit = false;
    private bool isHover = false;
    private bool isMasking = false;

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public GrabCutAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement) {
        // Pointer input passes through to the adorned element, so the overlay never intercepts
        // clicks or hover.
        this.IsHitTestVisible = false;
        // Picks up the tool already active when the adorner is created; later changes arrive
        // through OnActiveToolBehaviorChanged.
        GrabCutBehavior = this.ActiveToolBehavior as GrabCutBehavior;
    }

    /// <summary>
    /// アクティブなツール ビヘイビアが変更されたときに呼び出されます。
    /// </summary>
    protected override void OnActiveToolBehaviorChanged(ToolBehavior? toolBehavior) {
        // Any tool that is not a GrabCutBehavior becomes null here, which detaches the old
        // behavior.
        GrabCutBehavior = toolBehavior as GrabCutBehavior;
    }

    /// <summary>
    /// グラブカット ビヘイビアを取得または設定します。
    /// </summary>
    public GrabCutBehavior? GrabCutBehavior {
        get => this.grabCutBehavior;
        set {
            // DetachBehavior reads the GrabCutBehavior property, so it must run before the field
            // changes. There is no equality check: assigning the same behavior detaches,
            // reattaches and re-copies its state.
            if (this.grabCutBehavior is not null) {
                DetachBehavior();
            }

            this.grabCutBehavior = value;

            if (this.grabCutBehavior is not null) {
                AttachBehavior();
            }

            InvalidateVisual();
        }
    }

    /// <summary>
    /// ストロークのコレクションを取得または設定します。
    /// </summary>
    public ObservableCollection<GrabCutShapeInfoViewModel> Strokes {
        get => this.strokes;
        set {
            // Reassigning the same instance returns early so its handlers are not added a second
            // time.
            if (this.strokes == value) {
                return;
            }

            // Handlers come off the old collection and every item in it, so strokes that are no
            // longer shown stop triggering redraws.
            if (this.strokes is not null) {
                this.strokes.CollectionChanged -= this.OnStrokesCollectionChanged;

                foreach (var item in this.strokes) {
                    item.PropertyChanged -= this.OnStrokePropertyChanged;
                }
            }

            this.strokes = value;
            RaisePropertyChanged(nameof(Strokes));

            // A null collection is accepted and simply leaves nothing subscribed.
            if (this.strokes is null) {
                return;
            }

            this.strokes.CollectionChanged += this.OnStrokesCollectionChanged;

            foreach (var item in this.strokes) {
                item.PropertyChanged += this.OnStrokePropertyChanged;
            }
        }
    }

    /// <summary>
    /// コレクションに変化があったときに発生します。
    /// </summary>
    private void OnStrokesCollectionChanged(object? a, NotifyCollectionChangedEventArgs b) {
        switch (b.Action) {
            case NotifyCollectionChangedAction.Add:
                // New strokes are hooked so that later edits to them, not only their insertion,
                // cause a redraw.
                foreach (INotifyPropertyChanged item in b.NewItems!) {
                    item.PropertyChanged += this.OnStrokePropertyChanged;
                }

                break;

            case NotifyCollectionChangedAction.Remove:
                foreach (INotifyPropertyChanged item in b.OldItems!) {
                    item.PropertyChanged -= this.OnStrokePropertyChanged;
                }

                break;

            case NotifyCollectionChangedAction.Reset:
                // A Reset unhooks items only when the event supplies OldItems; actions other than
                // these three lead only to the redraw below.
                if (b.OldItems is not null) {
                    foreach (INotifyPropertyChanged item in b.OldItems) {
                        item.PropertyChanged -= this.OnStrokePropertyChanged;
                    }
                }

                break;
        }

        InvalidateVisual();
    }

    /// <summary>
    /// ストロークのプロパティの値に変化があったときに発生します。
    /// </summary>
    private void OnStrokePropertyChanged(object? a, PropertyChangedEventArgs b) {
        // A change to any property of any stroke redraws the whole overlay.
        InvalidateVisual();
    }

    /// <summary>
    /// グラブカットビヘイビアがアタッチされたときに呼び出されます。
    /// </summary>
    private void AttachBehavior() {
        // Assigning through the Strokes setter moves the subscriptions to the behavior's Masks
        // collection. The copies are taken before listening, so the first render shows current
        // state without waiting for a change event.
        Strokes = GrabCutBehavior!.Masks;
        this.selectedItem = GrabCutBehavior.SelectedItem;
        this.isIdentity = GrabCutBehavior.IsIdentity;
        this.hoverItem = GrabCutBehavior.HoverItem;
        this.currentAction = GrabCutBehavior.CurrentAction;
        this.brushSize = GrabCutBehavior.BrushSize;
        this.pointerPosition = GrabCutBehavior.PointerPosition;
        this.canEdit = GrabCutBehavior.CanEdit;
        this.isHover = GrabCutBehavior.IsHover;
        this.isMasking = GrabCutBehavior.IsMasking;

        // PropertyChangedEventManager holds the listener weakly, so the behavior does not keep
        // this adorner alive. Each registration filters on one property name, and these names must
        // match the branches in OnReceivePropertyChanged.
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.Masks));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.SelectedItem));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.IsIdentity));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.HoverItem));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.CurrentAction));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.PointerPosition));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.BrushSize));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.CanEdit));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.IsHover));
        PropertyChangedEventManager.AddListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.IsMasking));
    }

    /// <summary>
    /// グラブカットビヘイビアが離脱したときに呼び出されます。
    /// </summary>
    private void DetachBehavior() {
        // Removes the same ten registrations made in AttachBehavior; their order does not matter.
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.Masks));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.SelectedItem));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.IsIdentity));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.HoverItem));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.CurrentAction));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.PointerPosition));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.BrushSize));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.CanEdit));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.IsMasking));
        PropertyChangedEventManager.RemoveListener(GrabCutBehavior!, this, nameof(GrabCutBehavior.IsHover));
    }

    /// <inheritdoc/>
    protected override bool OnReceivePropertyChanged(object? sender, string propertyName) {
        // The base class gets the first chance; if it claims the notification, nothing is
        // refreshed or redrawn here.
        if (base.OnReceivePropertyChanged(sender, propertyName)) {
            return true;
        }

        if (propertyName == nameof(GrabCutBehavior.Masks)) {
            Strokes = GrabCutBehavior!.Masks;
        }
        else if (propertyName == nameof(GrabCutBehavior.CanEdit)) {
            this.canEdit = GrabCutBehavior!.CanEdit;
        }
        else if (propertyName == nameof(GrabCutBehavior.BrushSize)) {
            this.brushSize = GrabCutBehavior!.BrushSize;
        }
        else if (propertyName == nameof(GrabCutBehavior.IsIdentity)) {
            this.isIdentity = GrabCutBehavior!.IsIdentity;
        }
        else if (propertyName == nameof(GrabCutBehavior.SelectedItem)) {
            this.selectedItem = GrabCutBehavior!.SelectedItem;
        }
        else if (propertyName == nameof(GrabCutBehavior.HoverItem)) {
            this.hoverItem = GrabCutBehavior!.HoverItem;
        }
        else if (propertyName == nameof(GrabCutBehavior.CurrentAction)) {
            this.currentAction = GrabCutBehavior!.CurrentAction;
        }
        else if (propertyName == nameof(GrabCutBehavior.PointerPosition)) {
            this.pointerPosition = GrabCutBehavior!.PointerPosition;
        }
        else if (propertyName == nameof(GrabCutBehavior.IsHover)) {
            this.isHover = GrabCutBehavior!.IsHover;
        }
        else if (propertyName == nameof(GrabCutBehavior.IsMasking)) {
            this.isMasking = GrabCutBehavior!.IsMasking;
        }

        // A name that matches no branch still causes a redraw and is reported as handled.
        InvalidateVisual();
        return true;
    }

    /// <inheritdoc/>
    protected override void OnRender(DrawingContext dc) {
        if (GrabCutBehavior is null) {
            return;
        }

        var bounds = new Rect(0, 0, this.ActualWidth, this.ActualHeight);

        // The mask overlay is drawn at half opacity, and only while isHover is set and at least
        // one stroke exists.
        if (this.isHover && Strokes.Count > 0) {
            dc.PushOpacity(0.5);
            // The clip starts as the full bounds, and each stroke with Value 255 is XORed out. Red
            // and green strokes are therefore first cut away wherever any 255 stroke lies, and
            // overlapping 255 strokes toggle back in.
            Geometry clip = new RectangleGeometry(bounds);
            for (var i = 0; i < Strokes.Count; i++) {
                if (Strokes[i].Value == 255) {
                    clip = Geometry.Combine(clip, Strokes[i].GetGeometry(), GeometryCombineMode.Xor, null);
                }
            }
            clip.Freeze();

            dc.PushClip(clip);
            for (var i = 0; i < Strokes.Count; i++) {
                if (Strokes[i].Value == 255) {
                    // At each 255 stroke, the clip is rebuilt from only the 255 strokes after it,
                    // so later red or green strokes may cover it again. For strokes [red A, 255 E,
                    // green B], A is drawn outside E, the clip then becomes the full bounds, and B
                    // is drawn everywhere.
                    var p = i + 1;
                    Geometry geometry = new RectangleGeometry(bounds);
                    for (int j = p; j < Strokes.Count; j++) {
                        if (Strokes[j].Value == 255) {
                            geometry = Geometry.Combine(geometry, Strokes[j].GetGeometry(), GeometryCombineMode.Xor, null);
                        }
                    }
                    geometry.Freeze();

                    // Popping the previous clip before pushing the new one keeps the stack at one
                    // opacity entry plus one clip.
                    dc.Pop();
                    dc.PushClip(geometry);
                }
                else {
                    // Value 0 draws red; any value other than 0 or 255 draws green.
                    dc.DrawGeometry((Strokes[i].Value == 0 ? Brushes.Red : Brushes.Green), null, Strokes[i].GetGeometry());
                }
            }
            // The first Pop removes the current clip and the second removes the opacity pushed
            // above.
            dc.Pop();
            dc.Pop();
        }

        // All shadow pens are drawn before any white pens, so a shadow never covers another
        // shape's white outline. Selection uses a solid line and hover a dashed one, and both
        // appear only while editing is allowed.
        if (this.canEdit) {
            if (this.selectedItem is not null) dc.DrawGeometry(null, WhitePenShadow, this.selectedItem.GetGeometry());
            if (this.hoverItem is not null) dc.DrawGeometry(null, WhiteDashedPenShadow, this.hoverItem.GetGeometry());
        }

        // The brush cursor is drawn only in brush-like modes (neither Rectangle nor Lasso), only
        // when no item is hovered, and only when the pointer position is known; its radius comes
        // from BrushSizeHalf.
        if (this.hoverItem is null &&
                this.pointerPosition is not null &&
                this.GrabCutBehavior.DrawMode !=GrabCutDrawMode.Rectangle &&
                this.GrabCutBehavior.DrawMode != GrabCutDrawMode.Lasso) {
            var brushRadius = this.GrabCutBehavior.BrushSizeHalf();
            dc.DrawEllipse(null, WhitePenShadow, this.pointerPosition.Value, brushRadius, brushRadius);
        }

        if (this.canEdit) {
            if (this.selectedItem is not null) dc.DrawGeometry(null, WhitePen, this.selectedItem.GetGeometry());
            if (this.hoverItem is not null) dc.DrawGeometry(null, WhiteDashedPen, this.hoverItem.GetGeometry());
        }

        if (this.hoverItem is null &&
                this.pointerPosition is not null &&
                this.GrabCutBehavior.DrawMode != GrabCutDrawMode.Rectangle &&
                this.GrabCutBehavior.DrawMode != GrabCutDrawMode.Lasso) {
            var brushRadius = this.GrabCutBehavior.BrushSizeHalf();
            dc.DrawEllipse(null, WhitePen, this.pointerPosition.Value, brushRadius, brushRadius);
        }

        // The preview of the shape being drawn appears only during the Create action.
        if (this.currentAction != GrabCutBehavior.Action.Create) {
            return;
        }

        if (GrabCutBehavior.DrawMode == GrabCutDrawMode.Rectangle) {
            // Rect(Point, Point) spans the first two lasso points as opposite corners, so this
            // needs at least two points in mLasso.
            dc.DrawRectangle(null, WhitePenShadow, new Rect(GrabCutBehavior!.mLasso[0], GrabCutBehavior.mLasso[1]));
            dc.DrawRectangle(null, WhitePen, new Rect(GrabCutBehavior.mLasso[0], GrabCutBehavior.mLasso[1]));
        }
        else if (GrabCutBehavior.DrawMode == GrabCutDrawMode.Lasso) {
            // The fitting tolerance is divided by the zoom factor so it stays constant on screen;
            // for example, a tolerance of 2 at zoom 4 gives 0.5 in the lasso's coordinates.
            var simp = GeometryHelper.Simplify(this.GrabCutBehavior.mLasso, (GrabCutBehavior.FittingDistanceTolerance / GrabCutBehavior.ActiveView.ZoomFactor), 10);
            var lassoGeometry = GeometryHelper.GetPathGeometryFromCatmullRomSpline(simp, 1.0 / 6, false);
            lassoGeometry.Freeze();
            // A curve with empty bounds is skipped rather than stroked.
            if (!lassoGeometry.Bounds.IsEmpty) {
                dc.DrawGeometry(null, WhitePenShadow, lassoGeometry);
                dc.DrawGeometry(null, WhitePen, lassoGeometry);
            }
        }
    }
}
