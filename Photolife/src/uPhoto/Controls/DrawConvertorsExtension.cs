namespace uPhoto.Controls;

/// <summary>
/// Colour conversions the shell uses between the WinUI theme colours, WPF and Win32.
/// </summary>
public static class DrawConvertorsExtension
{
	/// <summary>
	/// The colour as a Win32 COLORREF, 0x00BBGGRR.
	/// </summary>
	public static uint ColorToWin32Uint(this System.Windows.Media.Color color)
	{
		return (uint)(color.R | (color.G << 8) | (color.B << 16));
	}

	/// <summary>
	/// The WinUI (Windows.UI) colour as a WPF colour.
	/// </summary>
	public static System.Windows.Media.Color WpfColor(this Windows.UI.Color color)
	{
		return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
	}
}
