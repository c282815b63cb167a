using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
	/// <summary>
	/// Two views of one list in a panel: the first child is the zoomed-in view (the items), the
	/// second the zoomed-out view (the group jump list). <see cref="IsZoomedIn"/> shows one of them.
	/// </summary>
	public class SemanticZoom : ContentControl
	{
		public static readonly DependencyProperty IsZoomedInProperty =
			DependencyProperty.Register(nameof(IsZoomedIn), typeof(bool), typeof(SemanticZoom),
				new FrameworkPropertyMetadata(true, (d, e) => ((SemanticZoom)d).UpdateViews()));

		public SemanticZoom()
		{
			Loaded += (s, e) => UpdateViews();
		}

		public bool IsZoomedIn
		{
			get { return (bool)GetValue(IsZoomedInProperty); }
			set { SetValue(IsZoomedInProperty, value); }
		}

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
			UpdateViews();
		}

		private void UpdateViews()
		{
			var panel = Content as Panel;
			if (panel == null || panel.Children.Count < 2)
				return;
			panel.Children[0].Visibility = IsZoomedIn ? Visibility.Visible : Visibility.Collapsed;
			panel.Children[1].Visibility = IsZoomedIn ? Visibility.Collapsed : Visibility.Visible;
		}
	}
}
