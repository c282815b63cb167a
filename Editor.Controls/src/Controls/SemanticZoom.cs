using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>
    /// Shows one of two views held in a panel as its content: the first child while zoomed in (the
    /// detailed view), the second while zoomed out (the overview).
    /// </summary>
    public class SemanticZoom : ContentControl
    {
        public static readonly DependencyProperty IsZoomedInProperty = DependencyProperty.Register(nameof(IsZoomedIn), typeof(bool), typeof(SemanticZoom), new PropertyMetadata(true, OnIsZoomedInChanged));

        public SemanticZoom()
        {
            this.Loaded += (sender, e) => this.UpdateViews();
        }

        public bool IsZoomedIn
        {
            get { return (bool)GetValue(IsZoomedInProperty); }
            set { SetValue(IsZoomedInProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            this.UpdateViews();
        }

        private static void OnIsZoomedInChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SemanticZoom)d).UpdateViews();
        }

        private void UpdateViews()
        {
            if (!(this.Content is Panel panel) || panel.Children.Count < 2)
                return;
            panel.Children[0].Visibility = this.IsZoomedIn ? Visibility.Visible : Visibility.Collapsed;
            panel.Children[1].Visibility = this.IsZoomedIn ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
