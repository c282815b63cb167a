/*
 * Adds two free-form object properties, Content and Detail, to an ItemsControl whose look comes
 * from its default style. Each property's static change callback forwards the old and new values
 * to a virtual hook that is empty here, so subclasses react to changes by overriding
 * OnContentChanged or OnDetailChanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
	public class WindowPanel : ItemsControl
	{
		public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(ap.mb(411677234), typeof(object), typeof(WindowPanel),
			new PropertyMetadata(null, OnContentPropertyChanged));

		public static readonly DependencyProperty DetailProperty = DependencyProperty.Register(ap.mb(411632684), typeof(object), typeof(WindowPanel),
			new PropertyMetadata(null, OnDetailPropertyChanged));

		static WindowPanel()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowPanel), new FrameworkPropertyMetadata(typeof(WindowPanel)));
		}

		public object Content
		{
			get => GetValue(ContentProperty);
			set => SetValue(ContentProperty, value);
		}

		/// <summary>
		/// The cast holds because the property is registered with WindowPanel as its owner, so only
		/// WindowPanel instances reach this callback.
		/// </summary>
		private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((WindowPanel)d).OnContentChanged(e.OldValue, e.NewValue);
		}

		protected virtual void OnContentChanged(object oldValue, object newValue)
		{

		}

		public object Detail
		{
			get => GetValue(DetailProperty);
			set => SetValue(DetailProperty, value);
		}

		/// <summary>
		/// Same forwarding as for Content: old and new Detail values go to the overridable instance
		/// hook below.
		/// </summary>
		private static void OnDetailPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((WindowPanel)d).OnDetailChanged(e.OldValue, e.NewValue);
		}

		protected virtual void OnDetailChanged(object oldValue, object newValue)
		{

		}
	}
}
