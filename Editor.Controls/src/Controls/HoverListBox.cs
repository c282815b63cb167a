/*
 * Tracks which list box item is under the mouse and exposes it as the HoverItem dependency
 * property. Each container generated for this list is a HoverListBoxItem and is given this list
 * box as its owner during preparation. When the item's IsHover flips, it calls UpdateHoverItem,
 * which stores the item's Content or null. The resulting property change raises HoverItemChanged
 * with the previous and new values.
 */
using System.Security.Cryptography;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;


using System.Windows.Controls.Primitives;



namespace Calretec.Controls
{
    public class HoverListBox : ListBox
    {
        private RoutedPropertyChangedEventHandler<object> hoverItemChanged;

        public HoverListBox ( )
        {
        }

        public static readonly DependencyProperty HoverItemProperty =
            DependencyProperty.Register ( "HoverItem", typeof ( object ), typeof ( HoverListBox ),
                new FrameworkPropertyMetadata ( null, HoverItemCallback ) );


        protected override bool IsItemItsOwnContainerOverride ( object item )
        {
            // HoverListBoxItem and Separator items become their own containers; any other item is
            // wrapped by GetContainerForItemOverride.
            return item is HoverListBoxItem || item is Separator;
        }

        protected override DependencyObject GetContainerForItemOverride ( )
        {
            return new HoverListBoxItem ( );
        }

        protected override void PrepareContainerForItemOverride ( DependencyObject element, object item )
        {
            base.PrepareContainerForItemOverride ( element, item );

            // A container that is not a HoverListBoxItem, such as a Separator, gets no owner and
            // cannot report hover.
            HoverListBoxItem isli = element as HoverListBoxItem;

            if ( isli == null )
                return;

            isli.SetOwningListBox ( this );
        }

        internal void UpdateHoverItem ( ListBoxItem item, bool hover )
        {
            // Stores the item's Content rather than the container; hover false always resets
            // HoverItem to null.
            HoverItem = hover ? item.Content : null;
        }

        public event RoutedPropertyChangedEventHandler<object> HoverItemChanged
        {
            add { hoverItemChanged += value; }
            remove { hoverItemChanged -= value; }
        }

        public object HoverItem
        {
            get { return GetValue ( HoverItemProperty ); }
            set { SetValue ( HoverItemProperty, value ); }
        }

        /// <summary>
        /// WPF invokes this only when the effective value differs, so repeated sets with the same
        /// Content raise nothing.
        /// </summary>
        private static void HoverItemCallback ( DependencyObject s, DependencyPropertyChangedEventArgs a )
        {
            ( ( HoverListBox ) s ).OnHoverItemChanged ( a.OldValue, a.NewValue );
        }

        protected virtual void OnHoverItemChanged ( object oldValue, object newValue )
        {
            // The local copy stops a handler removed after the null check from causing a
            // NullReferenceException.
            RoutedPropertyChangedEventHandler<object> h = hoverItemChanged;
            if ( h != null )
                h ( this, new RoutedPropertyChangedEventArgs<object> ( oldValue, newValue ) );
        }
    }
}
