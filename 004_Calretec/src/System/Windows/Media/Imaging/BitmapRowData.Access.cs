namespace System.Windows.Media.Imaging
{
	public partial class BitmapRowData
	{
		/// <summary>
		/// The number of elements in the row.
		/// </summary>
		public int Length => m_pixels.Length;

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
