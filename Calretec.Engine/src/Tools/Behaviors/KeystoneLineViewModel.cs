/*
 * Presents a KeystoneLine in view coordinates: Start and End convert to and from the model's
 * normalized points through the owning KeystoneBehavior, and Segment, IsVertical and IsHorizontal
 * are derived from them. Change events are re-raised so that bindings refresh when either the line
 * or the settings change.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors;

public class KeystoneLineViewModel : LayerInfoViewModel<KeystoneLine>
{
	private readonly KeystoneBehavior _behavior;

	public Point Start
	{
		get
		{
			return _behavior.NormalizedPointToPoint(base.Model.Start);
		}
		set
		{
			// The comparison is made in view space, so setting the current position writes nothing
			// to the model.
			if (!(Start == value))
			{
				base.Model.Start = _behavior.PointToNormalizedPoint(value);
			}
		}
	}

	public Point End
	{
		get
		{
			return _behavior.NormalizedPointToPoint(base.Model.End);
		}
		set
		{
			if (!(End == value))
			{
				base.Model.End = _behavior.PointToNormalizedPoint(value);
			}
		}
	}

	public Line Segment => new Line(Start, Start + (End - Start));

	/// <summary>
	/// A line whose X and Y extents are equal, such as a 45-degree diagonal, is not vertical and so
	/// counts as horizontal.
	/// </summary>
	public bool IsVertical
	{
		get
		{
			Vector vector = End - Start;
			return Math.Abs(vector.Y) > Math.Abs(vector.X);
		}
	}

	public bool IsHorizontal => !IsVertical;

	public KeystoneLineViewModel(KeystoneBehavior behavior, KeystoneLine model)
		: base(model)
	{
		_behavior = behavior;
		((INotifyPropertyChanged)this).PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Start" || e.PropertyName == "End")
			{
				RaisePropertyChanged("Segment");
				RaisePropertyChanged("IsHorizontal");
				RaisePropertyChanged("IsVertical");
			}
		};
		// The settings change the mapping between normalized and view points, so view positions and
		// direction flags may change even if the model does not.
		behavior.GetSettings().PropertyChanged += delegate
		{
			RaisePropertyChanged("Start");
			RaisePropertyChanged("End");
			RaisePropertyChanged("Segment");
			RaisePropertyChanged("IsHorizontal");
			RaisePropertyChanged("IsVertical");
		};
	}
}
