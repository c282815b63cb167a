/*
 * A Selector that shows only its selected item. Each item container's Visibility is bound to its
 * own IsSelected state. The nullable IsChecked picks the item: true selects index 1, false selects
 * index 0, and null clears the selection so nothing is shown. With two items it switches between a
 * false view and a true view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Calretec.Controls
{
	public class ContentSelector : Selector
	{
		public static readonly DependencyProperty IsCheckedProperty;
		public bool? IsChecked
		{
			get { return (bool?)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		static ContentSelector()
		{
			IsCheckedProperty = DependencyProperty.Register("IsChecked",
															typeof(bool?),
															typeof(ContentSelector),
															new PropertyMetadata(null, OnIsCheckedChanged));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentSelector), new FrameworkPropertyMetadata(typeof(ContentSelector)));
		}

		public ContentSelector()
		{
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			// The binding source is the container itself, and WPF's BooleanToVisibilityConverter
			// collapses every container that is not selected.
			BindingOperations.SetBinding(element, VisibilityProperty,
				new Binding { Source = element, Path = new PropertyPath(IsSelectedProperty), Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });
		}

		private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ContentSelector)d).OnIsCheckedChanged((bool?)e.OldValue, (bool?)e.NewValue);
		}
		protected virtual void OnIsCheckedChanged(bool? oldValue, bool? newValue)
		{
			// Only one direction is handled: selecting an item by hand does not update IsChecked.
			SelectedIndex = newValue.HasValue ? (newValue.Value ? 1 : 0) : -1;
		}
	}
}
