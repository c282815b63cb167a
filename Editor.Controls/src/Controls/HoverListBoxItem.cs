/*
 * A list box item that forwards mouse-hover changes to its owning HoverListBox. Binding
 * IsMouseOver to IsHover lets the IsHover callback call the owner's UpdateHoverItem.
 */
using System.Security.Cryptography;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;


using System.Windows.Controls.Primitives;



namespace Calretec.Controls
{
    public class HoverListBoxItem : ListBoxItem
    {
        private HoverListBox owningListBox;

        public HoverListBoxItem ( )
        {
            // Binding to its own IsMouseOver makes IsHover follow the mouse, so IsHoverCallback
            // runs on each entry and exit.
            SetBinding ( IsHoverProperty, new System.Windows.Data.Binding ( "IsMouseOver" ) { Source = this } );
        }

        /// <summary>
        /// A default of false means the first time the mouse enters, the change callback fires.
        /// </summary>
        public static readonly DependencyProperty IsHoverProperty =
            DependencyProperty.Register ( "IsHover", typeof ( bool ), typeof ( HoverListBoxItem ),
                new FrameworkPropertyMetadata ( false, IsHoverCallback ) );

        internal HoverListBox GetOwningListBox ( )
        {
            return owningListBox;
        }

        internal void SetOwningListBox ( HoverListBox hoverListBox )
        {
            owningListBox = hoverListBox;
        }

        public bool IsHover
        {
            get { return ( bool ) GetValue ( IsHoverProperty ); }
            set { SetValue ( IsHoverProperty, value ); }
        }

        private static void IsHoverCallback ( DependencyObject s, DependencyPropertyChangedEventArgs a )
        {
            ( ( HoverListBoxItem ) s ).OnIsHoverChanged ( ( bool ) a.OldValue, ( bool ) a.NewValue );
        }

        protected virtual void OnIsHoverChanged ( bool oldValue, bool newValue )
        {
            // Items not yet prepared by a HoverListBox have no owner, and their hover changes are
            // dropped.
            if ( this.GetOwningListBox ( ) == null )
                return;

            this.GetOwningListBox ( ).UpdateHoverItem ( this, newValue );
        }
    }
}
