/*
 * A templated control that edits the GradientBrush held in Value. The brush's stops are wrapped in
 * a GradientStopCollectionViewModel shown through a CollectionViewSource: the template's
 * stopSelector slider lists the stops, while spectrumControl shows and sets the color of the
 * current stop. GradientType and Angle mirror the brush, so setting either from outside replaces
 * the brush or moves its end points, and dontApply marks the editor's own updates so they are not
 * written back. Clicking the slider adds a stop, and dragging a stop off removes it until it is
 * dragged back on.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Calretec.Controls;

public class GradientBrushEditor : Control
{
	public static readonly DependencyProperty ValueProperty;

	public static readonly DependencyProperty GradientTypeProperty;

	public static readonly DependencyProperty AngleProperty;

	private MultiSlider stopSelector;

	private SpectrumControl spectrumControl;

	/// <summary>
	/// Position and stop saved by DragOff so that DragOn can put the same stop back where it was.
	/// </summary>
	private int index;

	private GradientStop removedItem;

	/// <summary>
	/// Rebuilt whenever Value gets a new brush; its current item is the stop being edited.
	/// </summary>
	private CollectionViewSource viewSource;

	/// <summary>
	/// Set while the editor itself updates the color, Angle or GradientType, so those changes are not written
	/// back into the brush.
	/// </summary>
	private bool dontApply;

	private RoutedPropertyChangedEventHandler<GradientBrush> valueChanged;

	public event RoutedPropertyChangedEventHandler<GradientBrush> ValueChanged
	{
		add
		{
			RoutedPropertyChangedEventHandler<GradientBrush> prior = valueChanged;
			RoutedPropertyChangedEventHandler<GradientBrush> curr;
			do
			{
				curr = prior;
				RoutedPropertyChangedEventHandler<GradientBrush> updated = (RoutedPropertyChangedEventHandler<GradientBrush>)Delegate.Combine(curr, value);
				prior = Interlocked.CompareExchange(ref valueChanged, updated, curr);
			}
			while ((object)prior != curr);
		}
		remove
		{
			RoutedPropertyChangedEventHandler<GradientBrush> prior = valueChanged;
			RoutedPropertyChangedEventHandler<GradientBrush> curr;
			do
			{
				curr = prior;
				RoutedPropertyChangedEventHandler<GradientBrush> updated = (RoutedPropertyChangedEventHandler<GradientBrush>)Delegate.Remove(curr, value);
				prior = Interlocked.CompareExchange(ref valueChanged, updated, curr);
			}
			while ((object)prior != curr);
		}
	}

	public GradientBrush Value
	{
		get
		{
			return (GradientBrush)GetValue(ValueProperty);
		}
		set
		{
			SetValue(ValueProperty, value);
		}
	}

	public GradientType GradientType
	{
		get
		{
			return (GradientType)GetValue(GradientTypeProperty);
		}
		set
		{
			SetValue(GradientTypeProperty, value);
		}
	}

	public double Angle
	{
		get
		{
			return (double)GetValue(AngleProperty);
		}
		set
		{
			SetValue(AngleProperty, value);
		}
	}

	static GradientBrushEditor()
	{
		ValueProperty = DependencyProperty.Register("Value", typeof(GradientBrush), typeof(GradientBrushEditor), new FrameworkPropertyMetadata(null, OnValueChangedStatic));
		GradientTypeProperty = DependencyProperty.Register("GradientType", typeof(GradientType), typeof(GradientBrushEditor), new FrameworkPropertyMetadata(GradientType.Linear, OnGradientTypeChangedStatic));
		AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(GradientBrushEditor), new FrameworkPropertyMetadata(0.0, OnAngleChangedStatic));
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GradientBrushEditor), new FrameworkPropertyMetadata(typeof(GradientBrushEditor)));
	}

	public GradientBrushEditor()
	{
		// The default is a horizontal black-to-white brush from the middle of the left edge to the
		// middle of the right edge, so Angle starts at 0.
		LinearGradientBrush value = new LinearGradientBrush
		{
			StartPoint = new Point(0.0, 0.5),
			EndPoint = new Point(1.0, 0.5)
		};
		value.GradientStops.Add(new GradientStop(Colors.Black, 0.0));
		value.GradientStops.Add(new GradientStop(Colors.White, 1.0));
		Value = value;
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		// Handlers are removed from the previous template parts first, so reapplying a template
		// leaves no duplicate subscriptions.
		if (stopSelector != null)
		{
			stopSelector.DragOn -= StopSelector_DragOn;
			stopSelector.DragOff -= StopSelector_DragOff;
			stopSelector.Click -= StopSelector_Click;
		}
		if (spectrumControl != null)
		{
			spectrumControl.ValueChanged -= spectrumControl_ValueChanged;
		}
		stopSelector = GetTemplateChild("stopSelector") as MultiSlider;
		spectrumControl = GetTemplateChild("spectrumControl") as SpectrumControl;
		if (stopSelector != null)
		{
			stopSelector.DragOn += StopSelector_DragOn;
			stopSelector.DragOff += StopSelector_DragOff;
			stopSelector.Click += StopSelector_Click;
		}
		if (spectrumControl != null)
		{
			spectrumControl.ValueChanged += spectrumControl_ValueChanged;
		}
		// Rebuilding the view hands the current stops to the new parts.
		GenerateSourceFromValue();
	}

	private void spectrumControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
	{
		// The picked color goes into the current stop unless the editor is only showing a stop's
		// color in the spectrum.
		if (viewSource != null && !dontApply)
		{
			((GradientStopViewModel)viewSource.View.CurrentItem).Color = e.NewValue;
		}
	}

	private void View_CurrentChanged(object sender, EventArgs e)
	{
		if (!(spectrumControl == null))
		{
			// dontApply keeps this display update from being written back into the stop by
			// spectrumControl_ValueChanged.
			dontApply = true;
			if (viewSource.View.CurrentItem != null)
			{
				spectrumControl.Value = ((GradientStopViewModel)viewSource.View.CurrentItem).Color;
			}
			dontApply = false;
		}
	}

	private void GenerateSourceFromValue()
	{
		// The old view and its handler are dropped first, and a null Value leaves the editor with
		// no source.
		DestroySource();
		if (Value != null)
		{
			viewSource = new CollectionViewSource();
			viewSource.Source = new GradientStopCollectionViewModel(Value.GradientStops);
			// The first stop starts out current, so the spectrum opens on its color.
			viewSource.View.MoveCurrentToFirst();
			viewSource.View.CurrentChanged += View_CurrentChanged;
			if (spectrumControl != null)
			{
				dontApply = true;
				// With an empty stop list CurrentItem is null and the spectrum keeps its color.
				if (viewSource.View.CurrentItem != null)
				{
					spectrumControl.Value = ((GradientStopViewModel)viewSource.View.CurrentItem).Color;
				}
				dontApply = false;
			}
			if (!(stopSelector == null))
			{
				stopSelector.ItemsSource = viewSource.View;
			}
		}
	}

	private void DestroySource()
	{
		if (viewSource != null)
		{
			if (stopSelector != null)
			{
				// The slider and the handler are detached before the view is released, so the old
				// view drives neither of them.
				stopSelector.ItemsSource = null;
			}
			viewSource.View.CurrentChanged -= View_CurrentChanged;
			viewSource.Source = null;
			viewSource = null;
		}
	}

	private void StopSelector_Click(object sender, ClickEventArgs e)
	{
		// e.Value is the clicked offset. The new stop takes the color interpolated there from its
		// neighbours, is appended, and becomes the current stop.
		Color color = ((GradientStopCollectionViewModel)viewSource.Source).CalculateColor(e.Value);
		((GradientStopCollectionViewModel)viewSource.Source).AddGradientStop(new GradientStop
		{
			Color = color,
			Offset = e.Value
		});
		viewSource.View.MoveCurrentToPosition(((GradientStopCollectionViewModel)viewSource.Source).Count - 1);
	}

	private void StopSelector_DragOff(object sender, EventArgs e)
	{
		index = viewSource.View.CurrentPosition;
		// A stop dragged off the slider is taken out of the brush, but it and its index are kept
		// for DragOn.
		if (index >= 0)
		{
			removedItem = ((GradientStopCollectionViewModel)viewSource.Source).RemoveGradientStopAt(index);
		}
	}

	/// <summary>
	/// Reinserts the saved stop at its old index in both lists and makes it current again.
	/// </summary>
	private void StopSelector_DragOn(object sender, EventArgs e)
	{
		((GradientStopCollectionViewModel)viewSource.Source).InsertGradientStop(index, removedItem);
		removedItem = null;
		viewSource.View.MoveCurrentToPosition(index);
	}

	private static void OnValueChangedStatic(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		((GradientBrushEditor)sender).OnValueChanged((GradientBrush)e.OldValue, (GradientBrush)e.NewValue);
	}

	protected virtual void OnValueChanged(GradientBrush oldValue, GradientBrush newValue)
	{
		// A different brush instance rebuilds the view, and GradientType and Angle are then read
		// back from the brush.
		this.valueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<GradientBrush>(oldValue, newValue));
		if (newValue != oldValue)
		{
			GenerateSourceFromValue();
		}
		UpdateGradientType();
		UpdateAngle();
	}

	private void UpdateAngle()
	{
		if (Value is LinearGradientBrush)
		{
			LinearGradientBrush linearGradientBrush = (LinearGradientBrush)Value;
			// Radial brushes leave Angle untouched, and dontApply stops OnAngleChanged from moving
			// points that the angle was just read from.
			double angle = calculateAngle(linearGradientBrush.StartPoint, linearGradientBrush.EndPoint);
			dontApply = true;
			Angle = angle;
			dontApply = false;
		}
	}

	private static void OnGradientTypeChangedStatic(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		((GradientBrushEditor)sender).OnGradientTypeChanged((GradientType)e.OldValue, (GradientType)e.NewValue);
	}

	protected virtual void OnGradientTypeChanged(GradientType oldValue, GradientType newValue)
	{
		if (dontApply)
		{
			return;
		}
		// Switching to linear builds a new brush from the same stops, with end points on a circle
		// of radius 0.5 around the centre at the current Angle. Example: Angle 90 gives a delta of
		// (0,1), StartPoint (0.5,0) and EndPoint (0.5,1), so the gradient runs top to bottom.
		if (newValue == GradientType.Linear)
		{
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush(Value.GradientStops, Angle);
			Point point = getDelta(Angle);
			linearGradientBrush.StartPoint = new Point(0.5 - point.X * 0.5, 0.5 - point.Y * 0.5);
			linearGradientBrush.EndPoint = new Point(0.5 + point.X * 0.5, 0.5 + point.Y * 0.5);
			// The Value callback syncs GradientType and Angle from the new brush, and dontApply
			// keeps this change from being applied again.
			dontApply = true;
			Value = linearGradientBrush;
			dontApply = false;
		}
		else
		{
			// The radial brush keeps the stops but has no direction, so Angle keeps its last
			// value.
			RadialGradientBrush radialGradientBrush = new RadialGradientBrush(Value.GradientStops);
			dontApply = true;
			Value = radialGradientBrush;
			dontApply = false;
		}
	}

	private static void OnAngleChangedStatic(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		((GradientBrushEditor)sender).OnAngleChanged((double)e.OldValue, (double)e.NewValue);
	}

	protected virtual void OnAngleChanged(double oldValue, double newValue)
	{
		// Setting Angle while Value is radial or null throws, whoever sets it.
		if (!(Value is LinearGradientBrush))
		{
			throw new ArgumentException("Cannot set and angle if the gradient is not linear");
		}
		// The current brush's points are moved in place, so Value keeps the same instance and no
		// ValueChanged is raised.
		if (!dontApply)
		{
			LinearGradientBrush linearGradientBrush = (LinearGradientBrush)Value;
			Point point = getDelta(newValue);
			linearGradientBrush.StartPoint = new Point(0.5 - point.X * 0.5, 0.5 - point.Y * 0.5);
			linearGradientBrush.EndPoint = new Point(0.5 + point.X * 0.5, 0.5 + point.Y * 0.5);
		}
	}

	private Point getDelta(double angle)
	{
		// Degrees become radians, then a unit direction: 0 gives (1,0), left to right, and 90
		// gives (0,1), downward because y grows downward in brush coordinates.
		angle *= Math.PI / 180.0;
		return new Point(Math.Cos(angle), Math.Sin(angle));
	}

	private double calculateAngle(Point startPoint, Point endPoint)
	{
		// The atan2 arguments are the cross and dot products with the x-axis, which reduce to -dy
		// and dx, so the result is atan2(dy, dx) in degrees between -180 and 180. Start (0,0.5)
		// with end (1,0.5) gives 0, and (0.5,0) with (0.5,1) gives 90, which inverts getDelta.
		Point direction = new Point(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);
		Point xAxis = new Point(1.0, 0.0);
		return (0.0 - Math.Atan2(direction.X * xAxis.Y - xAxis.X * direction.Y, direction.X * xAxis.X + direction.Y * xAxis.Y)) * 180.0 / Math.PI;
	}

	private void UpdateGradientType()
	{
		// Any non-linear brush counts as radial, and a null Value leaves GradientType unchanged.
		if (!(Value == null))
		{
			dontApply = true;
			GradientType = ((Value is LinearGradientBrush) ? GradientType.Linear : GradientType.Radial);
			dontApply = false;
		}
	}
}
