namespace System.Windows.Media
{
	public partial class EnvelopeKey
	{
		/// <summary>
		/// Time, value and shape separated by the culture's list separator.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			char separator = ListSeparatorFromProvider(provider);
			return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}{0}{3}", separator, m_time, m_value, m_shape);
		}
	}
}
