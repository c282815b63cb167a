/*
 * Draws on-canvas handles for the masks of the active GeometryFilterBehavior and follows whichever
 * tool behavior becomes active. The behavior's Masks, SelectedItem, HoverItem, ShowMask,
 * IsIdentity and CurrentAction are copied into fields when it is linked, then refreshed by weak
 * PropertyChangedEventManager listeners that report through OnReceivePropertyChanged. The Masks
 * setter subscribes to the collection and to each mask's PropertyChanged, and any such change
 * calls InvalidateVisual so OnRender redraws from the cached state. OnRender draws the selected
 * mask in full, the hovered mask as a dot slightly larger than the others, and the other masks as
 * centre dots, with sizes scaled by InvZoomFactor.
 */
using Calretec.Engine.Views;
using System.Collections.ObjectModel;
using Calretec.Engine.Tools.Behaviors;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Engine.Adorners
{
    public class GeometryFilterAdorner : AdornerBase
    {
        /// <summary>
        /// The adorner takes no hit tests, and it picks up a GeometryFilterBehavior that is already
        /// active at construction; any other behavior type gives null.
        /// </summary>
        public GeometryFilterAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement) {
            this.IsHitTestVisible = false;
            this.GeometryFilterBehavior = this.ActiveToolBehavior as GeometryFilterBehavior;
        }

        /// <summary>
        /// Any behavior that is not a GeometryFilterBehavior sets the property to null, which
        /// unlinks the old one and makes OnRender draw nothing.
        /// </summary>
        protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior) {
            this.GeometryFilterBehavior = toolBehavior as GeometryFilterBehavior;
        }

        public GeometryFilterBehavior GeometryFilterBehavior {
            get => _geometryFilterBehavior;
            // UnlinkSource must run before the field changes, because it removes listeners from
            // the behavior currently held; LinkSource then reads the new one. Assigning the same
            // behavior still unlinks and relinks.
            set {
                UnlinkSource();
                _geometryFilterBehavior = value;
                LinkSource();
                this.InvalidateVisual();
            }
        }

        public ObservableCollection<GeometryFilterInfoViewModel> Masks
        {
            get => _masks;
            set
            {
                if (_masks == value)
                    return;

                if (_masks is not null)
                {
                    _masks.CollectionChanged -= OnMasksCollectionChanged;
                    foreach (GeometryFilterInfoViewModel layer in _masks)
                        layer.PropertyChanged -= new PropertyChangedEventHandler(OnLayerPropertyChanged);
                }
                _masks = value;
                this.RaisePropertyChanged(nameof(Masks));
                if (_masks is null)
                    return;

                _masks.CollectionChanged += OnMasksCollectionChanged;
                foreach (GeometryFilterInfoViewModel layer in _masks)
                    layer.PropertyChanged += OnLayerPropertyChanged;
            }
        }

        /// <summary>
        /// Only Add and Remove update per-mask subscriptions, but a change of any action triggers a
        /// redraw.
        /// </summary>
        private void OnMasksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (GeometryFilterInfoViewModel layer in e.NewItems)
                        layer.PropertyChanged += OnLayerPropertyChanged;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (GeometryFilterInfoViewModel layer in e.OldItems)
                        layer.PropertyChanged -= OnLayerPropertyChanged;
                    break;
            }
            this.InvalidateVisual();
        }

        private void OnLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.InvalidateVisual();
        }

        private void LinkSource()
        {
            // With no behavior, Masks and the cached fields keep their old contents; OnRender
            // stops early in that case.
            if (this.GeometryFilterBehavior is null)
                return;
            // Current values are copied first, because the listeners below report only later
            // changes.
            this.Masks = this.GeometryFilterBehavior.Masks;
            _selectedLayer = this.GeometryFilterBehavior.SelectedItem;
            _mustShowMask = this.GeometryFilterBehavior.ShowMask;
            _geometryIsIdentity = this.GeometryFilterBehavior.IsIdentity;
            _hoverMask = this.GeometryFilterBehavior.HoverItem;
            _action = this.GeometryFilterBehavior.CurrentAction;
            // One weak listener is added per property name, so the behavior holds no strong
            // reference to this adorner; notifications come back through OnReceivePropertyChanged.
            PropertyChangedEventManager.AddListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.Masks));
            PropertyChangedEventManager.AddListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.IsIdentity));
            PropertyChangedEventManager.AddListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.SelectedItem));
            PropertyChangedEventManager.AddListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.HoverItem));
            PropertyChangedEventManager.AddListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.ShowMask));
            PropertyChangedEventManager.AddListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.CurrentAction));
        }

        private void UnlinkSource()
        {
            // UnlinkSource reads the behavior still held, so it must run before the field is
            // replaced.
            if (this.GeometryFilterBehavior is null)
                return;
            PropertyChangedEventManager.RemoveListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.Masks));
            PropertyChangedEventManager.RemoveListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.IsIdentity));
            PropertyChangedEventManager.RemoveListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.SelectedItem));
            PropertyChangedEventManager.RemoveListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.HoverItem));
            PropertyChangedEventManager.RemoveListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.ShowMask));
            PropertyChangedEventManager.RemoveListener(this.GeometryFilterBehavior, this, nameof(this.GeometryFilterBehavior.CurrentAction));
        }

        /// <summary>
        /// Names handled by the base class stop here. Otherwise the matching cached field is
        /// refreshed from the behavior, and the adorner is redrawn even for names not listed.
        /// </summary>
        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            if (base.OnReceivePropertyChanged(sender, propertyName))
                return true;

            if (propertyName == nameof(GeometryFilterBehavior.Masks))
                this.Masks = this.GeometryFilterBehavior.Masks;
            else if (propertyName == nameof(GeometryFilterBehavior.ShowMask))
                _mustShowMask = this.GeometryFilterBehavior.ShowMask;
            else if (propertyName == nameof(GeometryFilterBehavior.IsIdentity))
                _geometryIsIdentity = this.GeometryFilterBehavior.IsIdentity;
            else if (propertyName == nameof(GeometryFilterBehavior.SelectedItem))
                _selectedLayer = this.GeometryFilterBehavior.SelectedItem;
            else if (propertyName == nameof(GeometryFilterBehavior.HoverItem))
                _hoverMask = this.GeometryFilterBehavior.HoverItem;
            else if (propertyName == nameof(GeometryFilterBehavior.CurrentAction))
                _action = this.GeometryFilterBehavior.CurrentAction;
            this.InvalidateVisual();
            return true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (this.GeometryFilterBehavior is null)
                return;

            // Handle sizes are multiplied by InvZoomFactor; with InvZoomFactor 0.5, the point
            // radius r is 1.5, the dot radius R is 3 and the first-point radius off is 3.5.
            double r = 3d * this.InvZoomFactor, R = 6d * this.InvZoomFactor, off = 7d * this.InvZoomFactor;

            Brush centerBrush = Brushes.White;

            // Masks can be null when the behavior has none; then there is nothing to draw.
            if (this.Masks is null)
                return;
            foreach (GeometryFilterInfoViewModel mask in this.Masks)
            {
                Point centerP = mask.StartPoint;
                // The selected mask shows its geometry and every point, with the first point at
                // the larger radius off; when Radius is not zero, its outer geometry is also drawn
                // dashed.
                if (_selectedLayer == mask)
                {
                    // All shadow strokes are drawn before the white strokes, so the white outlines
                    // lie on top of their shadows.
                    var geom = mask.Geometry;
                    var positiveGeom = mask.OuterGeometry;
                    var points = mask.Points;
                    var raidus = mask.Radius;

                    // Geometry
                    if (geom is not null)
                        dc.DrawGeometry(null, WhitePenShadow, geom);
                    dc.DrawEllipse(null, WhitePenShadow, points[0], off, off);
                    for (int i = 1; i < points.Length; ++i)
                        dc.DrawEllipse(null, WhitePenShadow, points[i], r, r);

                    if (positiveGeom != null && !raidus.IsZero())
                        dc.DrawGeometry(null, WhiteDashedPenShadow, positiveGeom);

                    if (geom is not null)
                        dc.DrawGeometry(null, WhitePen, geom);
                    dc.DrawEllipse(centerBrush, WhitePen, points[0], off, off);
                    for (int i = 1; i < points.Length; ++i)
                        dc.DrawEllipse(centerBrush, WhitePen, points[i], r, r);

                    if (positiveGeom != null && !raidus.IsZero())
                        dc.DrawGeometry(null, WhiteDashedPen, positiveGeom);

                    continue;
                }
                // A hovered mask that is not selected shows a dot of radius off at its StartPoint;
                // selection takes precedence because its branch continues first.
                if (mask == _hoverMask)
                {
                    dc.DrawEllipse(null, WhitePenShadow, centerP, off, off);
                    dc.DrawEllipse(centerBrush, WhitePen, centerP, off, off);

                    continue;
                }

                // Every other mask shows a dot of radius R at its StartPoint, with the shadow
                // drawn first.
                dc.DrawEllipse(null, WhitePenShadow, centerP, R, R);
                dc.DrawEllipse(centerBrush, WhitePen, centerP, R, R);
            }
        }

        /// <summary>
        /// These fields hold cached copies of the behavior's state, set in LinkSource and refreshed
        /// in OnReceivePropertyChanged.
        /// </summary>
        bool _mustShowMask, _geometryIsIdentity;
        GeometryFilterInfoViewModel _selectedLayer, _hoverMask;
        ObservableCollection<GeometryFilterInfoViewModel> _masks;
        GeometryFilterBehavior _geometryFilterBehavior;
        GeometryFilterBehavior.Action _action;
    }
}
