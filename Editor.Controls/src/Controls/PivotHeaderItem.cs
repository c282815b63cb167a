/*
 * Serves as the container for each header in PivotHeaderPanel and tracks a read-only IsPressed
 * state from the left mouse button. A button-down that gains mouse capture sets IsPressed. While
 * capture is held and the button is down, mouse moves and size changes set or clear it by
 * hit-testing the pointer against the item's own bounds. Button-up releases capture, and losing
 * capture clears it. BindToPanel, called while the panel prepares the container, records the
 * owning panel and binds the header's state to its page item.
 */
using Calretec.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls;

public class PivotHeaderItem : ListBoxItem
{
	/// <summary>
	/// Only code in this assembly holding the key can write IsPressed; the public property is
	/// read-only outside the class.
	/// </summary>
	internal static readonly DependencyPropertyKey isPressedPropertyKey;

	public static readonly DependencyProperty IsPressedProperty;

	private PivotHeaderPanel ownerPanel;

	static PivotHeaderItem()
	{
		DefaultStyleKeyProperty.OverrideMetadata(typeof(PivotHeaderItem), new FrameworkPropertyMetadata(typeof(PivotHeaderItem)));
		isPressedPropertyKey = DependencyProperty.RegisterReadOnly(ResourceStrings.mb(411672687), typeof(bool), typeof(PivotHeaderItem), new PropertyMetadata(false, OnIsPressedPropertyChanged));
		// Must run after RegisterReadOnly, because the public identifier comes from the key it
		// returns.
		IsPressedProperty = isPressedPropertyKey.DependencyProperty;
	}

	public PivotHeaderItem()
	{
	}

	internal PivotHeaderPanel GetOwnerPanel()
	{
		return ownerPanel;
	}

	internal void SetOwnerPanel(PivotHeaderPanel panel)
	{
		ownerPanel = panel;
	}

	public bool IsPressed
	{
		get
		{
			return (bool)GetValue(IsPressedProperty);
		}
		protected set
		{
			SetValue(isPressedPropertyKey, value);
		}
	}

	private static void OnIsPressedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((PivotHeaderItem)d).OnIsPressedChanged(e);
	}

	protected virtual void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
	{
	}

	protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
	{
		base.OnRenderSizeChanged(sizeInfo);
		// A resize can move the item's edges past a pointer that has not moved, so the pressed
		// state is rechecked.
		if (base.IsMouseCaptured && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
		{
			UpdateIsPressed();
		}
	}

	protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonDown(e);
		// Marked handled after the base call, so ListBoxItem's own handling (such as selection)
		// still runs but ancestors without handledEventsToo never see the press.
		e.Handled = true;
		if (e.ButtonState == MouseButtonState.Pressed)
		{
			CaptureMouse();
			if (!base.IsMouseCaptured)
			{
				return;
			}
			if (e.ButtonState == MouseButtonState.Pressed)
			{
				if (IsPressed)
				{
					// Already pressed: skipping avoids a redundant set.
					return;
				}
				SetIsPressed(true);
			}
			else
			{
				ReleaseMouseCapture();
			}
		}
	}

	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonUp(e);
		e.Handled = true;
		if (base.IsMouseCaptured)
		{
			// Clearing IsPressed is left to OnLostMouseCapture, which the release leads to.
			ReleaseMouseCapture();
		}
	}

	private bool IsInMainFocusScope()
	{
		Visual visual = FocusManager.GetFocusScope(this) as Visual;
		// True when the focus scope is not a Visual or has no visual parent, that is, the root
		// scope; focus inside a nested scope counts as outside it.
		return visual == null || VisualTreeHelper.GetParent(visual) == null;
	}

	protected override void OnLostMouseCapture(MouseEventArgs e)
	{
		base.OnLostMouseCapture(e);
		// LostMouseCapture bubbles up from children; only this element's own loss of capture ends
		// the press.
		if (e.OriginalSource != this)
		{
			return;
		}
		if (base.IsKeyboardFocused && !IsInMainFocusScope())
		{
			// Keyboard focus held inside a nested focus scope is dropped when the press ends.
			Keyboard.Focus(null);
		}
		SetIsPressed(false);
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		if (base.IsMouseCaptured && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
		{
			UpdateIsPressed();
			e.Handled = true;
		}
	}

	private void UpdateIsPressed()
	{
		Point position = Mouse.PrimaryDevice.GetPosition(this);
		// The bounds are inclusive. With ActualWidth 80, X = 80 still counts as inside and 80.5
		// does not.
		if (position.X >= 0.0 && position.X <= base.ActualWidth && position.Y >= 0.0 && position.Y <= base.ActualHeight)
		{
			if (IsPressed)
			{
				return;
			}
			SetIsPressed(true);
		}
		else
		{
			if (!IsPressed)
			{
				return;
			}
			SetIsPressed(false);
		}
	}

	private void SetIsPressed(bool pressed)
	{
		if (pressed)
		{
			SetValue(isPressedPropertyKey, pressed);
		}
		else
		{
			// ClearValue removes the local value, so IsPressed falls back to its metadata default
			// of false; both branches still fire OnIsPressedChanged when the value changes.
			ClearValue(isPressedPropertyKey);
		}
	}

	/// <summary>
	/// Has no effect on containers that are not PivotHeaderItems. Each binding uses the page item
	/// as its source, so the header reflects a property only when item carries it, as a PivotItem can.
	/// </summary>
	internal static void BindToPanel(DependencyObject element, object item, PivotHeaderPanel panel)
	{
		if (element is not PivotHeaderItem pivotHeaderItem)
		{
			return;
		}
		// Until this runs, GetOwnerPanel returns null.
		pivotHeaderItem.SetOwnerPanel(panel);
		pivotHeaderItem.SetBinding(IsEnabledProperty, new Binding
		{
			Path = new PropertyPath(IsEnabledProperty),
			Source = item
		});
		pivotHeaderItem.SetBinding(VisibilityProperty, new Binding
		{
			Path = new PropertyPath(VisibilityProperty),
			Source = item
		});
		pivotHeaderItem.SetBinding(StyleService.LabelPositionProperty, new Binding
		{
			Path = new PropertyPath(StyleService.LabelPositionProperty),
			Source = item
		});
		pivotHeaderItem.SetBinding(StyleService.IsTabProperty, new Binding
		{
			Path = new PropertyPath(StyleService.IsTabProperty),
			Source = item
		});
		pivotHeaderItem.SetBinding(StyleService.IconSizeProperty, new Binding
		{
			Path = new PropertyPath(StyleService.IconSizeProperty),
			Source = item
		});
		pivotHeaderItem.SetBinding(StyleService.IconProperty, new Binding
		{
			Path = new PropertyPath(StyleService.IconProperty),
			Source = item
		});
		pivotHeaderItem.SetBinding(StyleService.ModernIconProperty, new Binding
		{
			Path = new PropertyPath(StyleService.ModernIconProperty),
			Source = item
		});
		pivotHeaderItem.SetBinding(StyleService.HelpProperty, new Binding
		{
			Path = new PropertyPath(StyleService.HelpProperty),
			Source = item
		});
		pivotHeaderItem.SetBinding(StyleService.IsRoundProperty, new Binding
		{
			Path = new PropertyPath(StyleService.IsRoundProperty),
			Source = item
		});
	}
}
