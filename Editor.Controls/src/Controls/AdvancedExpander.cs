/*
 * Extends the standard Expander with three dependency properties, a floating flag plus alternate
 * header and content objects, for a style or template to bind to. The class adds no behaviour of
 * its own, so what these values do is decided by the template that uses them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class AdvancedExpander : Expander
    {
        public AdvancedExpander() { }

        /// <summary>
        /// The defaults are false for IsFloating and null for both alternate slots.
        /// </summary>
        public static readonly DependencyProperty IsFloatingProperty = DependencyProperty.Register("IsFloating", typeof(bool), typeof(AdvancedExpander), new PropertyMetadata(false));
        public static readonly DependencyProperty ExpandedHeaderProperty = DependencyProperty.Register("ExpandedHeader", typeof(object), typeof(AdvancedExpander), new PropertyMetadata(null));
        public static readonly DependencyProperty ExpandedContentProperty = DependencyProperty.Register("ExpandedContent", typeof(object), typeof(AdvancedExpander), new PropertyMetadata(null));

        public bool IsFloating
        {
            get { return (bool)GetValue(IsFloatingProperty); }
            set { SetValue(IsFloatingProperty, value);}
        }

        public object ExpandedHeader
        {
            get { return GetValue(ExpandedHeaderProperty); }
            set { SetValue(ExpandedHeaderProperty, value);}
        }
         
        public object ExpandedContent
        {
            get { return GetValue(ExpandedContentProperty); }
            set { SetValue(ExpandedContentProperty, value); }
        }
    }
}
