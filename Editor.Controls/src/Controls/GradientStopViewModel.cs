using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;

namespace Calretec.Controls;

/// <summary>
/// Wraps one GradientStop; setting properties changes the brush directly and raises a change only
/// when the value differs.
/// </summary>
public class GradientStopViewModel : INotifyPropertyChanged
{
	internal GradientStop Stop;

	private GradientStopCollectionViewModel parent;

	private PropertyChangedEventHandler propertyChanged;

	public Color Color
	{
		get
		{
			return Stop.Color;
		}
		set
		{
			if (!(Stop.Color == value))
			{
				Stop.Color = value;
				RaiseChange("Color");
			}
		}
	}

	public double Offset
	{
		get
		{
			return Stop.Offset;
		}
		set
		{
			if (Stop.Offset != value)
			{
				Stop.Offset = value;
				RaiseChange("Offset");
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
			}
			while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
		}
		remove
		{
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
			}
			while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
		}
	}

	public GradientStopViewModel(GradientStopCollectionViewModel parent, GradientStop stop)
	{
		this.parent = parent;
		Stop = stop;
	}

	private void RaiseChange(string name)
	{
		if (propertyChanged != null)
		{
			propertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}
}
