/*
 * Extension methods on RegistryKey that read, write or test values under a subkey path, opening
 * and disposing that subkey on each call.
 */
namespace Microsoft.Win32
{
	/// <summary>
	/// RegistryKey 확장클래스입니다.
	/// </summary>
	public static class RegistryExtentions
	{
		/// <summary>
		/// Returns null when the subkey is missing as well as when the value is absent.
		/// </summary>
		public static object GetXValue(this RegistryKey baseKey, string path, string name)
		{
			using (RegistryKey key = baseKey.OpenSubKey(path))
				return key == null ? null : key.GetValue(name);
		}
		public static void SetXValue(this RegistryKey baseKey, string path, string name, object value)
		{
			// CreateSubKey opens the path for writing and creates any missing keys along it.
			using (RegistryKey key = baseKey.CreateSubKey(path))
				key.SetValue(name, value);
		}

		/// <summary>
		/// 하위 키가 존재하는지 확인합니다.
		/// </summary>
		public static bool IsSubKeyExists(this RegistryKey baseKey, string path)
		{
			// Any exception while opening, such as denied access, is reported as false.
			try
			{
				using (RegistryKey key = baseKey.OpenSubKey(path))
					return key != null;
			}
			catch
			{
				return false;
			}
		}
	}
}
