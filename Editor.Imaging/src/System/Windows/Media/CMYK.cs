namespace System.Windows.Media
{
	/// <summary>
	/// Each channel is a float, and no range is enforced.
	/// </summary>
	public struct CMYK(float cyan, float magenta, float yellow, float black)
	{
		public float Cyan = cyan;
		public float Magenta = magenta;
		public float Yellow = yellow;
		public float Black = black;
	}

	public static class ColorContextExtensions
	{
		/// <summary>
		/// The buffer is sized from the stream length, so the stream must report it.
		/// </summary>
		public static byte[] GetProfileBytes(this ColorContext context)
		{
			using var profileStream = context.OpenProfileStream();
			var profileBytes = new byte[profileStream.Length];

			_ = profileStream.Read(profileBytes, 0, (int)profileStream.Length);

			return profileBytes;
		}
	}
}
