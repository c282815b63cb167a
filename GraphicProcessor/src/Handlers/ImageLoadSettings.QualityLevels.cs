internal sealed partial class ImageLoadSettings
{
	/// <summary>
	/// Five ascending levels from 1 to 100; index 0 is lowest.
	/// </summary>
	internal static readonly int[] QualityLevels = { 1, 25, 50, 75, 100 };
}
