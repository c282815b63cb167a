/*
 * An observable list of GradientStopViewModel wrappers kept in step with a brush's
 * GradientStopCollection. The constructor wraps the existing stops in order, and the add, insert
 * and remove methods change the underlying collection first and then the wrapper list at the same
 * index, so positions match in both.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Calretec.Controls;

public class GradientStopCollectionViewModel : ObservableCollection<GradientStopViewModel>
{
	private GradientStopCollection collection;

	public GradientStopCollectionViewModel(GradientStopCollection stops)
	{
		collection = stops;
		foreach (GradientStop stop in collection)
		{
			Add(new GradientStopViewModel(this, stop));
		}
	}

	public void AddGradientStop(GradientStop stop)
	{
		collection.Add(stop);
		Add(new GradientStopViewModel(this, stop));
	}

	public void InsertGradientStop(int index, GradientStop stop)
	{
		collection.Insert(index, stop);
		Insert(index, new GradientStopViewModel(this, stop));
	}

	public GradientStop RemoveGradientStopAt(int index)
	{
		GradientStopViewModel gradientStopViewModel = base[index];
		collection.RemoveAt(index);
		RemoveAt(index);
		return gradientStopViewModel.Stop;
	}

	public Color CalculateColor(double offset)
	{
		// Finds the closest stop at or below the offset and the closest stop above it, then blends
		// each channel linearly. Example: black at 0 and white at 1 with offset 0.25 give a
		// fraction of 0.25, so R, G and B become (byte)63.75, which is 63, and A stays 255.
		GradientStop below = null;
		GradientStop above = null;
		for (int i = 0; i < collection.Count; i++)
		{
			GradientStop stop = collection[i];
			if (stop == null)
			{
				continue;
			}
			if (stop.Offset <= offset)
			{
				// With equal offsets, the later stop in the collection wins as the lower
				// neighbour.
				if (below == null || below.Offset <= stop.Offset)
				{
					below = stop;
				}
			}
			else if (stop.Offset > offset && (above == null || above.Offset > stop.Offset))
			{
				above = stop;
			}
		}
		// With a stop on only one side, that stop's color is used as is, and with no stops the
		// result is white.
		if (below != null)
		{
			if (above == null)
			{
				return below.Color;
			}
			double fraction = (offset - below.Offset) / (above.Offset - below.Offset);
			Color belowColor = below.Color;
			Color aboveColor = above.Color;
			return Color.FromArgb((byte)((1.0 - fraction) * belowColor.A + fraction * aboveColor.A), (byte)((1.0 - fraction) * belowColor.R + fraction * aboveColor.R), (byte)((1.0 - fraction) * belowColor.G + fraction * aboveColor.G), (byte)((1.0 - fraction) * belowColor.B + fraction * aboveColor.B));
		}
		if (above != null)
		{
			return above.Color;
		}
		return Colors.White;
	}
}
