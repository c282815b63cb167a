/*
 * Base for in-place image operators: subclasses implement both FilterInPlace overloads, and
 * GetFiltredImage runs the matching one on a clone of the input and returns that clone. It also
 * supplies a precomputed product table, a rounding blend helper and a progress event.
 */
using System;
using System.Windows;

namespace Calretec.Imaging.SpacialFiltering
{
	public abstract class OperatorBase
	{
		protected readonly byte[] Blend;

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		public OperatorBase()
		{
			// Entry j + (i << 8) holds round(j * i / 255). For example, j 200 and i 128 give 100,
			// stored at index 32968.
			Blend = new byte[65536];
			for (int i = 0; i < 256; i++)
			{
				for (int j = 0; j < 256; j++)
				{
					Blend[j + (i << 8)] = (byte)Math.Round(j * i / 255.0);
				}
			}
		}

		public byte DoBlend(byte a, byte b, byte mask)
		{
			// Linear blend from a toward b by mask/255, rounded; the result stays between a and b.
			// For example, a 10, b 20 and mask 128 give 15.
			return (byte)Math.Round(a + (b - a) * (mask / 255.0));
		}

		protected void RaiseProgressChanged(int percentComplete)
		{
			if (this.ProgressChanged != null)
			{
				this.ProgressChanged(this, new ProgressChangedEventArgs(percentComplete));
			}
		}

		public SourceData GetFiltredImage(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
		{
			SourceData sourceData2 = sourceData.Clone();
			FilterInPlace(sourceData2, regionOfInterest, binaryMask);
			return sourceData2;
		}

		public SourceData GetFiltredImage(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
		{
			SourceData sourceData2 = sourceData.Clone();
			FilterInPlace(sourceData2, regionOfInterest, binaryMask);
			return sourceData2;
		}

		public abstract void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask);

		public abstract void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask);
	}
}
