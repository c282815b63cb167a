using System;

namespace System.Windows.Media.Imaging
{
	/// <summary>
	/// Holds one row of pixels together with its row index, with any element type.
	/// </summary>
	public partial class BitmapRowData
	{
		public BitmapRowData(int y, Array pixels)
		{
			this.Index = y;
			Pixels = pixels;
		}

		int m_index;

		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>The index.</value>
		public int Index
		{
			get { return m_index; }
			set { m_index = value; }
		}

		Array m_pixels;

		/// <summary>
		/// Gets or sets the pixels.
		/// </summary>
		/// <value>The pixels.</value>
		public Array Pixels
		{
			get { return m_pixels; }
			set { m_pixels = value; }
		}
	}
}
