using System.Globalization;
using Calretec.Boost.Properties;

namespace Calretec.Boost
{
	/// <summary>
	/// Reads the web addresses and messages that may differ per UI language. A key is looked up
	/// as "Setting_" + key in the string table, in the current UI culture; a missing key gives an
	/// empty string.
	/// </summary>
	public static class LocalizedSettingsHelper
	{
		public static string GetSetting(string key)
		{
			return StringTable.ResourceManager.GetString("Setting_" + key, CultureInfo.CurrentUICulture) ?? string.Empty;
		}
	}
}
