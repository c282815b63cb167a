/*
 * Finds the smallest and largest channel value of a BitmapSource lazily: the first read of Minimum
 * or Maximum runs Calculate, which resets per-channel extremes, lets RowScanner.ScanRow read each
 * row through ForEachRow, then folds the channel arrays into two totals; later reads return the
 * cached values once calculated is set.
 */
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Filters;

public partial class Stats
{
	private BitmapSource source;

	private bool calculated;

	private int channelCount;

	private int minimum;

	private int[] channelMinimum;

	private int maximum;

	private int[] channelMaximum;

	public Stats(BitmapSource source)
	{
		this.source = source;
		channelCount = this.source.ChannelCount();
		channelMinimum = new int[channelCount];
		channelMaximum = new int[channelCount];
	}

	public int Minimum
	{
		get
		{
			Calculate();
			return minimum;
		}
	}

	public int Maximum
	{
		get
		{
			Calculate();
			return maximum;
		}
	}

	private void Calculate()
	{
		RowScanner scanner = new RowScanner();
		scanner.Owner = this;
		if (calculated)
		{
			return;
		}
		// Start values that any lower or higher channel result replaces in the fold below.
		minimum = int.MaxValue;
		maximum = 0;
		for (int i = 0; i < channelCount; i++)
		{
			channelMinimum[i] = int.MaxValue;
			channelMaximum[i] = 0;
		}
		scanner.Width = source.PixelWidth;
		source.ForEachRow(scanner.ScanRow, BitmapRowAccess.Read);
		for (int j = 0; j < channelCount; j++)
		{
			if (channelMinimum[j] < minimum)
			{
				minimum = channelMinimum[j];
			}
			if (channelMaximum[j] > maximum)
			{
				maximum = channelMaximum[j];
			}
		}
		calculated = true;
	}

	private sealed partial class RowScanner
	{
		public Stats Owner;

		public int Width;
	}
}
