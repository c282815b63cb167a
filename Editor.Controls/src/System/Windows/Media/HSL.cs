namespace System.Windows.Media
{
	/// <summary>
	/// Internal color space using hue-lightness-saturation structure.
	/// </summary>
	public struct HSL
	{
		/// <summary>
		/// Hue 0..360
		/// </summary>
		public float Hue;
		/// <summary>
		/// Lightness 0..1.0
		/// </summary>
		public float Lightness;
		/// <summary>
		/// Saturation 0..1.0
		/// </summary>
		public float Saturation;

		/// <summary>
		/// Hue as a fraction of the full turn, 0..1.
		/// </summary>
		public float H => Hue / 360f;

		/// <summary>
		/// Initializes a new instance of the <see cref="HSL"/> struct.
		/// </summary>
		/// <param name="hue">The hue.</param>
		/// <param name="lightness">The lightness.</param>
		/// <param name="saturation">The saturation.</param>
		public HSL(float hue, float lightness, float saturation)
		{
			Hue = hue;
			Lightness = lightness;
			Saturation = saturation;
		}
	}
}
