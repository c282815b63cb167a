namespace System.Windows.Media.Imaging
{
	public partial class BitmapRowData
	{
		/// <summary>
		/// The number of elements in the row.
		/// </summary>
		public int Length => m_pixels.Length;

		/// <summary>
		/// The number of elements in the row; for single-channel bitmaps, one per pixel (the row
		/// arrays are as wide as the stride).
		/// </summary>
		public int PixelWidth => m_pixels.Length;

		private System.Runtime.InteropServices.GCHandle m_pin;

		/// <summary>
		/// Address of the row elements. The array is pinned from the first read until this row
		/// object is collected.
		/// </summary>
		public nint Data
		{
			get
			{
				if (!m_pin.IsAllocated)
					m_pin = System.Runtime.InteropServices.GCHandle.Alloc(m_pixels, System.Runtime.InteropServices.GCHandleType.Pinned);
				return m_pin.AddrOfPinnedObject();
			}
		}

		~BitmapRowData()
		{
			if (m_pin.IsAllocated)
				m_pin.Free();
		}

		/// <summary>
		/// One element of the row as a byte: 16-bit elements give their high byte, float elements
		/// are scaled from 0..1 to 0..255.
		/// </summary>
		public byte this[int index]
		{
			get
			{
				switch (m_pixels)
				{
					case byte[] bytes:
						return bytes[index];
					case ushort[] words:
						return (byte)(words[index] >> 8);
					case float[] floats:
						return (byte)Math.Clamp(floats[index] * 255f + 0.5f, 0f, 255f);
					default:
						return Convert.ToByte(m_pixels.GetValue(index));
				}
			}
		}
	}
}
