using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>
    /// The page container of a Pivot: a header, the tooltip shown on it, and the place of the page
    /// beside the selected one, shown through the visual states Left, Center and Right.
    /// </summary>
    public class PivotItem : ListBoxItem
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(PivotItem), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderToolTipProperty = DependencyProperty.Register(nameof(HeaderToolTip), typeof(ToolTip), typeof(PivotItem), new PropertyMetadata(null));

        private PivotItemPosition position = PivotItemPosition.Center;

        static PivotItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PivotItem), new FrameworkPropertyMetadata(typeof(PivotItem)));
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ToolTip HeaderToolTip
        {
            get { return (ToolTip)GetValue(HeaderToolTipProperty); }
            set { SetValue(HeaderToolTipProperty, value); }
        }

        public PivotItemPosition Position => this.position;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            VisualStateManager.GoToState(this, this.position.ToString(), false);
        }

        public void SetPosition(PivotItemPosition position, bool animate)
        {
            this.position = position;
            VisualStateManager.GoToState(this, position.ToString(), animate);
        }

        /// <summary>
        /// Prepares a container the pivot made for an item that is not a PivotItem: the item is its
        /// header unless the item sets one.
        /// </summary>
        public static void HandlePivotItemsChanged(DependencyObject element, object item, Pivot pivot)
        {
            if (!(element is PivotItem pivotItem) || ReferenceEquals(element, item))
                return;
            if (pivotItem.ReadLocalValue(HeaderProperty) == DependencyProperty.UnsetValue)
                pivotItem.Header = item;
            pivotItem.SetPosition(ReferenceEquals(pivot.SelectedItem, item) ? PivotItemPosition.Center : PivotItemPosition.Right, false);
        }
    }

    public sealed class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item)
        {
            this.Item = item;
        }

        public PivotItem Item { get; }
    }
}
