namespace Calretec.Imaging.Xmp;

/// <summary>
/// Language keys of an <see cref="XmpLangAlt"/>.
/// </summary>
public static class AlternativeLocalizedText
{
	/// <summary>
	/// The fallback entry of a language alternative.
	/// </summary>
	public const string x_default = "x-default";
}
