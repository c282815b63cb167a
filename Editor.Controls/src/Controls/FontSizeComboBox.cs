/*
 * An editable combo box for choosing a font size, backed by a nullable Value that is clamped to
 * Minimum through Maximum. Text shows Value through a one-way binding, so typed text is parsed by
 * TryCommit on Enter, on focus loss or when the drop-down closes, and the binding is then
 * reapplied so Text follows Value again. Hovering or selecting a list entry writes Value, and a
 * Value change selects the matching entry; internalChange stops these two paths from feeding each
 * other. Every Value change passes through HandleBadValues before ValueChanged is raised.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Calretec.Controls;

public class FontSizeComboBox : HoverComboBox
{
	public static readonly DependencyProperty MinimumProperty;

	public static readonly DependencyProperty MaximumProperty;

	public static readonly DependencyProperty ValueProperty;

	private static ObservableCollection<double> sizes;

	/// <summary>
	/// True while the control itself moves Value or SelectedItem, so the reverse sync is skipped.
	/// </summary>
	private bool internalChange;

	internal double? previousValue;

	internal int suppressWarningsLevel;

	internal double? lastGoodValue;

	private FontSizeConverter fontConverter;

	private RoutedPropertyChangedEventHandler<double?> valueChanged;

	public double Minimum
	{
		get
		{
			return (double)GetValue(MinimumProperty);
		}
		set
		{
			SetValue(MinimumProperty, value);
		}
	}

	public double Maximum
	{
		get
		{
			return (double)GetValue(MaximumProperty);
		}
		set
		{
			SetValue(MaximumProperty, value);
		}
	}

	/// <summary>
	/// The preset list is the static sizes collection, so changing it changes the list of every
	/// instance.
	/// </summary>
	public ObservableCollection<double> FontSizes => sizes;

	public event RoutedPropertyChangedEventHandler<double?> ValueChanged
	{
		add
		{
			// Retries Delegate.Combine until no other thread has replaced the handler list between
			// the read and the swap.
			RoutedPropertyChangedEventHandler<double?> prior = valueChanged;
			RoutedPropertyChangedEventHandler<double?> curr;
			do
			{
				curr = prior;
				RoutedPropertyChangedEventHandler<double?> updated = (RoutedPropertyChangedEventHandler<double?>)Delegate.Combine(curr, value);
				prior = Interlocked.CompareExchange(ref valueChanged, updated, curr);
			}
			while ((object)prior != curr);
		}
		remove
		{
			RoutedPropertyChangedEventHandler<double?> prior = valueChanged;
			RoutedPropertyChangedEventHandler<double?> curr;
			do
			{
				curr = prior;
				RoutedPropertyChangedEventHandler<double?> updated = (RoutedPropertyChangedEventHandler<double?>)Delegate.Remove(curr, value);
				prior = Interlocked.CompareExchange(ref valueChanged, updated, curr);
			}
			while ((object)prior != curr);
		}
	}

	public double? Value
	{
		get
		{
			return (double?)GetValue(ValueProperty);
		}
		set
		{
			// Outside a correction pass, the requested value is remembered so HandleBadValues can
			// compare it with what the property holds.
			if (suppressWarningsLevel == 0)
			{
				lastGoodValue = value;
			}
			SetValue(ValueProperty, value);
		}
	}

	static FontSizeComboBox()
	{
		MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(FontSizeComboBox), new PropertyMetadata(1.0));
		MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(FontSizeComboBox), new PropertyMetadata(150.0));
		// A new instance starts at size 11, with limits 1 and 150.
		ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(FontSizeComboBox), new PropertyMetadata(11.0, OnValueChangedStatic));
		sizes = new ObservableCollection<double>(new ObservableCollection<double>
		{
			4.0, 5.0, 6.0, 7.0, 8.0, 9.0, 10.0, 11.0, 12.0, 14.0,
			16.0, 18.0, 20.0, 22.0, 24.0, 26.0, 28.0, 36.0, 48.0, 72.0
		});
	}

	public FontSizeComboBox()
	{
		base.IsEditable = true;
		base.IsTextSearchEnabled = false;
		base.ItemsSource = sizes;
		// Typed text never flows back through this binding, and FontSizeConverter shows a null
		// Value as the Mixed text.
		SetBinding(ComboBox.TextProperty, new Binding("Value")
		{
			Source = this,
			Mode = BindingMode.OneWay,
			Converter = (fontConverter = new FontSizeConverter())
		});
	}

	protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
	{
		base.OnLostKeyboardFocus(e);
		if (!base.IsDropDownOpen)
		{
			TryCommit();
		}
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// Enter calls Focus, then commits the typed text only when the combo box itself did
			// not take focus.
			Focus();
			if (!base.IsFocused)
			{
				TryCommit();
			}
		}
		base.OnKeyDown(e);
	}

	protected override void OnHoverItemChanged(object oldValue, object newValue)
	{
		base.OnHoverItemChanged(oldValue, newValue);
		if (!internalChange)
		{
			internalChange = true;
			// Hovering previews a size by writing it to Value; when the hover leaves the list,
			// Value goes back to the selected item, or to null if none is selected.
			Value = ((newValue != null) ? new double?((double)newValue) : ((base.SelectedItem != null) ? new double?((double)base.SelectedItem) : null));
			internalChange = false;
		}
	}

	protected override void OnDropDownClosed(EventArgs e)
	{
		base.OnDropDownClosed(e);
		// A picked item becomes Value; with no selection the typed text is parsed instead. Either
		// way the Text binding is reapplied so the box shows Value.
		if (base.SelectedItem != null)
		{
			Value = (double?)base.SelectedItem;
			System.Windows.Data.BindingExpression bindingExpression = GetBindingExpression(ComboBox.TextProperty);
			if (bindingExpression != null)
			{
				SetBinding(ComboBox.TextProperty, bindingExpression.ParentBinding);
			}
		}
		else
		{
			TryCommit();
			System.Windows.Data.BindingExpression bindingExpression = GetBindingExpression(ComboBox.TextProperty);
			if (bindingExpression != null)
			{
				SetBinding(ComboBox.TextProperty, bindingExpression.ParentBinding);
			}
		}
		Focus();
	}

	private void TryCommit()
	{
		// Commas count as decimal points under the invariant culture, so "10,5" and "10.5" both
		// give 10.5. With the default limits "200" becomes 150 and "0.5" becomes 1. Unparseable
		// text leaves Value unchanged.
		if (double.TryParse(base.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
		{
			Value = Math.Max(Math.Min(result, Maximum), Minimum);
		}
		// While the drop-down is open the binding is left alone, because OnDropDownClosed
		// reapplies it.
		if (!base.IsDropDownOpen)
		{
			System.Windows.Data.BindingExpression bindingExpression = GetBindingExpression(ComboBox.TextProperty);
			if (bindingExpression != null)
			{
				SetBinding(ComboBox.TextProperty, bindingExpression.ParentBinding);
			}
		}
	}

	protected virtual void OnValueChanged(double? oldValue, double? newValue)
	{
		// Handlers run first, and then the list selection is brought in line with the new value.
		this.valueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double?>(oldValue, newValue));
		UpdateSelectedItem();
	}

	protected override void OnSelectionChanged(SelectionChangedEventArgs e)
	{
		base.OnSelectionChanged(e);
		// The flag makes UpdateSelectedItem, which is reached through the Value callback, skip
		// reselecting.
		if (base.SelectedItem != null && !internalChange)
		{
			internalChange = true;
			Value = (double)base.SelectedItem;
			internalChange = false;
		}
	}

	private void UpdateSelectedItem()
	{
		if (!internalChange)
		{
			internalChange = true;
			// Only exact preset matches are selected, so a typed 13 clears the selection while the
			// text still reads 13.
			if (Value.HasValue && sizes.Contains(Value.Value))
			{
				base.SelectedItem = Value.Value;
			}
			else
			{
				base.SelectedItem = null;
			}
			internalChange = false;
		}
	}

	private static void OnValueChangedStatic(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		FontSizeComboBox fontSizeComboBox = (FontSizeComboBox)sender;
		// suppressWarningsLevel counts nested callbacks, so only the outermost one records the old
		// and new values and raises ValueChanged with the corrected result. Example with limits 1
		// to 150: setting 200 from 11 makes HandleBadValues set 150, the nested callback changes
		// nothing, and one event fires for 11 to 150.
		if (fontSizeComboBox.suppressWarningsLevel == 0)
		{
			fontSizeComboBox.lastGoodValue = (double?)e.NewValue;
			fontSizeComboBox.previousValue = (double?)e.OldValue;
		}
		fontSizeComboBox.suppressWarningsLevel++;
		fontSizeComboBox.HandleBadValues();
		fontSizeComboBox.suppressWarningsLevel--;
		if (fontSizeComboBox.suppressWarningsLevel == 0)
		{
			double? value = fontSizeComboBox.Value;
			if (fontSizeComboBox.previousValue != value)
			{
				fontSizeComboBox.OnValueChanged(fontSizeComboBox.previousValue, value);
			}
		}
	}

	private void HandleBadValues()
	{
		double minimum = Minimum;
		double maximum = Maximum;
		double? value = Value;
		// When Value differs from lastGoodValue and that value is null or inside the range, that
		// value is restored instead of clamping.
		if (lastGoodValue != value && (!lastGoodValue.HasValue || (lastGoodValue >= minimum && lastGoodValue <= maximum)))
		{
			SetValue(ValueProperty, lastGoodValue);
			return;
		}
		// Comparisons with a null Value are false, so null is never clamped.
		if (value < minimum)
		{
			SetValue(ValueProperty, minimum);
		}
		if (value > maximum)
		{
			SetValue(ValueProperty, maximum);
		}
	}
}
