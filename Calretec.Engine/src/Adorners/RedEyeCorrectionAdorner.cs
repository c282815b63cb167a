/*
 * Draws circle outlines for the red-eye masks of the active red-eye tool and redraws whenever the
 * tool's state or any mask changes. Assigning the behavior detaches from the old one, copies the
 * new one's mask collection, selection, hover item, flags and current action into fields, and
 * registers weak property listeners for each of those properties. Later notifications update the
 * matching field in OnReceivePropertyChanged. Collection and per-item change events only trigger a
 * redraw. OnRender reads the cached fields and the mask collection to pick a pen and opacity for
 * each mask.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Calretec.Core.MVVM;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Engine.Views;

namespace Calretec.Engine.Adorners
{
    public class RedEyeCorrectionAdorner
        : AdornerBase
    {
        /// <summary>
        /// When the active tool is not a red-eye tool, the `as` casts here and in
        /// OnActiveToolBehaviorChanged yield null, so nothing is attached and OnRender draws
        /// nothing.
        /// </summary>
        public RedEyeCorrectionAdorner(EngineView view, UIElement adornedElement)
            : base(view, adornedElement)
        {
            // Lets mouse input pass through the overlay to the adorned element, where the tool
            // behavior handles it.
            this.IsHitTestVisible = false;

            this.RedEyeCorrectionBehavior = this.ActiveToolBehavior as RedEyeCorrectionBehavior;
        }

        protected override void OnActiveToolBehaviorChanged(ToolBehavior toolBehavior)
        {
            this.RedEyeCorrectionBehavior = toolBehavior as RedEyeCorrectionBehavior;
        }

        private RedEyeCorrectionBehavior m_RedEyeCorrectionBehavior;
        /// <summary>
        /// Mirrors the behavior's Masks collection so the adorner can hook collection and item
        /// change events. It is replaced through the RedEyeCorrections setter and never assigned
        /// directly.
        /// </summary>
        private ObservableCollection<RedEyeCorrectionInfoViewModel> m_RedEyeCorrections;
        private bool m_ShowMask;
        private bool m_IsIdentity;
        private RedEyeCorrectionInfoViewModel m_SelectedMask;
        private RedEyeCorrectionInfoViewModel m_HoverMask;
        private RedEyeCorrectionBehavior.Action m_Action;

        public RedEyeCorrectionBehavior RedEyeCorrectionBehavior
        {
            get { return this.m_RedEyeCorrectionBehavior; }
            // Detach must run before the field is overwritten, because it reads the field to find
            // the instance to unregister from. Otherwise the old behavior's listeners would stay
            // registered.
            set
            {
                if (this.m_RedEyeCorrectionBehavior != null)
                {
                    this.RedEyeCorrectionBehavior__Detach();
                }

                this.m_RedEyeCorrectionBehavior = value;

                if (this.m_RedEyeCorrectionBehavior != null)
                {
                    this.RedEyeCorrectionBehavior__Attach();
                }

                // Redraws even when the value is null, so the previous tool's masks disappear.
                InvalidateVisual();

            }
        }

        public ObservableCollection<RedEyeCorrectionInfoViewModel> RedEyeCorrections
        {
            get { return this.m_RedEyeCorrections; }
            // Keeps one subscription per item. Handlers come off the old collection and its items
            // before they go onto the new one. An identical reference returns early so the same
            // items are not subscribed twice.
            set
            {
                if (ReferenceEquals(this.m_RedEyeCorrections, value))
                    return;

                if (this.m_RedEyeCorrections != null)
                {
                    this.m_RedEyeCorrections.CollectionChanged -= this.RedEyeCorrections_CollectionChanged;

                    foreach (var r in this.m_RedEyeCorrections)
                        r.PropertyChanged -= this.RedEyeCorrections_PropertyChanged;
                }

                this.m_RedEyeCorrections = value;

                RaisePropertyChanged(nameof(RedEyeCorrections));

                if (this.m_RedEyeCorrections != null)
                {
                    this.m_RedEyeCorrections.CollectionChanged += this.RedEyeCorrections_CollectionChanged;

                    foreach (var r in this.m_RedEyeCorrections)
                        r.PropertyChanged += this.RedEyeCorrections_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only Add and Remove change item subscriptions, and every kind of change still triggers a
        /// redraw. Items are cast to NotificationObject, so an item of another type makes the loop
        /// throw InvalidCastException.
        /// </summary>
        private void RedEyeCorrections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (NotificationObject item in e.NewItems)
                        {
                            item.PropertyChanged += RedEyeCorrections_PropertyChanged;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (NotificationObject item in e.OldItems)
                        {
                            item.PropertyChanged -= RedEyeCorrections_PropertyChanged;
                        }
                    }
                    break;
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Any property change on any mask, such as center or radius, simply forces a full redraw.
        /// </summary>
        private void RedEyeCorrections_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Snapshots the behavior's current state before listening, so the first render is correct
        /// even before any change notification arrives. Assigning through the RedEyeCorrections
        /// property also hooks the collection events.
        /// </summary>
        private void RedEyeCorrectionBehavior__Attach()
        {
            this.RedEyeCorrections = this.RedEyeCorrectionBehavior.Masks;
            m_SelectedMask = this.RedEyeCorrectionBehavior.SelectedItem;
            m_ShowMask = this.RedEyeCorrectionBehavior.ShowMask;
            m_IsIdentity = this.RedEyeCorrectionBehavior.IsIdentity;
            m_HoverMask = this.RedEyeCorrectionBehavior.HoverItem;
            m_Action = this.RedEyeCorrectionBehavior.CurrentAction;

            // One listener per property name, so RemoveListener in Detach must list the same six
            // names to unregister completely.
            System.ComponentModel.PropertyChangedEventManager.AddListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.Masks));
            System.ComponentModel.PropertyChangedEventManager.AddListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.ShowMask));
            System.ComponentModel.PropertyChangedEventManager.AddListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.IsIdentity));
            System.ComponentModel.PropertyChangedEventManager.AddListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.SelectedItem));
            System.ComponentModel.PropertyChangedEventManager.AddListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.HoverItem));
            System.ComponentModel.PropertyChangedEventManager.AddListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.CurrentAction));

        }

        private void RedEyeCorrectionBehavior__Detach()
        {
            System.ComponentModel.PropertyChangedEventManager.RemoveListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.Masks));
            System.ComponentModel.PropertyChangedEventManager.RemoveListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.ShowMask));
            System.ComponentModel.PropertyChangedEventManager.RemoveListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.IsIdentity));
            System.ComponentModel.PropertyChangedEventManager.RemoveListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.SelectedItem));
            System.ComponentModel.PropertyChangedEventManager.RemoveListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.HoverItem));
            System.ComponentModel.PropertyChangedEventManager.RemoveListener(this.RedEyeCorrectionBehavior, this, nameof(RedEyeCorrectionBehavior.CurrentAction));
        }

        /// <summary>
        /// When the base does not consume the notification, the matching cached field is refreshed.
        /// Unmatched property names still fall through to the redraw and are reported as handled.
        /// </summary>
        protected override bool OnReceivePropertyChanged(object sender, string propertyName)
        {
            if (base.OnReceivePropertyChanged(sender, propertyName))
                return true;

            if (propertyName == nameof(RedEyeCorrectionBehavior.Masks))
            {
                // Goes through the setter so subscriptions move from the old collection to the new
                // one.
                this.RedEyeCorrections = this.RedEyeCorrectionBehavior.Masks;
            }
            else if (propertyName == nameof(RedEyeCorrectionBehavior.ShowMask))
            {
                m_ShowMask = this.RedEyeCorrectionBehavior.ShowMask;
            }
            else if (propertyName == nameof(RedEyeCorrectionBehavior.IsIdentity))
            {
                m_IsIdentity = this.RedEyeCorrectionBehavior.IsIdentity;
            }
            else if (propertyName == nameof(RedEyeCorrectionBehavior.SelectedItem))
            {
                m_SelectedMask = this.RedEyeCorrectionBehavior.SelectedItem;
            }
            else if (propertyName == nameof(RedEyeCorrectionBehavior.HoverItem))
            {
                m_HoverMask = this.RedEyeCorrectionBehavior.HoverItem;
            }
            else if(propertyName == nameof(RedEyeCorrectionBehavior.CurrentAction))
            {
                m_Action = this.RedEyeCorrectionBehavior.CurrentAction;
            }

            InvalidateVisual();
            return true;
        }

        /// <summary>
        /// Each mask is drawn as a circle using its Radius on both axes. The shadow pen is drawn
        /// first, and the main pen is stroked over it.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            if (this.RedEyeCorrectionBehavior == null)
                return;

            var pen = this.InvZoomFactor;
            var penBold = this.InvZoomFactor;
            var ellipseRadius = this.InvZoomFactor;
            var selected = Brushes.White;
            foreach (var item in RedEyeCorrections)
            {
                var center = item.Center;

                // draw ellipse
                if (m_SelectedMask == item)
                {
                    var ellipse = new EllipseGeometry(center, item.Radius, item.Radius);
                    dc.DrawGeometry(null, this.WhitePenShadow, ellipse);
                    dc.DrawGeometry(null, m_Action == RedEyeCorrectionBehavior.Action.Resize || m_Action == RedEyeCorrectionBehavior.Action.Create ? this.BoldWhitePen : this.WhitePen, ellipse);
                }
                else if (item == m_HoverMask)
                {
                    var ellipse = new EllipseGeometry(center, item.Radius, item.Radius);
                    dc.DrawGeometry(null, this.WhitePenShadow, ellipse);
                    dc.DrawGeometry(null, this.WhitePen, ellipse);
                }
                else
                {
                    var ellipse = new EllipseGeometry(center, item.Radius, item.Radius);
                    // Non-selected, non-hovered masks are drawn at half opacity. The Pop must
                    // follow the two draws so that later masks are not dimmed.
                    dc.PushOpacity(0.5);
                    dc.DrawGeometry(null, this.WhitePenShadow, ellipse);
                    dc.DrawGeometry(null, this.WhitePen, ellipse);
                    dc.Pop();
                }
            }
        }
    }
}
