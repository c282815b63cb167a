namespace System.Windows.Media
{
	/// <summary>
	/// Internal color space using hue-saturation-brightness structure.
	/// </summary>
	public struct HSB
	{
		/// <summary>
		/// Hue 0..360
		/// </summary>
		public float Hue;

		/// <summary>
		/// Saturation 0..1.0
		/// </summary>
		public float Saturation;
		/// <summary>
		/// Brightness 0..1.0
		/// </summary>
		public float Brightness;

		/// <summary>
		/// Initializes a new instance of the <see cref="HSB"/> struct.
		/// </summary>
		/// <param name="hue">The hue.</param>
		/// <param name="saturation">The saturation.</param>
		/// <param name="brightness">The brightness.</param>
		public HSB(float hue, float saturation, float brightness)
		{
			Hue = hue;
			Saturation = saturation;
			Brightness = brightness;
		}
	}
}
