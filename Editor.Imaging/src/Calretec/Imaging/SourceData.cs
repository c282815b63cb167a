/*
 * A BufferedBitmap built over a whole BitmapSource, with Freezable cloning overridden so that
 * copies come back typed as SourceData.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
	public class SourceData : BufferedBitmap
	{
		private SourceData()
		{

		}

		public SourceData(BitmapSource bitmapSource) : base(bitmapSource, new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight), 64, 1, 1, watchForThreadViolations: true)
		{
		}

		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning creates the new instance through this method, which is why the
			// private parameterless constructor exists.
			return new SourceData();
		}

		public new SourceData Clone()
		{
			return (SourceData)base.Clone();
		}

		public new SourceData CloneCurrentValue()
		{
			return (SourceData)base.CloneCurrentValue();
		}
	}
}
