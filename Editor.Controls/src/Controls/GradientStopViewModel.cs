/*
 * Wraps one GradientStop so that bound controls can edit its Color and Offset. The setters write
 * straight into the stop, so the brush that owns it changes at once.
 * GradientStopCollectionViewModel creates one wrapper per stop and passes itself as the parent.
 */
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
	/// <summary>
	/// Holds the stop itself, not a copy. RemoveGradientStopAt hands this same object back so that
	/// it can be inserted again later.
	/// </summary>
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
			PropertyChangedEventHandler prior = propertyChanged;
			PropertyChangedEventHandler curr;
			// Lock-free add: if another thread replaced the handler list between the read and the
			// exchange, the loop retries with the newer list.
			do
			{
				curr = prior;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(curr, value);
				prior = Interlocked.CompareExchange(ref propertyChanged, updated, curr);
			}
			while ((object)prior != curr);
		}
		remove
		{
			PropertyChangedEventHandler prior = propertyChanged;
			PropertyChangedEventHandler curr;
			do
			{
				curr = prior;
				PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(curr, value);
				prior = Interlocked.CompareExchange(ref propertyChanged, updated, curr);
			}
			while ((object)prior != curr);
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
