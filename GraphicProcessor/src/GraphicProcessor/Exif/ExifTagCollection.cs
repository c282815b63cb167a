/*
 * Holds the EXIF tags read from one file and offers a static lookup that turns coded tag values
 * into readable text. The constructor copies the given array into a private list, so later changes
 * to that array do not reach the collection. Enumeration walks that list in the given order.
 * Descriptions.Get looks up the tag id and then the value, falling back to the value's digits, and
 * IsCoded reports whether a tag id has any entry at all.
 */
using System.Collections;

namespace GraphicProcessor.Exif;

/// <summary>
///     The EXIF tags read from one file, and the readable texts of the tags whose values are codes.
/// </summary>
public sealed class ExifTagCollection : IEnumerable<ExifTag>
{
	/// <summary>
	/// Filled once in the constructor and never changed afterwards; it keeps the array's order and
	/// any duplicate tags.
	/// </summary>
	private readonly List<ExifTag> _tags;

	public ExifTagCollection(ExifTag[] tags)
	{
		// A null array gives an empty collection rather than an exception, so callers can
		// enumerate without a null check.
		_tags = tags == null ? new List<ExifTag>() : new List<ExifTag>(tags);
	}

	/// <summary>
	/// Yields the tags in the order of the array passed to the constructor.
	/// </summary>
	public IEnumerator<ExifTag> GetEnumerator() => _tags.GetEnumerator();

	/// <summary>
	/// The non-generic enumerator forwards to the generic one, so both forms of enumeration see the
	/// same list.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	/// <summary>
	///     Texts of coded EXIF values, by tag id and value (EXIF 2.3 names).
	/// </summary>
	public static class Descriptions
	{
		/// <summary>
		/// The outer key is the tag id and the inner key is the raw value. A tag id absent here has
		/// no texts, and IsCoded returns false for it. The maps for 0x0128 and 0xA210 hold the same
		/// entries.
		/// </summary>
		private static readonly Dictionary<int, Dictionary<ushort, string>> Table = new()
		{
			[0x0103] = new() { [1] = "Uncompressed", [6] = "JPEG (old-style)", [7] = "JPEG", [5] = "LZW", [8] = "Adobe Deflate", [32773] = "PackBits" },
			[0x0106] = new() { [0] = "WhiteIsZero", [1] = "BlackIsZero", [2] = "RGB", [3] = "RGB Palette", [5] = "CMYK", [6] = "YCbCr" },
			[0x0112] = new() { [1] = "Horizontal (normal)", [2] = "Mirror horizontal", [3] = "Rotate 180", [4] = "Mirror vertical", [5] = "Mirror horizontal and rotate 270 CW", [6] = "Rotate 90 CW", [7] = "Mirror horizontal and rotate 90 CW", [8] = "Rotate 270 CW" },
			[0x011C] = new() { [1] = "Chunky", [2] = "Planar" },
			[0x0128] = new() { [1] = "None", [2] = "Inches", [3] = "Centimeters" },
			[0x0213] = new() { [1] = "Centered", [2] = "Co-sited" },
			[0xA001] = new() { [1] = "sRGB", [0xFFFF] = "Uncalibrated" },
			[0x8822] = new() { [0] = "Not defined", [1] = "Manual", [2] = "Normal program", [3] = "Aperture priority", [4] = "Shutter priority", [5] = "Creative program", [6] = "Action program", [7] = "Portrait mode", [8] = "Landscape mode" },
			[0x9207] = new() { [0] = "Unknown", [1] = "Average", [2] = "Center-weighted average", [3] = "Spot", [4] = "Multi-spot", [5] = "Pattern", [6] = "Partial", [255] = "Other" },
			[0x9208] = new() { [0] = "Unknown", [1] = "Daylight", [2] = "Fluorescent", [3] = "Tungsten", [4] = "Flash", [9] = "Fine weather", [10] = "Cloudy", [11] = "Shade", [17] = "Standard light A", [18] = "Standard light B", [19] = "Standard light C", [20] = "D55", [21] = "D65", [22] = "D75", [23] = "D50", [24] = "ISO studio tungsten", [255] = "Other" },
			[0x9209] = new() { [0x00] = "No flash", [0x01] = "Fired", [0x05] = "Fired, return not detected", [0x07] = "Fired, return detected", [0x08] = "On, did not fire", [0x09] = "On, fired", [0x10] = "Off, did not fire", [0x18] = "Auto, did not fire", [0x19] = "Auto, fired", [0x20] = "No flash function", [0x41] = "Fired, red-eye reduction", [0x59] = "Auto, fired, red-eye reduction" },
			[0xA210] = new() { [1] = "None", [2] = "Inches", [3] = "Centimeters" },
			[0xA217] = new() { [1] = "Not defined", [2] = "One-chip color area", [3] = "Two-chip color area", [4] = "Three-chip color area", [5] = "Color sequential area", [7] = "Trilinear", [8] = "Color sequential linear" },
			[0xA401] = new() { [0] = "Normal", [1] = "Custom" },
			[0xA402] = new() { [0] = "Auto", [1] = "Manual", [2] = "Auto bracket" },
			[0xA403] = new() { [0] = "Auto", [1] = "Manual" },
			[0xA406] = new() { [0] = "Standard", [1] = "Landscape", [2] = "Portrait", [3] = "Night" },
			[0xA407] = new() { [0] = "None", [1] = "Low gain up", [2] = "High gain up", [3] = "Low gain down", [4] = "High gain down" },
			[0xA408] = new() { [0] = "Normal", [1] = "Low", [2] = "High" },
			[0xA409] = new() { [0] = "Normal", [1] = "Low", [2] = "High" },
			[0xA40A] = new() { [0] = "Normal", [1] = "Soft", [2] = "Hard" },
			[0xA40C] = new() { [0] = "Unknown", [1] = "Macro", [2] = "Close", [3] = "Distant" },
		};

		/// <summary>
		///     The text of a coded value; the number itself when the tag or the value has no text.
		/// </summary>
		public static string Get(int id, ushort value)
		{
			// Both lookups must succeed. A known tag with an unlisted value, such as id 0x0112
			// with value 9, falls through to the digits "9".
			if (Table.TryGetValue(id, out Dictionary<ushort, string> values) && values.TryGetValue(value, out string text))
				return text;
			// The invariant culture keeps the fallback text independent of the current culture, so
			// 32773 under an unknown tag always reads "32773".
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>True when the tag's values are codes with texts here.</summary>
		internal static bool IsCoded(int id) => Table.ContainsKey(id);
	}
}
