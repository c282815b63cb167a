using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Platform.Memory;
using GraphicProcessor;
using GraphicProcessor.Commands;
using uCoreServices.Enumerations;
using uCoreServices.FAL;

/// <summary>
/// Decodes a picture for a thumbnail or for viewing, through the Windows imaging codecs (WPF).
/// </summary>
internal static class ExcludedNames
{
	/// <summary>
	/// Decodes the first frame (for RAW files the embedded preview unless a full decode is asked),
	/// converts it to sRGB unless SkipColorConversion, shrinks it so its longer side (its shorter
	/// side and a centred square crop when Squared) is ThumbnailSize, turns it upright when
	/// Metadata gives an orientation, converts it to TargetFormat and hands it over as a JPEG
	/// stream (OutputToStream) or as a frozen bitmap. The embedded colour profile goes to
	/// Output.IccProfile.
	/// </summary>
	internal static ResultCode Decode(GraphicCmd_PyramidDecode cmd)
	{
		GraphicCmd_PyramidDecode.InputParams input = cmd.Input;
		if (input?.FilePath == null || !input.FilePath.Exists)
			return ResultCode.FileNotFound;
		Stream stream;
		try
		{
			stream = FAL.GetFileStream(input.FilePath);
		}
		catch
		{
			return ResultCode.FailedToRead;
		}
		using (stream)
		{
			BitmapDecoder decoder;
			try
			{
				decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
			}
			catch
			{
				return ResultCode.FileFormatIsNotSupported;
			}
			if (input.Abort)
				return ResultCode.FailedToRead;

			BitmapFrame frame = decoder.Frames[0];
			BitmapSource source = frame;
			BinaryFormat format = FAL.GetFileFormat(input.FilePath);
			if (!input.RawFullDecode && (format == BinaryFormat.RAW || format == BinaryFormat.WicRAW) && decoder.Preview != null)
				source = decoder.Preview;

			ColorContext profile = frame.ColorContexts?.FirstOrDefault();
			if (profile != null)
			{
				using Stream profileStream = profile.OpenProfileStream();
				using MemoryStream bytes = new MemoryStream();
				profileStream.CopyTo(bytes);
				cmd.Output.IccProfile = bytes.ToArray();
				if (!input.SkipColorConversion)
				{
					try
					{
						source = new ColorConvertedBitmap(source, profile, new ColorContext(PixelFormats.Bgra32), PixelFormats.Bgra32);
					}
					catch
					{
						// A profile the codecs cannot use leaves the colours as decoded.
					}
				}
			}

			source = Shrink(source, input.ThumbnailSize, input.Squared);
			if (input.Metadata != null)
				source = Orient(source, input.Metadata.EXIF_Orientation);
			if (source.Format != input.TargetFormat)
				source = new FormatConvertedBitmap(source, input.TargetFormat, null, 0);
			if (input.Abort)
				return ResultCode.FailedToRead;

			if (input.OutputToStream)
			{
				JpegBitmapEncoder encoder = new JpegBitmapEncoder { QualityLevel = ImageLoadSettings.QualityLevels[(int)input.Quality] };
				encoder.Frames.Add(BitmapFrame.Create(source));
				MemoryStream output = Manager.Instance.GetStream();
				try
				{
					encoder.Save(output);
				}
				catch
				{
					output.Dispose();
					return ResultCode.FailedToWriteInStream;
				}
				output.Position = 0;
				cmd.Output.ThumbnailStream = output;
			}
			else
			{
				CachedBitmap bitmap = new CachedBitmap(source, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
				bitmap.Freeze();
				cmd.Output.Bitmap = bitmap;
			}
		}
		return ResultCode.Succesfull;
	}

	private static BitmapSource Shrink(BitmapSource source, int size, bool squared)
	{
		if (size <= 0)
			return source;
		int width = source.PixelWidth, height = source.PixelHeight;
		double scale = (double)size / (squared ? Math.Min(width, height) : Math.Max(width, height));
		if (scale < 1.0)
		{
			source = new TransformedBitmap(source, new ScaleTransform(scale, scale));
			width = source.PixelWidth;
			height = source.PixelHeight;
		}
		if (squared && width != height)
		{
			int side = Math.Min(width, height);
			source = new CroppedBitmap(source, new Int32Rect((width - side) / 2, (height - side) / 2, side, side));
		}
		return source;
	}

	/// <summary>
	/// Turns a picture stored with the EXIF orientation (2..8) upright. Example: 6 is turned a
	/// quarter turn clockwise.
	/// </summary>
	internal static BitmapSource Orient(BitmapSource source, int orientation)
	{
		(double angle, bool flip) = orientation switch
		{
			2 => (0.0, true),
			3 => (180.0, false),
			4 => (180.0, true),
			5 => (90.0, true),
			6 => (90.0, false),
			7 => (270.0, true),
			8 => (270.0, false),
			_ => (0.0, false)
		};
		if (angle == 0.0 && !flip)
			return source;
		TransformGroup transform = new TransformGroup();
		if (angle != 0.0)
			transform.Children.Add(new RotateTransform(angle));
		if (flip)
			transform.Children.Add(new ScaleTransform(-1, 1));
		return new TransformedBitmap(source, transform);
	}
}
