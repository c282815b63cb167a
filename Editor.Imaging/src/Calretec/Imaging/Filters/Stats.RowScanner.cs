using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Filters;

public partial class Stats
{
	private sealed partial class RowScanner
	{
		/// <summary>
		/// Widens the per-channel minimum and maximum of the owner by the samples of one row.
		/// </summary>
		public void ScanRow(BitmapRowData row)
		{
			int channels = Owner.channelCount;
			int count = Math.Min(row.Length, Width * channels);
			lock (Owner)
			{
				for (int i = 0; i < count; i++)
				{
					int channel = i % channels;
					int value = Convert.ToInt32(row.Pixels.GetValue(i));
					if (value < Owner.channelMinimum[channel])
						Owner.channelMinimum[channel] = value;
					if (value > Owner.channelMaximum[channel])
						Owner.channelMaximum[channel] = value;
				}
			}
		}
	}
}
