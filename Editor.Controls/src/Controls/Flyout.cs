using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>
    /// Displays a custom element in a popup menu window.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Content")]
    public class Flyout : ContextMenu
    {
        /// <summary>
        /// Identifies the <see cref="Content"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            "Content", typeof(object), typeof(Flyout), new PropertyMetadata((object)null));

        /// <summary>
        /// Identifies the <see cref="ContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(
            "ContentTemplate", typeof(DataTemplate), typeof(Flyout), new PropertyMetadata((DataTemplate)null));

        /// <summary>
        /// The style key override lets the theme supply a template that presents Content rather
        /// than the inherited menu item list.
        /// </summary>
        static Flyout()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Flyout), new FrameworkPropertyMetadata(typeof(Flyout)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Flyout"/> class.
        /// </summary>
        public Flyout()
        {
        }

        /// <summary>
        /// Gets or sets the content of the flyout.
        /// </summary>
        public object Content
        {
            // The ContentProperty attribute on the class routes a XAML child element here, instead
            // of into the Items collection of the context menu.
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data template used to display the content of the flyout.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            // Used to render Content when it is a data object rather than an element.
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }
    }
}
