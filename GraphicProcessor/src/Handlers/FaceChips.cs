using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using GraphicProcessor;
using uCoreServices;
using uCoreServices.FAL;

/// <summary>
/// Cuts the picture of a face out of its photo, through the Windows imaging codecs (WPF).
/// </summary>
internal static class FaceChips
{
	/// <summary>
	/// Crops Input.Face from the photo, turns the crop upright for Input.Orientation and saves it
	/// as the JPEG cover of person Input.Id in the person thumbnail folder; Output.ThumbLength is
	/// its size in bytes.
	/// </summary>
	internal static void ExtractCover(GraphicCmd_ExtractFaceCover cmd)
	{
		GraphicCmd_ExtractFaceCover.InputParams input = cmd.Input;
		MetaData_Face face = input.Face;
		BitmapSource chip;
		using (Stream stream = FAL.GetFileStream(input.FilePath))
		{
			BitmapFrame frame = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad).Frames[0];
			int width = frame.PixelWidth, height = frame.PixelHeight;
			float left = face.Origin == FaceOrigin.UI ? face.X : face.X - face.W / 2f;
			float top = face.Origin == FaceOrigin.UI ? face.Y : face.Y - face.H / 2f;
			int x = Math.Clamp((int)(left * width), 0, width - 1);
			int y = Math.Clamp((int)(top * height), 0, height - 1);
			int w = Math.Clamp((int)(face.W * width), 1, width - x);
			int h = Math.Clamp((int)(face.H * height), 1, height - y);
			chip = ExcludedNames.Orient(new CroppedBitmap(frame, new Int32Rect(x, y, w, h)), input.Orientation);
		}

		JpegBitmapEncoder encoder = new JpegBitmapEncoder { QualityLevel = 90 };
		encoder.Frames.Add(BitmapFrame.Create(chip));
		System.IO.Directory.CreateDirectory(ThumbnailsEngine.PathPerson);
		string path = Path.Combine(ThumbnailsEngine.PathPerson, input.Id + ".jpg");
		using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
		{
			encoder.Save(output);
			cmd.Output.ThumbLength = output.Length;
		}
	}
}
