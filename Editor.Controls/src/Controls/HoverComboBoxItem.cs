/*
 * A combo box item that reports mouse hover to the HoverComboBox that prepared it. It binds its
 * own IsMouseOver to IsHover, and each change of IsHover is passed to the owner's UpdateHoverItem.
 */
using System.Security.Cryptography;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;


using System.Windows.Controls.Primitives;



namespace Calretec.Controls
{
    public class HoverComboBoxItem : ComboBoxItem
    {
        private HoverComboBox owningComboBox;

        public HoverComboBoxItem ( )
        {
            // IsMouseOver cannot be watched with a callback here, so binding it to IsHover makes
            // IsHoverCallback run whenever the mouse enters or leaves.
            SetBinding ( IsHoverProperty, new System.Windows.Data.Binding ( "IsMouseOver" ) { Source = this } );
        }

        /// <summary>
        /// Defaults to false, so the first entry of the mouse is a real change that fires the
        /// callback.
        /// </summary>
        public static readonly DependencyProperty IsHoverProperty =
            DependencyProperty.Register ( "IsHover", typeof ( bool ), typeof ( HoverComboBoxItem ),
                new FrameworkPropertyMetadata ( false, IsHoverCallback ) );

        internal HoverComboBox GetOwningComboBox ( )
        {
            return owningComboBox;
        }

        internal void SetOwningComboBox ( HoverComboBox hoverComboBox )
        {
            owningComboBox = hoverComboBox;
        }

        public bool IsHover
        {
            get { return ( bool ) GetValue ( IsHoverProperty ); }
            set { SetValue ( IsHoverProperty, value ); }
        }

        private static void IsHoverCallback ( DependencyObject s, DependencyPropertyChangedEventArgs a )
        {
            ( ( HoverComboBoxItem ) s ).OnIsHoverChanged ( ( bool ) a.OldValue, ( bool ) a.NewValue );
        }

        protected virtual void OnIsHoverChanged ( bool oldValue, bool newValue )
        {
            // Until PrepareContainerForItemOverride has set an owner, hover changes are ignored.
            if ( this.GetOwningComboBox ( ) == null )
                return;

            this.GetOwningComboBox ( ).UpdateHoverItem ( this, newValue );
        }
    }
}
