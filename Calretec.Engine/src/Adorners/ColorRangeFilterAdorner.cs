/*
 * Draws the color-range filter tool's overlay: a filled circle at each filter's position, painted
 * in that filter's color. Like the cluster-mask adorner, it follows the active tool, attaches only
 * to a ColorRangeFilterBehavior, and redraws when the behavior, its Masks collection or any filter
 * item reports a change. Unlike that adorner, registration first copies the behavior's current
 * selection, hover, ShowMask, IsIdentity and action, so the cached state is right before any
 * notification arrives. Selected or hovered filters are drawn larger and with a bolder outline.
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
    /// The color range adorner.
    /// </summary>
    public class ColorRangeFilterAdorner : AdornerBase
    {
        /// <summary>
        /// Backing field
        /// </summary>
        private ColorRangeFilterBehavior _ui_colorRangeBehavior;

        /// <summary>
        /// Backing field
        /// </summary>
        private ObservableCollection<ColorRangeFilterInfoViewModel> _ui_colorRangeFilters;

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
        private ColorRangeFilterInfoViewModel _ui_selectedInfo;

        /// <summary>
        /// Backing field
        /// </summary>
        private ColorRangeFilterInfoViewModel _ui_hoverInfo;

        /// <summary>
        /// Backing field
        /// </summary>
        private ColorRangeFilterBehavior.Action _ui_action;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorRangeFilterAdorner"/> class.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="adornedElement"></param>
        public ColorRangeFilterAdorner(EngineView view, UIElement adornedElement)
            : base(view, adornedElement)
        {
            // Not hit-testable, so pointer input passes through to the view underneath.
            this.IsHitTestVisible = false;
            // The as cast gives null when another tool is active, and OnRender then draws nothing.
            this.ColorRangeFilterBehavior = this.ActiveToolBehavior as ColorRangeFilterBehavior;
        }

        /// <summary>
        /// Notifies the ToolBehavior of the active tool has been changed
        /// </summary>
        /// <param name="toolBehavior"></param>
        protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
        {
            // On each tool switch, the adorner detaches from the previous behavior and attaches
            // only if the new one is a ColorRangeFilterBehavior.
            this.ColorRangeFilterBehavior = toolBehavior as ColorRangeFilterBehavior;
        }

        /// <summary>
        /// The color range behavior
        /// </summary>
        public ColorRangeFilterBehavior ColorRangeFilterBehavior
        {
            get
            {
                return _ui_colorRangeBehavior;
            }
            set
            {
                // Unregisters before the field changes, because _componentUnregister removes
                // listeners from whatever the property currently returns.
                if (_ui_colorRangeBehavior != null)
                {
                    _componentUnregister();
                }
                _ui_colorRangeBehavior = value;
                if (_ui_colorRangeBehavior != null)
                {
                    _componentRegister();
                }
                // Always redraws, so detaching to null clears the circles.
                this.InvalidateVisual();
            }
        }

        public ObservableCollection<ColorRangeFilterInfoViewModel> ColorRangeFilters
        {
            get
            {
                return _ui_colorRangeFilters;
            }
            set
            {
                // Reassigning the same collection does nothing, which keeps handlers from being
                // attached twice.
                if (_ui_colorRangeFilters == value)
                {
                    return;
                }
                if (_ui_colorRangeFilters != null)
                {
                    // The old collection and its items are unhooked before the swap, so they stop
                    // invalidating this adorner.
                    _ui_colorRangeFilters.CollectionChanged -= _colorRangeCollection_CollectionChanged;
                    foreach (var item in _ui_colorRangeFilters)
                    {
                        item.PropertyChanged -= _colorRangeInfo_PropertyChanged;
                    }
                }
                _ui_colorRangeFilters = value;
                RaisePropertyChanged(PropertyTokens.EngineView.Masks);
                // With a null collection, nothing is subscribed.
                if (_ui_colorRangeFilters == null)
                {
                    return;
                }
                _ui_colorRangeFilters.CollectionChanged += _colorRangeCollection_CollectionChanged;
                // Existing items are hooked here; later additions are hooked in the
                // CollectionChanged handler.
                foreach (var item in _ui_colorRangeFilters)
                {
                    item.PropertyChanged += _colorRangeInfo_PropertyChanged;
                }
            }
        }

        void _colorRangeCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove adjust item subscriptions; Replace, Move and Reset leave them
            // unchanged and just redraw.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The explicit NotificationObject cast throws if an added item does not derive
                    // from it.
                    foreach (NotificationObject item in e.NewItems)
                    {
                        item.PropertyChanged += _colorRangeInfo_PropertyChanged;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (NotificationObject item in e.OldItems)
                    {
                        item.PropertyChanged -= _colorRangeInfo_PropertyChanged;
                    }
                    break;
            }
            this.InvalidateVisual();
        }

        void _colorRangeInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on a filter item, such as its color or position, redraws all
            // circles.
            this.InvalidateVisual();
        }

        void _componentRegister()
        {
            // The behavior exposes its filters as Masks; assigning through the property subscribes
            // to the collection and its items.
            this.ColorRangeFilters = ColorRangeFilterBehavior.Masks;
            this._ui_showMask = ColorRangeFilterBehavior.ShowMask;
            this._ui_isIdentity = ColorRangeFilterBehavior.IsIdentity;
            this._ui_selectedInfo = ColorRangeFilterBehavior.SelectedItem;
            this._ui_hoverInfo = ColorRangeFilterBehavior.HoverItem;
            this._ui_action = ColorRangeFilterBehavior.CurrentAction;
            // Listeners are added after the values are copied. Each listens to one property name,
            // and _componentUnregister removes the same six.
            PropertyChangedEventManager.AddListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.Masks);
            PropertyChangedEventManager.AddListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.SelectedItem);
            PropertyChangedEventManager.AddListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.ShowMask);
            PropertyChangedEventManager.AddListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.IsIdentity);
            PropertyChangedEventManager.AddListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.HoverItem);
            PropertyChangedEventManager.AddListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.CurrentAction);
        }
        void _componentUnregister()
        {
            PropertyChangedEventManager.RemoveListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.Masks);
            PropertyChangedEventManager.RemoveListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.SelectedItem);
            PropertyChangedEventManager.RemoveListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.ShowMask);
            PropertyChangedEventManager.RemoveListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.IsIdentity);
            PropertyChangedEventManager.RemoveListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.HoverItem);
            PropertyChangedEventManager.RemoveListener(ColorRangeFilterBehavior, this, PropertyTokens.ColorRangeFilterBehavior.CurrentAction);
        }

        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            // The base class handles its own notifications first and ends processing when it
            // returns true.
            if (base.OnReceivePropertyChanged(sender, propertyName))
            {
                return true;
            }

            // Each branch refreshes one cached value from the behavior before the redraw below.
            if (propertyName == PropertyTokens.ColorRangeFilterBehavior.Masks)
            {
                this.ColorRangeFilters = this.ColorRangeFilterBehavior.Masks;
            }
            else if (propertyName == PropertyTokens.ColorRangeFilterBehavior.SelectedItem)
            {
                this._ui_selectedInfo = this.ColorRangeFilterBehavior.SelectedItem;
            }
            else if (propertyName == PropertyTokens.ColorRangeFilterBehavior.ShowMask)
            {
                this._ui_showMask = this.ColorRangeFilterBehavior.ShowMask;
            }
            else if (propertyName == PropertyTokens.ColorRangeFilterBehavior.IsIdentity)
            {
                this._ui_isIdentity = this.ColorRangeFilterBehavior.IsIdentity;
            }
            else if (propertyName == PropertyTokens.ColorRangeFilterBehavior.HoverItem)
            {
                this._ui_hoverInfo = this.ColorRangeFilterBehavior.HoverItem;
            }
            else if (propertyName == PropertyTokens.ColorRangeFilterBehavior.CurrentAction)
            {
                this._ui_action = this.ColorRangeFilterBehavior.CurrentAction;
            }

            this.InvalidateVisual();
            // Always true once past the base check, so every name delivered here counts as
            // handled.
            return true;
        }

        /// <summary>
        /// Draws the shape
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            // Nothing is drawn until a color range behavior is attached.
            if (this.ColorRangeFilterBehavior == null)
            {
                return;
            }
            // Radii scale with InvZoomFactor: at InvZoomFactor 2, a normal circle has radius 12
            // and a selected or hovered one has radius 14.
            var centerGemoetryRadius = 6 * this.InvZoomFactor;
            var hoverRadius = 7 * this.InvZoomFactor;
            foreach (var info in this.ColorRangeFilters)
            {

                var center = info.Position;
                // Selected and hovered filters share the larger radius; a filter that is neither
                // uses 6.
                var radius = this._ui_selectedInfo == info || this._ui_hoverInfo == info ? hoverRadius : centerGemoetryRadius;
                // The shadow outline is drawn first, then the filled circle with the white or bold
                // white pen on top of it.
                dc.DrawEllipse(null, this.WhitePenShadow, center, radius, radius);
                // A new SolidColorBrush is built for every filter on every render, taking the
                // filter's Color directly.
                dc.DrawEllipse(new SolidColorBrush(info.Color), this._ui_selectedInfo == info || this._ui_hoverInfo == info ? this.BoldWhitePen : this.WhitePen, center, radius, radius);
            }
        }
    }
}
