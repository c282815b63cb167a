/*
 * Draws the cluster-mask tool's overlay on the engine view: the behavior's mask bitmap stretched
 * over the image, a line from the first mask's center to every other mask's center, and a round
 * handle at each center. The adorner follows whichever tool behavior is active and draws only when
 * that behavior is a ClusterMaskBehavior. It hears changes from three sources: the behavior's
 * properties through PropertyChangedEventManager, the Masks collection's CollectionChanged, and
 * each mask's PropertyChanged. Every one of these ends in InvalidateVisual, so OnRender reads the
 * current state. Selection and hover, copied from the behavior, decide which handle shape each
 * mask gets.
 */
namespace Calretec.Engine.Adorners
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Collections.ObjectModel;
    using System.Windows.Media;
    using System.ComponentModel;
    using Calretec.Engine.Views;
    using Calretec.Engine.Tools.Behaviors;
    using Calretec.Core.MVVM;

    /// <summary>
    /// The cluster Mask adorner.
    /// </summary>
    public class ClusterMaskAdorner : AdornerBase
    {
        /// <summary>
        /// Backing field
        /// </summary>
        private ClusterMaskBehavior _ui_clusterMaskBehavior;

        /// <summary>
        /// Backing field
        /// </summary>
        private ObservableCollection<ClusterMaskInfoViewModel> _ui_masks;

        /// <summary>
        /// Backing field
        /// </summary>
        private bool _ui_showMask;

        /// <summary>
        /// Backing field
        /// </summary>
        private bool _ui_isIdentity;

        /// <summary>
        /// backing field
        /// </summary>
        private ClusterMaskInfoViewModel _ui_selectedInfo;

        /// <summary>
        /// Backing field
        /// </summary>
        private ClusterMaskInfoViewModel _ui_hoverInfo;

        /// <summary>
        /// Backing field
        /// </summary>
        private ClusterMaskBehavior.Action _ui_action;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMaskAdorner"/> class.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="adornedElement"></param>
        public ClusterMaskAdorner(EngineView view, UIElement adornedElement)
            : base(view, adornedElement)
        {
            // Excluded from hit testing, so mouse input over the overlay reaches the elements
            // beneath it.
            this.IsHitTestVisible = false;
            // Attaches to the tool that is active at creation; the as cast yields null for any
            // other behavior type, and the adorner then draws nothing.
            this.ClusterMaskBehavior = this.ActiveToolBehavior as ClusterMaskBehavior;
        }

        /// <summary>
        /// Notifies the ToolBehavior of the active tool has been changed
        /// </summary>
        /// <param name="toolBehavior"></param>
        protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
        {
            // Called on every tool switch; a non-cluster tool sets null, which detaches the
            // listeners and clears the drawing.
            this.ClusterMaskBehavior = toolBehavior as ClusterMaskBehavior;
        }

        /// <summary>
        /// The cluster mask behavior
        /// </summary>
        public ClusterMaskBehavior ClusterMaskBehavior
        {
            get
            {
                return _ui_clusterMaskBehavior;
            }
            set
            {
                // Listeners must be removed while the field still holds the old behavior, because
                // _componentUnregister reads the ClusterMaskBehavior property. Assigning first
                // would remove them from the new behavior and leave the old one still delivering.
                if (_ui_clusterMaskBehavior != null)
                {
                    _componentUnregister();
                }
                _ui_clusterMaskBehavior = value;
                if (_ui_clusterMaskBehavior != null)
                {
                    // Only a non-null behavior is attached, since _componentRegister dereferences
                    // it.
                    _componentRegister();
                }
                // Redraws in every case, including null, so the old overlay disappears.
                this.InvalidateVisual();
            }
        }

        public ObservableCollection<ClusterMaskInfoViewModel> Masks
        {
            get
            {
                return _ui_masks;
            }
            set
            {
                // The same instance returns early; without this, handlers would be added a second
                // time to the collection and to each item, and every change would redraw twice.
                if (_ui_masks == value)
                {
                    return;
                }
                if (_ui_masks != null)
                {
                    // The old collection and its items are unhooked before the swap, so a
                    // discarded collection no longer triggers redraws.
                    _ui_masks.CollectionChanged -= _clusterMaskCollection_CollectionChanged;
                    foreach (var item in _ui_masks)
                    {
                        item.PropertyChanged -= _clusterMaskInfo_PropertyChanged;
                    }
                }
                _ui_masks = value;
                RaisePropertyChanged(PropertyTokens.EngineView.Masks);
                // A null collection leaves the adorner subscribed to nothing.
                if (_ui_masks == null)
                {
                    return;
                }
                _ui_masks.CollectionChanged += _clusterMaskCollection_CollectionChanged;
                foreach (var item in _ui_masks)
                {
                    // Items already in the new collection are subscribed here; later additions are
                    // subscribed by the CollectionChanged handler.
                    item.PropertyChanged += _clusterMaskInfo_PropertyChanged;
                }
            }
        }

        void _clusterMaskCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps per-item subscriptions in step with the collection: Add subscribes new items
            // and Remove unsubscribes old ones. Any other action (Replace, Move, Reset) changes no
            // subscription and only triggers the redraw below.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Items are cast to NotificationObject, so an added item that does not derive
                    // from it makes the loop throw InvalidCastException.
                    foreach (NotificationObject item in e.NewItems)
                    {
                        item.PropertyChanged += _clusterMaskInfo_PropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (NotificationObject item in e.OldItems)
                    {
                        item.PropertyChanged -= _clusterMaskInfo_PropertyChanged;
                    }
                    break;
            }
            this.InvalidateVisual();
        }

        void _clusterMaskInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on any mask, such as its center or Lambda, redraws the whole
            // overlay.
            this.InvalidateVisual();
        }

        void _componentRegister()
        {
            // Takes the behavior's current collection before listening, so items already present
            // are subscribed.
            this.Masks = ClusterMaskBehavior.Masks;
            // Each AddListener subscribes to one property name only; the RemoveListener calls in
            // _componentUnregister must use the same names to fully detach.
            PropertyChangedEventManager.AddListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.Masks);
            PropertyChangedEventManager.AddListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.MaskBitmap);
            // ShowMask is handled below and registered here, so its change reaches this
            // adorner.
            PropertyChangedEventManager.AddListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.ShowMask);
            PropertyChangedEventManager.AddListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.IsIdentity);
            PropertyChangedEventManager.AddListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.SelectedItem);
            PropertyChangedEventManager.AddListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.HoverItem);
            PropertyChangedEventManager.AddListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.CurrentAction);
        }
        void _componentUnregister()
        {
            PropertyChangedEventManager.RemoveListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.Masks);
            PropertyChangedEventManager.RemoveListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.MaskBitmap);
            PropertyChangedEventManager.RemoveListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.ShowMask);
            PropertyChangedEventManager.RemoveListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.IsIdentity);
            PropertyChangedEventManager.RemoveListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.SelectedItem);
            PropertyChangedEventManager.RemoveListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.HoverItem);
            PropertyChangedEventManager.RemoveListener(ClusterMaskBehavior, this, PropertyTokens.ClusterMaskBehavior.CurrentAction);
        }

        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            // The base class gets the first chance at each notification; when it reports the
            // notification handled, nothing here runs.
            if (base.OnReceivePropertyChanged(sender, propertyName))
            {
                return true;
            }

            // Each branch copies one behavior property into the adorner. MaskBitmap has no branch
            // and falls through to the redraw, where OnRender reads the bitmap straight from the
            // behavior.
            if (propertyName == PropertyTokens.ClusterMaskBehavior.Masks)
            {
                this.Masks = this.ClusterMaskBehavior.Masks;
            }
            else if (propertyName == PropertyTokens.ClusterMaskBehavior.SelectedItem)
            {
                this._ui_selectedInfo = this.ClusterMaskBehavior.SelectedItem;
            }
            else if (propertyName == PropertyTokens.ClusterMaskBehavior.ShowMask)
            {
                this._ui_showMask = this.ClusterMaskBehavior.ShowMask;
            }
            else if (propertyName == PropertyTokens.ClusterMaskBehavior.IsIdentity)
            {
                this._ui_isIdentity = this.ClusterMaskBehavior.IsIdentity;
            }
            else if (propertyName == PropertyTokens.ClusterMaskBehavior.HoverItem)
            {
                this._ui_hoverInfo = this.ClusterMaskBehavior.HoverItem;
            }
            else if (propertyName == PropertyTokens.ClusterMaskBehavior.CurrentAction)
            {
                this._ui_action = this.ClusterMaskBehavior.CurrentAction;
            }

            // Reached for every name the base does not handle, so the method always reports the
            // notification as handled.
            this.InvalidateVisual();
            return true;
        }

        /// <summary>
        /// Draws the shape
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            // With no cluster behavior attached, nothing is drawn, not even the bitmap.
            if (this.ClusterMaskBehavior == null)
            {
                return;
            }
            // Radii are multiplied by InvZoomFactor. With InvZoomFactor 0.5, the normal handle has
            // radius 3 and the hover handle 3.5 in drawing coordinates.
            var centerGemoetryRadius = 6 * this.InvZoomFactor;
            var hoverRadius = 7 * this.InvZoomFactor;
            var whiteBrush = Brushes.White;

            dc.PushOpacity(1);
            // The bitmap is stretched to the rectangle from the origin to the PixelWidth by
            // PixelHeight reported by the view model, whatever the bitmap's own size.
            dc.DrawImage(this.ClusterMaskBehavior.MaskBitmap, new Rect(0, 0, this.ViewModel.PixelWidth, this.ViewModel.PixelHeight));

            dc.Pop();
            // Starts at 1 because the first mask is the hub. With three masks, lines go from
            // Masks[0] to Masks[1] and from Masks[0] to Masks[2]; with zero or one mask, no line
            // is drawn.
            for (int i = 1; i < this.Masks.Count; i++)
            {
                // The shadow pen is drawn first and the white pen over it, so the white line sits
                // on top of its shadow.
                dc.DrawLine(this.WhitePenShadow, this.Masks[0].Center, this.Masks[i].Center);
                dc.DrawLine(this.WhitePen, this.Masks[0].Center, this.Masks[i].Center);

            }
            foreach (var info in this.Masks)
            {

                var center = info.Center;
                // Selection wins over hover: a mask that is both selected and hovered gets the
                // selected drawing.
                if (this._ui_selectedInfo == info)
                {
                    // A selected mask shows a circle of radius Lambda around its center. Lambda is
                    // not scaled by InvZoomFactor, so this circle keeps its size in image units
                    // while the handles scale.
                    var geometry = new EllipseGeometry(center, info.Lambda, info.Lambda);
                    dc.DrawGeometry(null, this.WhitePenShadow, geometry);
                    dc.DrawGeometry(null, this.WhitePen, geometry);
                    dc.DrawEllipse(null, this.WhitePenShadow, center, centerGemoetryRadius, centerGemoetryRadius);
                    dc.DrawEllipse(whiteBrush, this.WhitePen, center, centerGemoetryRadius, centerGemoetryRadius);
                    // A black dot of radius 5 times InvZoomFactor inside the radius-6 white handle
                    // leaves a white ring around it.
                    dc.DrawEllipse(Brushes.Black, null, center, 5 * this.InvZoomFactor, 5 * this.InvZoomFactor);
                }
                else if (info == this._ui_hoverInfo)
                {
                    // A hovered mask gets a slightly larger handle, radius 7 instead of 6, with no
                    // ring.
                    dc.DrawEllipse(null, this.WhitePenShadow, center, hoverRadius, hoverRadius);
                    dc.DrawEllipse(whiteBrush, this.WhitePen, center, hoverRadius, hoverRadius);
                }
                else
                {
                    dc.DrawEllipse(null, this.WhitePenShadow, center, centerGemoetryRadius, centerGemoetryRadius);
                    dc.DrawEllipse(whiteBrush, this.WhitePen, center, centerGemoetryRadius, centerGemoetryRadius);
                }
            }
        }
    }
}
