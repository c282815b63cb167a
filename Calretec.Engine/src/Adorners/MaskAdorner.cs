/*
 * Draws the on-canvas editing overlay for mask filters of four kinds (graduated, radial, paint and
 * path) while a MaskBehavior is the active tool. The behavior arrives from the constructor or a
 * tool change. Its setter swaps weak listeners from the old behavior to the new one. Attaching
 * copies the behavior's four filter collections and its display state (selection, hover, current
 * action, mask flags) into this adorner's own properties and fields. Later property notifications
 * refresh those copies, and collection or item changes only trigger a repaint. OnRender then draws
 * each filter in one of three states, checked in order: selected (guides, handles and an optional
 * red mask preview), hovered (preview plus pin), or idle (faded pin or plain handle).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;
using Calretec.Imaging;

namespace Calretec.Engine.Adorners
{
    /// <summary>
    /// Holds its own references to the behavior's collections and state so that OnRender reads
    /// plain fields. All repaint requests go through InvalidateVisual, whether they come from the
    /// behavior, a collection or a single filter item.
    /// </summary>
    public class MaskAdorner : AdornerBase
    {
        /// <summary>
        /// Backing field of MaskBehavior; null whenever the active tool is not a mask tool, and
        /// OnRender then draws nothing.
        /// </summary>
        private MaskBehavior maskBehavior;
        /// <summary>
        /// The four collection fields are written only through their property setters, which move
        /// CollectionChanged and per-item PropertyChanged handlers from the old collection to the
        /// new one.
        /// </summary>
        private ObservableCollection<GraduatedFilterInfoViewModel> graduatedFilters;
        private ObservableCollection<RadialFilterInfoViewModel> radialFilters;
        private ObservableCollection<PaintFilterInfoViewModel> paintFilters;
        private ObservableCollection<PathFilterInfoViewModel> pathFilters;
        /// <summary>
        /// showMask and isIdentity are cached copies of the behavior's flags. Either one being true
        /// turns on the red mask preview for the selected filter.
        /// </summary>
        private bool showMask;
        private bool isIdentity;
        /// <summary>
        /// Compared by reference against each filter in OnRender. A filter that is both selected
        /// and hovered is drawn as selected because that branch is tested first.
        /// </summary>
        private IAdjustmentsLayerInfoViewModel selectedItem;
        private IAdjustmentsLayerInfoViewModel hoverItem;
        /// <summary>
        /// Picks which guide line, ellipse or handle is drawn with a bold pen, marking the part the
        /// current action works on.
        /// </summary>
        private MaskBehavior.Action currentAction;

        public MaskAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
        {
            // The overlay is drawing only; with hit testing off, mouse input reaches the elements
            // beneath it.
            IsHitTestVisible = false;
            // The cast yields null when the active tool is some other behavior, which leaves the
            // adorner empty until a mask tool becomes active.
            MaskBehavior = ActiveToolBehavior as MaskBehavior;
        }

        protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
        {
            // Every tool switch goes through the setter, so listeners on the previous mask
            // behavior are removed even when the new tool is not a mask tool.
            MaskBehavior = toolBehavior as MaskBehavior;
        }

        public MaskBehavior MaskBehavior
        {
            get
            {
                return maskBehavior;
            }
            set
            {
                // Detaching must come before the field is overwritten, because
                // DetachBehaviorListeners reads the MaskBehavior property to know which source to
                // unregister from.
                if (maskBehavior != null)
                {
                    DetachBehaviorListeners();
                }
                // Setting the same behavior again detaches and then re-attaches it, which also
                // refreshes every cached value from it.
                maskBehavior = value;
                if (maskBehavior != null)
                {
                    AttachBehaviorListeners();
                }
                // Repaints in every case, so switching to a non-mask tool clears the overlay
                // through OnRender's early return.
                InvalidateVisual();
            }
        }

        public ObservableCollection<GraduatedFilterInfoViewModel> GraduatedFilters
        {
            get
            {
                return graduatedFilters;
            }
            set
            {
                // Reassigning the same collection returns here; without this check its handlers
                // would be added a second time.
                if (graduatedFilters == value)
                {
                    return;
                }
                // Removes the shared handlers from the outgoing collection and each of its items
                // so they no longer trigger repaints. Every item must implement
                // INotifyPropertyChanged, or the cast throws InvalidCastException.
                if (graduatedFilters != null)
                {
                    graduatedFilters.CollectionChanged -= Filters_CollectionChanged;
                    foreach (GraduatedFilterInfoViewModel item in graduatedFilters)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged -= InvalidateVisual;
                    }
                }
                graduatedFilters = value;
                // The PropertyChanged notice is raised before the new collection is wired, and a
                // null collection stops here with nothing attached.
                RaisePropertyChanged(nameof(GraduatedFilters));
                if (graduatedFilters == null)
                {
                    return;
                }
                // From here on, adding or removing filters and changing any property of an
                // existing filter both end in InvalidateVisual.
                graduatedFilters.CollectionChanged += Filters_CollectionChanged;
                foreach (GraduatedFilterInfoViewModel item in graduatedFilters)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += InvalidateVisual;
                }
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
                // Same pattern as GraduatedFilters: skip identical assignment, unhook the old
                // collection and items, notify, then hook the new collection and items.
                if (radialFilters == value)
                {
                    return;
                }
                if (radialFilters != null)
                {
                    radialFilters.CollectionChanged -= Filters_CollectionChanged;
                    foreach (RadialFilterInfoViewModel item in radialFilters)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged -= InvalidateVisual;
                    }
                }
                radialFilters = value;
                RaisePropertyChanged(nameof(RadialFilters));
                if (radialFilters == null)
                {
                    return;
                }
                radialFilters.CollectionChanged += Filters_CollectionChanged;
                foreach (RadialFilterInfoViewModel item in radialFilters)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += InvalidateVisual;
                }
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
                // Same unhook, notify and rehook sequence as the other filter collections, applied
                // to paint filters.
                if (paintFilters == value)
                {
                    return;
                }
                if (paintFilters != null)
                {
                    paintFilters.CollectionChanged -= Filters_CollectionChanged;
                    foreach (PaintFilterInfoViewModel item in paintFilters)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged -= InvalidateVisual;
                    }
                }
                paintFilters = value;
                RaisePropertyChanged(nameof(PaintFilters));
                if (paintFilters == null)
                {
                    return;
                }
                paintFilters.CollectionChanged += Filters_CollectionChanged;
                foreach (PaintFilterInfoViewModel item in paintFilters)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += InvalidateVisual;
                }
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
                // Same unhook, notify and rehook sequence as the other filter collections, applied
                // to path filters.
                if (pathFilters == value)
                {
                    return;
                }
                if (pathFilters != null)
                {
                    pathFilters.CollectionChanged -= Filters_CollectionChanged;
                    foreach (PathFilterInfoViewModel item in pathFilters)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged -= InvalidateVisual;
                    }
                }
                pathFilters = value;
                RaisePropertyChanged(nameof(PathFilters));
                if (pathFilters == null)
                {
                    return;
                }
                pathFilters.CollectionChanged += Filters_CollectionChanged;
                foreach (PathFilterInfoViewModel item in pathFilters)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += InvalidateVisual;
                }
            }
        }

        /// <summary>
        /// One handler serves all four filter collections, since it only has to keep item
        /// subscriptions in step and repaint.
        /// </summary>
        private void Filters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove change per-item subscriptions here. Other actions fall through
            // to the repaint and leave item subscriptions as they are.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged += InvalidateVisual;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged -= InvalidateVisual;
                    }
                    break;
            }
            // Repaints after every collection action, so a new or removed filter shows on the next
            // frame.
            InvalidateVisual();
        }

        /// <summary>
        /// Adapts the parameterless InvalidateVisual to the PropertyChangedEventHandler signature
        /// so it can be attached to each filter item.
        /// </summary>
        private void InvalidateVisual(object sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private void AttachBehaviorListeners()
        {
            // Assigning through the properties, not the fields, is what subscribes to each
            // collection and its items.
            GraduatedFilters = MaskBehavior.GraduatedFilters;
            RadialFilters = MaskBehavior.RadialFilters;
            PaintFilters = MaskBehavior.PaintFilters;
            PathFilters = MaskBehavior.PathFilters;
            // The scalar state is copied straight into fields, since it needs no subscriptions of
            // its own.
            showMask = MaskBehavior.ShowMask;
            isIdentity = MaskBehavior.IsIdentity;
            selectedItem = MaskBehavior.SelectedItem;
            hoverItem = MaskBehavior.HoverItem;
            currentAction = MaskBehavior.CurrentAction;
            // Registers through WPF's weak event manager, so the behavior does not hold a strong
            // reference to this adorner. Every name listed here needs a matching branch in
            // OnReceivePropertyChanged and a matching RemoveListener call in
            // DetachBehaviorListeners.
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.GraduatedFilters));
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.RadialFilters));
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.PaintFilters));
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.PathFilters));
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.SelectedItem));
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.ShowMask));
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.IsIdentity));
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.HoverItem));
            PropertyChangedEventManager.AddListener(MaskBehavior, this, nameof(MaskBehavior.CurrentAction));
        }

        private void DetachBehaviorListeners()
        {
            // The names must match the nine registered in AttachBehaviorListeners, or
            // notifications from a behavior that is no longer active would keep arriving.
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.GraduatedFilters));
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.RadialFilters));
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.PaintFilters));
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.PathFilters));
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.SelectedItem));
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.ShowMask));
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.IsIdentity));
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.HoverItem));
            PropertyChangedEventManager.RemoveListener(MaskBehavior, this, nameof(MaskBehavior.CurrentAction));
        }

        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            // The base class gets the first chance; a notification it handles does not reach the
            // mask branches.
            if (base.OnReceivePropertyChanged(sender, propertyName))
            {
                return true;
            }
            // Each branch re-reads one value from the behavior. Collections go through their
            // setters so that subscriptions move to the new instance.
            if (propertyName == nameof(MaskBehavior.GraduatedFilters))
            {
                GraduatedFilters = MaskBehavior.GraduatedFilters;
            }
            else if (propertyName == nameof(MaskBehavior.RadialFilters))
            {
                RadialFilters = MaskBehavior.RadialFilters;
            }
            else if (propertyName == nameof(MaskBehavior.PaintFilters))
            {
                PaintFilters = MaskBehavior.PaintFilters;
            }
            else if (propertyName == nameof(MaskBehavior.PathFilters))
            {
                PathFilters = MaskBehavior.PathFilters;
            }
            else if (propertyName == nameof(MaskBehavior.SelectedItem))
            {
                // Selection, hover, action and flag changes only update the cached field; the
                // repaint below makes the change visible.
                selectedItem = MaskBehavior.SelectedItem;
            }
            else if (propertyName == nameof(MaskBehavior.ShowMask))
            {
                showMask = MaskBehavior.ShowMask;
            }
            else if (propertyName == nameof(MaskBehavior.IsIdentity))
            {
                isIdentity = MaskBehavior.IsIdentity;
            }
            else if (propertyName == nameof(MaskBehavior.HoverItem))
            {
                hoverItem = MaskBehavior.HoverItem;
            }
            else if (propertyName == nameof(MaskBehavior.CurrentAction))
            {
                currentAction = MaskBehavior.CurrentAction;
            }

            // Runs for any name that reaches this point, matched or not, and the method then
            // reports the notice as handled.
            InvalidateVisual();
            return true;
        }

        protected void DrawPushpin(DrawingContext dc, Brush brush, Pen pen, Point position, double scale, MaskType type)
        {
            // Uses the unit axes, so the pin is drawn unrotated.
            DrawPushpin(dc, brush, pen, position, scale, type, new Vector(1, 0), new Vector(0, 1));
        }

        protected void DrawPushpin(DrawingContext dc, Brush brush, Pen pen, Point position, double scale, MaskType type, Vector vx, Vector vy)
        {
            if (type == MaskType.Graduated)
            {
                // The matrix rows are vx and vy, so a local point (x, y) maps to x*vx + y*vy
                // before scaling and translation. The rectangle's 12-unit width lies along vx and
                // its 18-unit height along vy.
                Matrix matrix = Matrix.Identity;
                matrix.M11 = vx.X;
                matrix.M12 = vx.Y;
                matrix.M21 = vy.X;
                matrix.M22 = vy.Y;
                // Scale and Translate are appended after the axis mapping. For example, with scale
                // 0.5, unit axes and position (100, 50), the corner (-6, -9) becomes (-3, -4.5)
                // and then (97, 45.5).
                matrix.Scale(scale, scale);
                matrix.Translate(position.X, position.Y);
                var streamGeometry = new StreamGeometry();
                using (var streamGeometryContext = streamGeometry.Open())
                {
                    // The figure is filled and closed, so the four transformed corners form a
                    // solid quadrilateral.
                    streamGeometryContext.BeginFigure(matrix.Transform(new Point(-6, -9)), true, true);
                    streamGeometryContext.LineTo(matrix.Transform(new Point(6, -9)), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.LineTo(matrix.Transform(new Point(6, 9)), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.LineTo(matrix.Transform(new Point(-6, 9)), isStroked: true, isSmoothJoin: false);
                    streamGeometryContext.Close();
                }
                // Frozen geometry cannot be changed afterwards, and WPF does not need to track it
                // for changes while it is drawn.
                streamGeometry.Freeze();
                dc.DrawGeometry(brush, pen, streamGeometry);
            }
            else
            {
                // Every type other than Graduated gets a circle of radius 8*scale, the same size
                // that radial pin brushes are built for.
                dc.DrawEllipse(brush, pen, position, 8 * scale, 8 * scale);
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // With no mask tool active there is nothing to draw. The filter collections must be
            // non-null while a behavior is set, because the loops below enumerate them directly.
            if (MaskBehavior == null)
            {
                return;
            }
            // Every handle size is multiplied by InvZoomFactor. For InvZoomFactor 2, handleRadius
            // is 14, hoverHandleRadius 16, arrowSize 24, and anchorHalfSize and controlPointRadius
            // are 6.
            double invZoomFactor = InvZoomFactor;
            double handleRadius = 7.0 * InvZoomFactor;
            double hoverHandleRadius = 8.0 * InvZoomFactor;
            double arrowSize = 12.0 * InvZoomFactor;
            double anchorHalfSize = 3.0 * InvZoomFactor;
            double controlPointRadius = 3.0 * InvZoomFactor;
            // The white fill for paint and path handle circles.
            SolidColorBrush solidColorBrush = Brushes.White;
            // Filters are drawn in the order graduated, paint, path, radial, so radial overlays
            // sit on top of the rest.
            foreach (GraduatedFilterInfoViewModel graduatedFilter in GraduatedFilters)
            {
                Point startPoint = graduatedFilter.StartPoint;
                Point endPoint = graduatedFilter.EndPoint;
                Point center = graduatedFilter.Center;
                if (selectedItem == graduatedFilter)
                {
                    // The guide lines run perpendicular to the start-to-end axis, one through each
                    // endpoint.
                    Vector guideDirection = (startPoint - endPoint).Perpendicular();
                    guideDirection.Normalize();
                    // 20000 units each way from the endpoint, so the guides cross the whole render
                    // area for any ordinary size.
                    Vector vector = guideDirection * 20000.0;
                    // Shadow strokes go down first and the white strokes on top of them. This
                    // pattern repeats throughout OnRender.
                    dc.DrawLine(WhitePenShadow, startPoint - vector, startPoint + vector);
                    dc.DrawLine(WhiteDashedPenShadow, endPoint - vector, endPoint + vector);
                    dc.DrawLine(currentAction == MaskBehavior.Action.Graduated_MoveGradientStartLine ? BoldWhitePen : WhitePen, startPoint - vector, startPoint + vector);
                    dc.DrawLine(currentAction == MaskBehavior.Action.Graduated_MoveGradientEndLine ? BoldWhiteDashedPen : WhiteDashedPen, endPoint - vector, endPoint + vector);
                    // Draws only the arrow's shadow. The white head, body and tail are drawn
                    // separately below, so head and tail can each turn bold on their own.
                    DrawArrow(dc, Matrix.Identity, startPoint, endPoint, ShadowBrush, WhitePenShadow, arrowSize, HorizontalAlignment.Center);
                    if (graduatedFilter.FilterType == GraduatedFilterType.Linear)
                    {
                        if (showMask || isIdentity)
                        {
                            // Linear preview: alpha 0 at the start line, 64 at MidPoint and 128 at
                            // the end line. With absolute mapping the stops are positioned in the
                            // adorner's own coordinates, and past the end the default Pad spread
                            // keeps alpha 128.
                            var previewBrush = new LinearGradientBrush(new GradientStopCollection
                            {
                                new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 0.0),
                                new GradientStop(Color.FromArgb(64, byte.MaxValue, 0, 0), graduatedFilter.MidPoint),
                                new GradientStop(Color.FromArgb(128, byte.MaxValue, 0, 0), 1.0)
                            })
                            {
                                StartPoint = startPoint,
                                EndPoint = endPoint,
                                MappingMode = BrushMappingMode.Absolute
                            };
                            // The preview brush fills the whole render area, so the gradient shows
                            // across the full view.
                            dc.DrawRectangle(previewBrush, null, new Rect(base.RenderSize));
                        }
                    }
                    else if (graduatedFilter.FilterType == GraduatedFilterType.Radial)
                    {
                        // The mid line sits at the fraction MidPoint along start-to-end; its
                        // shadow is drawn before the preview and its white stroke after.
                        Point midLinePoint = PointExtensions.Lerp(startPoint, endPoint, graduatedFilter.MidPoint);
                        dc.DrawLine(WhitePenShadow, midLinePoint - vector, midLinePoint + vector);
                        if (showMask || isIdentity)
                        {
                            // Radial-type preview peaks at alpha 128 on the mid line and fades to
                            // 0 at both the start and end lines.
                            var previewBrush = new LinearGradientBrush(new GradientStopCollection
                            {
                                new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 0.0),
                                new GradientStop(Color.FromArgb(128, byte.MaxValue, 0, 0), graduatedFilter.MidPoint),
                                new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 1.0)
                            })
                            {
                                StartPoint = startPoint,
                                EndPoint = endPoint,
                                MappingMode = BrushMappingMode.Absolute
                            };
                            dc.DrawRectangle(previewBrush, null, new Rect(base.RenderSize));
                        }
                        dc.DrawLine(currentAction == MaskBehavior.Action.Graduated_RotateGradient ? BoldWhitePen : WhitePen, midLinePoint - vector, midLinePoint + vector);
                    }
                    else if (graduatedFilter.FilterType == GraduatedFilterType.Color)
                    {
                        // Two mid lines, each placed at the fraction MidPoint from the center
                        // toward one endpoint.
                        Point startMidLinePoint = PointExtensions.Lerp(center, startPoint, graduatedFilter.MidPoint);
                        Point endMidLinePoint = PointExtensions.Lerp(center, endPoint, graduatedFilter.MidPoint);
                        dc.DrawLine(WhitePenShadow, startMidLinePoint - vector, startMidLinePoint + vector);
                        dc.DrawLine(WhitePenShadow, endMidLinePoint - vector, endMidLinePoint + vector);
                        if (showMask || isIdentity)
                        {
                            // Alpha 128 plateau centered on the axis. For example, MidPoint 0.4
                            // puts the plateau from offset 0.3 to 0.7, fading to 0 at offsets 0
                            // and 1.
                            var previewBrush = new LinearGradientBrush(new GradientStopCollection
                            {
                                new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 0.0),
                                new GradientStop(Color.FromArgb(128, byte.MaxValue, 0, 0), 0.5 - graduatedFilter.MidPoint * 0.5),
                                new GradientStop(Color.FromArgb(128, byte.MaxValue, 0, 0), 0.5 + graduatedFilter.MidPoint * 0.5),
                                new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 1.0)
                            })
                            {
                                StartPoint = startPoint,
                                EndPoint = endPoint,
                                MappingMode = BrushMappingMode.Absolute
                            };
                            dc.DrawRectangle(previewBrush, null, new Rect(base.RenderSize));
                        }
                        dc.DrawLine(currentAction == MaskBehavior.Action.Graduated_RotateGradient ? BoldWhitePen : WhitePen, startMidLinePoint - vector, startMidLinePoint + vector);
                        dc.DrawLine(currentAction == MaskBehavior.Action.Graduated_RotateGradient ? BoldWhitePen : WhitePen, endMidLinePoint - vector, endMidLinePoint + vector);
                    }
                    // Head and tail turn bold when their endpoint is the one being moved; the body
                    // always uses the normal pen.
                    DrawArrowHead(dc, Matrix.Identity, startPoint, endPoint, null, currentAction == MaskBehavior.Action.Graduated_MoveGradientEndPoint ? BoldWhitePen : WhitePen, arrowSize, HorizontalAlignment.Center);
                    DrawArrowBody(dc, Matrix.Identity, startPoint, endPoint, WhitePen, arrowSize, HorizontalAlignment.Center);
                    DrawArrowTail(dc, Matrix.Identity, startPoint, endPoint, null, currentAction == MaskBehavior.Action.Graduated_MoveGradientStartPoint ? BoldWhitePen : WhitePen, arrowSize, HorizontalAlignment.Center);
                    // The center handle moves the whole gradient, and its outline is bolded during
                    // Graduated_MoveGradient.
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, center, handleRadius, handleRadius);
                    dc.DrawEllipse(null, currentAction == MaskBehavior.Action.Graduated_MoveGradient ? BoldWhitePen : WhitePen, center, handleRadius, handleRadius);
                }
                else if (hoverItem == graduatedFilter)
                {
                    // Hovering always shows the preview, whatever showMask and isIdentity are,
                    // using the same gradients as the selected state.
                    if (graduatedFilter.FilterType == GraduatedFilterType.Linear)
                    {
                        var previewBrush = new LinearGradientBrush(new GradientStopCollection
                        {
                            new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 0.0),
                            new GradientStop(Color.FromArgb(64, byte.MaxValue, 0, 0), graduatedFilter.MidPoint),
                            new GradientStop(Color.FromArgb(128, byte.MaxValue, 0, 0), 1.0)
                        })
                        {
                            StartPoint = startPoint,
                            EndPoint = endPoint,
                            MappingMode = BrushMappingMode.Absolute
                        };
                        dc.DrawRectangle(previewBrush, null, new Rect(base.RenderSize));
                    }
                    else if (graduatedFilter.FilterType == GraduatedFilterType.Radial)
                    {
                        var previewBrush = new LinearGradientBrush(new GradientStopCollection
                        {
                            new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 0.0),
                            new GradientStop(Color.FromArgb(128, byte.MaxValue, 0, 0), graduatedFilter.MidPoint),
                            new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 1.0)
                        })
                        {
                            StartPoint = startPoint,
                            EndPoint = endPoint,
                            MappingMode = BrushMappingMode.Absolute
                        };
                        dc.DrawRectangle(previewBrush, null, new Rect(base.RenderSize));
                    }
                    else if (graduatedFilter.FilterType == GraduatedFilterType.Color)
                    {
                        var previewBrush = new LinearGradientBrush(new GradientStopCollection
                        {
                            new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 0.0),
                            new GradientStop(Color.FromArgb(128, byte.MaxValue, 0, 0), 0.5 - graduatedFilter.MidPoint * 0.5),
                            new GradientStop(Color.FromArgb(128, byte.MaxValue, 0, 0), 0.5 + graduatedFilter.MidPoint * 0.5),
                            new GradientStop(Color.FromArgb(0, byte.MaxValue, 0, 0), 1.0)
                        })
                        {
                            StartPoint = startPoint,
                            EndPoint = endPoint,
                            MappingMode = BrushMappingMode.Absolute
                        };
                        dc.DrawRectangle(previewBrush, null, new Rect(base.RenderSize));
                    }
                    // The pin's long axis follows the gradient direction reversed. For start
                    // (0,-10) and end (0,10), vector becomes (0,-1).
                    Vector vector = (endPoint - startPoint).Normalized();
                    vector = -vector;
                    // Black-to-white gradient across 9*invZoomFactor on either side of the center,
                    // which matches the pin's half-length of 9 units times scale. In the example
                    // above, at invZoomFactor 1, black sits at (0,-9) and white at (0,9).
                    var pinBrush = new LinearGradientBrush(new GradientStopCollection
                    {
                        new GradientStop(Color.FromArgb(byte.MaxValue, 0, 0, 0), 0.0),
                        new GradientStop(Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), 1.0)
                    })
                    {
                        StartPoint = new Point(center.X + vector.X * 9.0 * invZoomFactor, center.Y + vector.Y * 9.0 * invZoomFactor),
                        EndPoint = new Point(center.X - vector.X * 9.0 * invZoomFactor, center.Y - vector.Y * 9.0 * invZoomFactor),
                        MappingMode = BrushMappingMode.Absolute
                    };
                    // Shadow pin first, then the shaded pin with a bold outline for the hovered
                    // state.
                    DrawPushpin(dc, ShadowBrush, WhitePenShadow, center, invZoomFactor, MaskType.Graduated, vector.Perpendicular(), vector);
                    DrawPushpin(dc, pinBrush, BoldWhitePen, center, invZoomFactor, MaskType.Graduated, vector.Perpendicular(), vector);
                }
                else
                {
                    // Same pin geometry and brush as the hover state. The idle pin differs only in
                    // its thinner pen and half opacity.
                    Vector vector = (endPoint - startPoint).Normalized();
                    vector = -vector;
                    var pinBrush = new LinearGradientBrush(new GradientStopCollection
                    {
                        new GradientStop(Color.FromArgb(byte.MaxValue, 0, 0, 0), 0.0),
                        new GradientStop(Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), 1.0)
                    })
                    {
                        StartPoint = new Point(center.X + vector.X * 9.0 * invZoomFactor, center.Y + vector.Y * 9.0 * invZoomFactor),
                        EndPoint = new Point(center.X - vector.X * 9.0 * invZoomFactor, center.Y - vector.Y * 9.0 * invZoomFactor),
                        MappingMode = BrushMappingMode.Absolute
                    };
                    // PushOpacity must be balanced by the Pop below, or the reduced opacity would
                    // carry over to everything drawn later.
                    dc.PushOpacity(0.5);
                    DrawPushpin(dc, ShadowBrush, WhitePenShadow, center, invZoomFactor, MaskType.Graduated, vector.Perpendicular(), vector);
                    DrawPushpin(dc, pinBrush, WhitePen, center, invZoomFactor, MaskType.Graduated, vector.Perpendicular(), vector);
                    dc.Pop();
                }
            }
            // Paint filters have a single handle, drawn the same way in all three states; only
            // selection adds the stroke preview.
            foreach (PaintFilterInfoViewModel paintFilter in PaintFilters)
            {
                // The handle is the first point of the first stroke, so each paint filter needs at
                // least one stroke with at least one point when it is drawn.
                Point paintHandlePoint = paintFilter.Strokes[0].Points[0];
                if (selectedItem == paintFilter)
                {
                    dc.DrawEllipse(null, WhitePenShadow, paintHandlePoint, handleRadius, handleRadius);
                    dc.DrawEllipse(solidColorBrush, WhitePen, paintHandlePoint, handleRadius, handleRadius);
                    // Previews the mask by stamping a red circle of the stroke's radius at every
                    // recorded point. Overlapping stamps add up to a darker red.
                    if (showMask || isIdentity)
                    {
                        foreach (StrokeInfoViewModel stroke in paintFilter.Strokes)
                        {
                            foreach (Point strokePoint in stroke.Points)
                            {
                                var stampBrush = new SolidColorBrush(Color.FromArgb(64, byte.MaxValue, 0, 0));
                                dc.DrawEllipse(stampBrush, null, strokePoint, stroke.Radius, stroke.Radius);
                            }
                        }
                    }
                }
                else if (hoverItem == paintFilter)
                {
                    dc.DrawEllipse(null, WhitePenShadow, paintHandlePoint, handleRadius, handleRadius);
                    dc.DrawEllipse(solidColorBrush, WhitePen, paintHandlePoint, handleRadius, handleRadius);
                }
                else
                {
                    dc.DrawEllipse(null, WhitePenShadow, paintHandlePoint, handleRadius, handleRadius);
                    dc.DrawEllipse(solidColorBrush, WhitePen, paintHandlePoint, handleRadius, handleRadius);
                }
            }
            // A selected path shows its full geometry with anchors and control points. Hovered and
            // idle paths show only a handle at StartPoint.
            foreach (PathFilterInfoViewModel pathFilter in PathFilters)
            {
                Point pathHandlePoint = pathFilter.StartPoint;
                if (selectedItem == pathFilter)
                {
                    // Red fill at alpha 128 with a shadow outline, then the white outline over it.
                    PathGeometry pathGeometry = pathFilter.PathGeometry;
                    dc.DrawGeometry(new SolidColorBrush(Color.FromArgb(128, byte.MaxValue, 0, 0)), WhitePenShadow, pathGeometry);
                    dc.DrawGeometry(null, WhitePen, pathGeometry);
                    int count = pathGeometry.Figures.Count;
                    // The selection set is read through the backing field; it refers to the same
                    // behavior as the MaskBehavior property.
                    ICollection<PathPart> selectionByElement = maskBehavior.PathPartSelectionSet.GetSelectionByElement(pathFilter);
                    // One BitArray per figure, indexed by i below, so the list needs an entry for
                    // every figure. Bit 0 is the figure's start point; a line segment uses one bit
                    // for its end, and a Bezier uses three, for Point1, Point2 and Point3.
                    List<BitArray> list = MaskBehavior.PathEditor.GetSelectionBits(pathGeometry, selectionByElement);
                    // Bit layout example: for Line, Bezier, Line, bit 0 is the start, bit 1 the
                    // line end, bits 2 to 4 the Bezier's Point1, Point2 and Point3, and bit 5 the
                    // last line end.
                    for (int i = 0; i < count; i++)
                    {
                        // Only the figure named by the edit context gets the extra segment
                        // highlight and the trailing tangent.
                        bool isEditedFigure = MaskBehavior.PathEditor.PathEditContext != null && MaskBehavior.PathEditor.PathEditContext.FigureIndex == i;
                        PathFigure pathFigure = pathGeometry.Figures[i];
                        int startBitIndex = 0;
                        BitArray bitArray = list[i];
                        Point previousAnchor = pathFigure.StartPoint;
                        // The start point is drawn as both a circle and a square, which sets it
                        // apart from the other anchors, drawn only as squares.
                        dc.DrawEllipse(null, WhitePenShadow, previousAnchor, controlPointRadius, controlPointRadius);
                        dc.DrawRectangle(null, WhitePenShadow, new Rect(previousAnchor.X - anchorHalfSize, previousAnchor.Y - anchorHalfSize, 2 * anchorHalfSize, 2 * anchorHalfSize));
                        dc.DrawEllipse(null, bitArray[startBitIndex] ? BoldWhitePen : WhitePen, previousAnchor, controlPointRadius, controlPointRadius);
                        dc.DrawRectangle(null, bitArray[startBitIndex] ? BoldWhitePen : WhitePen, new Rect(previousAnchor.X - anchorHalfSize, previousAnchor.Y - anchorHalfSize, 2 * anchorHalfSize, 2 * anchorHalfSize));
                        // bitIndex is the bit index of the next segment's first point. It must advance
                        // by exactly the number of points each segment uses.
                        int bitIndex = startBitIndex + 1;
                        // Counts segments so each one can be compared with the edit context's
                        // SegmentIndex.
                        int segmentIndex = 0;
                        foreach (PathSegment segment in pathFigure.Segments)
                        {
                            bool isSelected = false;
                            if (MaskBehavior.PathEditor.PathEditContext != null)
                            {
                                // A segment is highlighted only when its figure is the edited one
                                // and its position matches SegmentIndex.
                                isSelected = isEditedFigure && MaskBehavior.PathEditor.PathEditContext.SegmentIndex == segmentIndex;
                            }
                            // Line segments have no control points, so only the end anchor square
                            // is drawn, bold when its bit is set.
                            if (segment is LineSegment lineSegment)
                            {
                                Point lineEnd = lineSegment.Point;
                                if (isSelected)
                                {
                                    // The segment being edited gets an extra shadow stroke along
                                    // just its own span.
                                    dc.DrawLine(WhitePenShadow, previousAnchor, lineEnd);
                                }
                                dc.DrawRectangle(null, WhitePenShadow, new Rect(lineEnd.X - anchorHalfSize, lineEnd.Y - anchorHalfSize, 2 * anchorHalfSize, 2 * anchorHalfSize));
                                dc.DrawRectangle(null, bitArray[bitIndex] ? BoldWhitePen : WhitePen, new Rect(lineEnd.X - anchorHalfSize, lineEnd.Y - anchorHalfSize, 2 * anchorHalfSize, 2 * anchorHalfSize));
                                bitIndex++;
                                // previousAnchor always holds the previous anchor. It starts each
                                // segment and, after the loop, is the figure's last anchor.
                                previousAnchor = lineEnd;
                            }
                            else
                            {
                                // Only line and Bezier segments are supported. Any other segment
                                // type, such as an arc, throws during rendering.
                                if (!(segment is BezierSegment bezierSegment))
                                {
                                    throw new ArgumentException($"Unsupported segment type: {segment.GetType().FullName}", "segment");
                                }
                                Point control1 = bezierSegment.Point1;
                                Point control2 = bezierSegment.Point2;
                                Point bezierEnd = bezierSegment.Point3;
                                // Bit bitIndex + 2 belongs to Point3, the Bezier's end anchor.
                                bool isEndAnchorSelected = bitArray[bitIndex + 2];
                                // The highlight curve runs from the previous anchor through both
                                // control points to the end anchor, tracing only this segment.
                                if (isSelected)
                                {
                                    StreamGeometry streamGeometry = new StreamGeometry();
                                    using (StreamGeometryContext ctx = streamGeometry.Open())
                                    {
                                        ctx.BeginFigure(previousAnchor, isFilled: false, isClosed: false);
                                        ctx.BezierTo(control1, control2, bezierEnd, isStroked: true, isSmoothJoin: false);
                                    }
                                    dc.DrawGeometry(null, WhitePenShadow, streamGeometry);
                                }
                                // Control handles are shown only for the segment being edited.
                                // Point1 hangs off the previous anchor and Point2 off this
                                // segment's end anchor.
                                if (isSelected)
                                {
                                    // A control point that lies on its anchor is skipped, since
                                    // its handle line would have no length.
                                    if (!previousAnchor.IsClose(control1))
                                    {
                                        dc.DrawEllipse(null, WhitePenShadow, control1, controlPointRadius, controlPointRadius);
                                        dc.DrawLine(WhitePenShadow, previousAnchor, control1);
                                        dc.DrawEllipse(null, bitArray[bitIndex] ? BoldWhitePen : WhitePen, control1, controlPointRadius, controlPointRadius);
                                        dc.DrawLine(WhitePen, previousAnchor, control1);
                                    }
                                    // Point2 is tested against the end anchor, where its handle
                                    // line attaches.
                                    if (!control2.IsClose(bezierEnd))
                                    {
                                        dc.DrawLine(WhitePenShadow, control2, bezierEnd);
                                        dc.DrawEllipse(null, WhitePenShadow, control2, controlPointRadius, controlPointRadius);
                                        dc.DrawLine(WhitePen, control2, bezierEnd);
                                        dc.DrawEllipse(null, bitArray[bitIndex + 1] ? BoldWhitePen : WhitePen, control2, controlPointRadius, controlPointRadius);
                                    }
                                }
                                dc.DrawRectangle(null, WhitePenShadow, new Rect(bezierEnd.X - anchorHalfSize, bezierEnd.Y - anchorHalfSize, 2 * anchorHalfSize, 2 * anchorHalfSize));
                                dc.DrawRectangle(null, isEndAnchorSelected ? BoldWhitePen : WhitePen, new Rect(bezierEnd.X - anchorHalfSize, bezierEnd.Y - anchorHalfSize, 2 * anchorHalfSize, 2 * anchorHalfSize));
                                // When the end anchor is selected, the next Bezier's first control
                                // handle is drawn too, showing the tangent leaving that anchor.
                                if (isEndAnchorSelected)
                                {
                                    // Looks up where this segment sits in the figure so it can
                                    // check the segment after it.
                                    int indexInFigure = pathFigure.Segments.IndexOf(segment);
                                    if (indexInFigure + 1 < pathFigure.Segments.Count && pathFigure.Segments[indexInFigure + 1] is BezierSegment nextBezier)
                                    {
                                        Point nextControl1 = nextBezier.Point1;
                                        dc.DrawLine(WhitePenShadow, bezierEnd, nextControl1);
                                        dc.DrawEllipse(null, WhitePenShadow, nextControl1, controlPointRadius, controlPointRadius);
                                        dc.DrawLine(WhitePen, bezierEnd, nextControl1);
                                        dc.DrawEllipse(null, bitArray[bitIndex] ? BoldWhitePen : WhitePen, nextControl1, controlPointRadius, controlPointRadius);
                                    }
                                }
                                // Skips past the three bits for Point1, Point2 and Point3.
                                bitIndex += 3;
                                previousAnchor = bezierEnd;
                            }
                            segmentIndex++;
                        }
                        // After the loop previousAnchor is the figure's last anchor, and a
                        // non-zero LastTangent is drawn from there as a line ending in a control
                        // circle.
                        if (isEditedFigure && !MaskBehavior.PathEditor.LastTangent.IsZero())
                        {
                            Point tangentEnd = previousAnchor + MaskBehavior.PathEditor.LastTangent;
                            dc.DrawLine(WhitePenShadow, previousAnchor, tangentEnd);
                            dc.DrawEllipse(null, WhitePenShadow, tangentEnd, controlPointRadius, controlPointRadius);
                            dc.DrawLine(WhitePen, previousAnchor, tangentEnd);
                            dc.DrawEllipse(null, WhitePen, tangentEnd, controlPointRadius, controlPointRadius);
                        }
                    }
                }
                else if (pathFilter == hoverItem)
                {
                    // The hovered path's handle uses a radius one unit larger than the idle radius
                    // (8 against 7, times InvZoomFactor).
                    dc.DrawEllipse(null, WhitePenShadow, pathHandlePoint, hoverHandleRadius, hoverHandleRadius);
                    dc.DrawEllipse(solidColorBrush, WhitePen, pathHandlePoint, hoverHandleRadius, hoverHandleRadius);
                }
                else
                {
                    dc.DrawEllipse(null, WhitePenShadow, pathHandlePoint, handleRadius, handleRadius);
                    dc.DrawEllipse(solidColorBrush, WhitePen, pathHandlePoint, handleRadius, handleRadius);
                }
            }
            // Radial filters are drawn last and so appear above the other kinds.
            foreach (RadialFilterInfoViewModel radialFilter in RadialFilters)
            {
                Point radialCenter = radialFilter.Center;
                if (selectedItem == radialFilter)
                {
                    // One rotation about the center is shared by both ellipses and the preview
                    // brush, so they stay aligned at any Angle.
                    var rotateTransform = new RotateTransform(radialFilter.Angle, radialCenter.X, radialCenter.Y);
                    var outerEllipse = new EllipseGeometry(radialCenter, radialFilter.RadiusX, radialFilter.RadiusY, rotateTransform);
                    // The inner ellipse marks where the feather starts. With RadiusX 100, RadiusY
                    // 60 and Feather 0.25, it measures 75 by 45.
                    var innerEllipse = new EllipseGeometry(radialCenter, radialFilter.RadiusX * (1.0 - radialFilter.Feather), radialFilter.RadiusY * (1.0 - radialFilter.Feather), rotateTransform);
                    if (showMask || isIdentity)
                    {
                        // The alpha holds steady from the center to offset 1 - Feather, then
                        // changes by the outer edge: 128 to 0 normally, 0 to 128 when InvertMask
                        // is set. Pad spread keeps the edge value outside, so an inverted mask
                        // shades everything beyond the ellipse.
                        var previewBrush = new RadialGradientBrush
                        {
                            GradientStops = new GradientStopCollection
                            {
                                new GradientStop(Color.FromArgb((byte)(radialFilter.InvertMask ? 0 : 128), byte.MaxValue, 0, 0), 0.0),
                                new GradientStop(Color.FromArgb((byte)(radialFilter.InvertMask ? 0 : 128), byte.MaxValue, 0, 0), 1.0 - radialFilter.Feather),
                                new GradientStop(Color.FromArgb((byte)(radialFilter.InvertMask ? 128 : 0), byte.MaxValue, 0, 0), 1.0)
                            },
                            MappingMode = BrushMappingMode.Absolute,
                            Center = radialCenter,
                            GradientOrigin = radialCenter,
                            RadiusX = radialFilter.RadiusX,
                            RadiusY = radialFilter.RadiusY,
                            Transform = rotateTransform
                        };
                        dc.DrawRectangle(previewBrush, null, new Rect(0.0, 0.0, base.RenderSize.Width, base.RenderSize.Height));
                    }
                    // The solid and dashed styles swap with InvertMask, so the solid line marks
                    // the edge of the full-strength area. Each ellipse turns bold during its own
                    // resize action.
                    if (radialFilter.InvertMask)
                    {
                        dc.DrawGeometry(null, WhitePenShadow, outerEllipse);
                        dc.DrawGeometry(null, WhiteDashedPenShadow, innerEllipse);
                        dc.DrawGeometry(null, currentAction == MaskBehavior.Action.Radial_ResizeOuter ? BoldWhitePen : WhitePen, outerEllipse);
                        dc.DrawGeometry(null, currentAction == MaskBehavior.Action.Radial_ResizeInner ? BoldWhiteDashedPen : WhiteDashedPen, innerEllipse);
                    }
                    else
                    {
                        dc.DrawGeometry(null, WhiteDashedPenShadow, outerEllipse);
                        dc.DrawGeometry(null, WhitePenShadow, innerEllipse);
                        dc.DrawGeometry(null, currentAction == MaskBehavior.Action.Radial_ResizeOuter ? BoldWhiteDashedPen : WhiteDashedPen, outerEllipse);
                        dc.DrawGeometry(null, currentAction == MaskBehavior.Action.Radial_ResizeInner ? BoldWhitePen : WhitePen, innerEllipse);
                    }
                    // Five handles: the center and four edge points. All the shadow discs are
                    // drawn before any white outline, and each outline turns bold during its own
                    // move action.
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialCenter, handleRadius, handleRadius);
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialFilter.LeftPoint, handleRadius, handleRadius);
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialFilter.TopPoint, handleRadius, handleRadius);
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialFilter.RightPoint, handleRadius, handleRadius);
                    dc.DrawEllipse(ShadowBrush, WhitePenShadow, radialFilter.BottomPoint, handleRadius, handleRadius);
                    dc.DrawEllipse(null, currentAction == MaskBehavior.Action.Radial_MoveGradient ? BoldWhitePen : WhitePen, radialCenter, handleRadius, handleRadius);
                    dc.DrawEllipse(null, currentAction == MaskBehavior.Action.Radial_MoveGradientLeftPoint ? BoldWhitePen : WhitePen, radialFilter.LeftPoint, handleRadius, handleRadius);
                    dc.DrawEllipse(null, currentAction == MaskBehavior.Action.Radial_MoveGradientTopPoint ? BoldWhitePen : WhitePen, radialFilter.TopPoint, handleRadius, handleRadius);
                    dc.DrawEllipse(null, currentAction == MaskBehavior.Action.Radial_MoveGradientRightPoint ? BoldWhitePen : WhitePen, radialFilter.RightPoint, handleRadius, handleRadius);
                    dc.DrawEllipse(null, currentAction == MaskBehavior.Action.Radial_MoveGradientBottomPoint ? BoldWhitePen : WhitePen, radialFilter.BottomPoint, handleRadius, handleRadius);
                }
                else if (radialFilter == hoverItem)
                {
                    // Hovering shows the preview regardless of showMask and isIdentity, using the
                    // same stops as the selected state.
                    var rotateTransform = new RotateTransform(radialFilter.Angle, radialCenter.X, radialCenter.Y);
                    var previewBrush = new RadialGradientBrush
                    {
                        GradientStops = new GradientStopCollection
                        {
                            new GradientStop(Color.FromArgb((byte)(radialFilter.InvertMask ? 0 : 128), byte.MaxValue, 0, 0), 0.0),
                            new GradientStop(Color.FromArgb((byte)(radialFilter.InvertMask ? 0 : 128), byte.MaxValue, 0, 0), 1.0 - radialFilter.Feather),
                            new GradientStop(Color.FromArgb((byte)(radialFilter.InvertMask ? 128 : 0), byte.MaxValue, 0, 0), 1.0)
                        },
                        MappingMode = BrushMappingMode.Absolute,
                        Center = radialCenter,
                        GradientOrigin = radialCenter,
                        RadiusX = radialFilter.RadiusX,
                        RadiusY = radialFilter.RadiusY,
                        Transform = rotateTransform
                    };
                    dc.DrawRectangle(previewBrush, null, new Rect(0.0, 0.0, base.RenderSize.Width, base.RenderSize.Height));
                    // The first color sits at the pin's center and the second at its edge.
                    // InvertMask swaps them, and the radius 8*InvZoomFactor matches the circle
                    // DrawPushpin draws at that scale.
                    var pinBrush = new RadialGradientBrush(radialFilter.InvertMask ? Colors.Black : Colors.White, radialFilter.InvertMask ? Colors.White : Colors.Black)
                    {
                        Center = radialCenter,
                        GradientOrigin = radialCenter,
                        RadiusX = 8.0 * InvZoomFactor,
                        RadiusY = 8.0 * InvZoomFactor,
                        MappingMode = BrushMappingMode.Absolute
                    };
                    // Called with the unit axes, because a round pin needs no orientation.
                    DrawPushpin(dc, ShadowBrush, WhitePenShadow, radialCenter, InvZoomFactor, MaskType.Radial);
                    DrawPushpin(dc, pinBrush, BoldWhitePen, radialCenter, InvZoomFactor, MaskType.Radial);
                }
                else
                {
                    // Idle radial pins are drawn at half opacity with the normal pen. The Pop at
                    // the end of this branch restores full opacity for later drawing.
                    dc.PushOpacity(0.5);
                    var pinBrush = new RadialGradientBrush(radialFilter.InvertMask ? Colors.Black : Colors.White, radialFilter.InvertMask ? Colors.White : Colors.Black)
                    {
                        Center = radialCenter,
                        GradientOrigin = radialCenter,
                        RadiusX = 8.0 * InvZoomFactor,
                        RadiusY = 8.0 * InvZoomFactor,
                        MappingMode = BrushMappingMode.Absolute
                    };
                    DrawPushpin(dc, ShadowBrush, WhitePenShadow, radialCenter, InvZoomFactor, MaskType.Radial);
                    DrawPushpin(dc, pinBrush, WhitePen, radialCenter, InvZoomFactor, MaskType.Radial);
                    dc.Pop();
                }
            }
        }
    }
}
