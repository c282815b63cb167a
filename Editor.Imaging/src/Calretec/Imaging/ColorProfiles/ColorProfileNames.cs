using System.Text;

namespace Calretec.Imaging.ColorProfiles;

/// <summary>
/// File names of the standard profiles and the pattern of profile files.
/// </summary>
internal static class Text
{
	public const string Profile = @"(?i)\.ic[cm]$";
	public const string sRGB_profile = "sRGB Color Space Profile.icm";
	public const string AdobeRGB1998_profile = "AdobeRGB1998.icc";
	public const string ProPhoto_profile = "ProPhoto.icm";
}

/// <summary>
/// The system colour-profile directory (mscms GetColorDirectory).
/// </summary>
internal static class OS
{
	public static string ColorDirectory
	{
		get
		{
			var buffer = new StringBuilder(260);
			uint size = (uint)(buffer.Capacity * 2);
			if (ColorManagement.NativeMethods.GetColorDirectory(IntPtr.Zero, buffer, out size) == 0)
				return null;
			return buffer.ToString();
		}
	}
}
