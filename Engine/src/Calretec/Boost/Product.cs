namespace Calretec.Boost
{
	/// <summary>
	/// Product ids handed to <see cref="AppHelper"/> as its serial id.
	/// </summary>
	public static class Product
	{
		/// <summary>
		/// The editor's own id; numeric, because the licence check parses it.
		/// </summary>
		public const string ID_PhotoEditor = "1";
	}
}
