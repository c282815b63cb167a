using System.Globalization;

namespace Calretec.Core.Imaging.Helpers.Optimizer;

[Flags]
internal enum TableFlags
{
	None = 0,
	Loaded = 1,
}

internal static partial class StringTable
{
	/// <summary>
	/// Stand-in for the hidden-string lookup: it decodes nothing and answers a token made from the
	/// id alone, so strings registered with it stay distinct.
	/// </summary>
	public static string Get(int id)
	{
		return cache.GetOrAdd(id, key => key.ToString(CultureInfo.InvariantCulture));
	}
}
