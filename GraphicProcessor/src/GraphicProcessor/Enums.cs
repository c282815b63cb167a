namespace GraphicProcessor;

/// <summary>
/// A turn counter-clockwise by the named angle, or a mirror; the default (None) leaves the picture
/// as it is.
/// </summary>
public enum Rotation
{
	None,
	Rotate90,
	Rotate180,
	Rotate270,
	/// <summary>Mirrored left to right.</summary>
	FlipHorizontal
}

/// <summary>
/// Encoding quality of a produced thumbnail: the index into ImageLoadSettings.QualityLevels.
/// </summary>
public enum QualityLevel
{
	Lowest,
	Low,
	Medium,
	High,
	Highest
}
