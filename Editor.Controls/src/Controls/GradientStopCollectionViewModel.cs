using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Calretec.Controls;

/// <summary>
/// Mirrors a GradientStopCollection; changes must go through these methods so both lists keep the
/// same indices.
/// </summary>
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

	/// <summary>
	/// Interpolates linearly between the nearest stops below and above the offset, e.g. halfway
	/// between black and white gives (128,128,128,128)... with alpha 255, grey 127.
	/// </summary>
	public Color CalculateColor(double offset)
	{
		GradientStop gradientStop = null;
		GradientStop gradientStop2 = null;
		for (int i = 0; i < collection.Count; i++)
		{
			GradientStop gradientStop3 = collection[i];
			if (gradientStop3 == null)
			{
				continue;
			}
			if (gradientStop3.Offset <= offset)
			{
				if (gradientStop == null || gradientStop.Offset <= gradientStop3.Offset)
				{
					gradientStop = gradientStop3;
				}
			}
			else if (gradientStop3.Offset > offset && (gradientStop2 == null || gradientStop2.Offset > gradientStop3.Offset))
			{
				gradientStop2 = gradientStop3;
			}
		}
		if (gradientStop != null)
		{
			// Past the last stop the last color is used; before the first, the first; with no
			// stops, white.
			if (gradientStop2 == null)
			{
				return gradientStop.Color;
			}
			double fraction = (offset - gradientStop.Offset) / (gradientStop2.Offset - gradientStop.Offset);
			Color color = gradientStop.Color;
			Color color2 = gradientStop2.Color;
			// Channels are truncated, not rounded.
			return Color.FromArgb((byte)((1.0 - fraction) * color.A + fraction * color2.A), (byte)((1.0 - fraction) * color.R + fraction * color2.R), (byte)((1.0 - fraction) * color.G + fraction * color2.G), (byte)((1.0 - fraction) * color.B + fraction * color2.B));
		}
		if (gradientStop2 != null)
		{
			return gradientStop2.Color;
		}
		return Colors.White;
	}
}
