/*
 * Passes mouse-wheel input from the attached element on to its visual parent. During the
 * tunnelling preview phase it raises a fresh bubbling MouseWheel event on the parent, then marks
 * the original event handled so the element itself and its children do not act on it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Calretec.Controls.Behaviors;

public sealed class IgnoreMouseWheelBehavior : Behavior<UIElement>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject.PreviewMouseWheel += AssociatedObjectOnPreviewMouseWheel;
	}

	protected override void OnDetaching()
	{
		AssociatedObject.PreviewMouseWheel -= AssociatedObjectOnPreviewMouseWheel;
		base.OnDetaching();
	}

	private static void AssociatedObjectOnPreviewMouseWheel(object? sender, MouseWheelEventArgs e)
	{
		// If the sender is not a DependencyObject, or its visual parent is not a UIElement, the
		// method returns without marking the event handled, so wheel input keeps its normal route.
		if (sender is not DependencyObject dependencyObject) return;

		var parent = VisualTreeHelper.GetParent(dependencyObject);
		if (parent is not UIElement uiElement) return;

		// Copies the device, timestamp and delta into new args. Raising the event on the parent
		// lets it bubble from the parent upward.
		var eventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
		eventArgs.RoutedEvent = UIElement.MouseWheelEvent;

		uiElement.RaiseEvent(eventArgs);

		e.Handled = true;
	}
}
