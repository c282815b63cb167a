using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
///     Provides a method to adjust the orientation of a
///     System.Windows.Media.Imaging.BitmapSource
/// </summary>
public static class BitmapSourceExifOrientationHelper
{
	/// <summary>
	/// The low two bits hold a quarter-turn count (0 to 3) and the higher bits mark flips, so the
	/// two can be combined in one value.
	/// </summary>
	[Flags]
	private enum ExifOrientationFlags : uint
	{
		Normal = 0,
		Rotate90 = 1,
		Rotate180 = 2,
		Rotate270 = 3,
		HorizontalFlip = 8,
		VerticalFlip = 16
	}

	/// <summary>
	///     Reverse the effective orientation of a bitmap source.
	/// </summary>
	/// <param name="src">The original photo source.</param>
	/// <param name="exifOrientation">The original exif orientation.</param>
	/// <returns>A new bitmap photo source.</returns>
	public static BitmapSource ReverseExifOrientation(BitmapSource src, int exifOrientation)
	{
		if (src == null)
		{
			throw new ArgumentNullException(nameof(src));
		}
		// Values outside the orientation range 1 to 8 leave the image as it is, with no error.
		if (exifOrientation < 1 || exifOrientation > 8)
		{
			return src;
		}
		ExifOrientationFlags flags = ExifOrientationFlags.Normal;
		switch (exifOrientation)
		{
		case 1:
			return src;
		case 2:
			flags = ExifOrientationFlags.HorizontalFlip;
			break;
		case 3:
			flags = ExifOrientationFlags.Rotate180;
			break;
		case 4:
			flags = ExifOrientationFlags.HorizontalFlip | ExifOrientationFlags.Rotate180;
			break;
		case 5:
			flags = ExifOrientationFlags.HorizontalFlip | ExifOrientationFlags.Rotate90;
			break;
		case 6:
			// Orientation 6 is undone by a quarter turn clockwise, 90 degrees. Orientation 8 is the
			// mirror case, 270 degrees.
			flags = ExifOrientationFlags.Rotate90;
			break;
		case 7:
			flags = ExifOrientationFlags.HorizontalFlip | ExifOrientationFlags.Rotate270;
			break;
		case 8:
			flags = ExifOrientationFlags.Rotate270;
			break;
		}
		if (flags == ExifOrientationFlags.Normal)
		{
			return src;
		}
		var flipHorz = (flags & ExifOrientationFlags.HorizontalFlip) != 0;
		var flipVert = (flags & ExifOrientationFlags.VerticalFlip) != 0;
		// Masking with 0x3 pulls out the rotation count. For example, HorizontalFlip|Rotate270 =
		// 11, and 11 & 3 = 3, which gives 270 degrees.
		var angle = (int)flags & 0x3;
		var rotateAngle = 0.0;
		switch (angle)
		{
		case 1:
			rotateAngle = 90.0;
			break;
		case 2:
			rotateAngle = 180.0;
			break;
		case 3:
			rotateAngle = 270.0;
			break;
		}
		var rotateGroup = new TransformGroup();
		if (rotateAngle != 0.0)
		{
			// WPF rotation angles are in degrees and run clockwise on screen.
			rotateGroup.Children.Add(new RotateTransform(rotateAngle));
		}
		if (flipHorz || flipVert)
		{
			// The flip is applied after the rotation, so it acts on the image axes as they are
			// once rotated.
			rotateGroup.Children.Add(new ScaleTransform(flipHorz ? -1 : 1, flipVert ? -1 : 1));
		}
		var trans = new TransformGroup();
		// The transform is centred on the image so that rotation and flipping happen about its
		// middle. TransformedBitmap then re-fits the bounds, so for 90 and 270 degrees the width
		// and height of the result are swapped.
		trans.Children.Add(new TranslateTransform(-1 * (src.PixelWidth / 2.0), -1 * (src.PixelHeight / 2.0)));
		trans.Children.Add(rotateGroup);
		trans.Children.Add(new TranslateTransform(src.PixelWidth / 2.0, src.PixelHeight / 2.0));
		return new TransformedBitmap(src, trans);
	}
}
