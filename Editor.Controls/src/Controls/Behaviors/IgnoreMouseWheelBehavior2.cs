/*
 * Forwards mouse-wheel input to the visual parent in the same way as IgnoreMouseWheelBehavior, but
 * listens to the bubbling MouseWheel event instead. It therefore acts only after descendants have
 * seen the wheel, and only on events that reach this element still unhandled.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Calretec.Controls.Behaviors;

public sealed class IgnoreMouseWheelBehavior2 : Behavior<UIElement>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.MouseWheel += AssociatedObjectOnMouseWheel;
	}

	protected override void OnDetaching()
	{
		AssociatedObject.MouseWheel -= AssociatedObjectOnMouseWheel;
		base.OnDetaching();
	}

	private static void AssociatedObjectOnMouseWheel(object? sender, MouseWheelEventArgs e)
	{
		// With no DependencyObject sender or no UIElement parent, the event is left as it is.
		if (sender is not DependencyObject dependencyObject) return;

		var parent = VisualTreeHelper.GetParent(dependencyObject);
		if (parent is not UIElement uiElement) return;

		var eventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
		eventArgs.RoutedEvent = UIElement.MouseWheelEvent;

		uiElement.RaiseEvent(eventArgs);

		// Marking the event handled stops it from bubbling further from this element. The parent
		// receives its own copy, which was raised above.
		e.Handled = true;
	}
}
