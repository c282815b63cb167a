using System;
using GraphicProcessor.Commands;
using uCoreServices.Enumerations;
using uCoreServices.FAL;
using uCoreServices.IO;
using uPhoto;

namespace GraphicProcessor;

public class GraphicCmd_DeleteGpsIptc : CommandBase
{
	public string FilePath;
	public bool Iptc;
	public bool Gps;

	public GraphicCmd_DeleteGpsIptc()
	{
	}

	internal override void ExecuteCore()
	{
		if (!FileSystem.IsFileExists(FilePath))
		{
			Result = ResultCode.FailedToRead;
			return;
		}
		BinaryFormat fileFormat = FAL.GetFileFormat(new FileInfoExt(FilePath));
		if (!BasicConstant.SupportedFormats.ContainsKey(fileFormat))
		{
			Result = ResultCode.FailedToRead;
			return;
		}
		// JPEG and TIFF (where the place and GPS tags live) and Mp3 and Mp4 reach the removal call;
		// other supported formats return with Result unchanged.
		bool flag = fileFormat == BinaryFormat.JPG || fileFormat == BinaryFormat.TIFF || fileFormat == BinaryFormat.Mp3 || fileFormat == BinaryFormat.Mp4;
		if (flag)
		{
			try
			{
				global::ImageLoadSettings.RemoveIptcAndGps(FilePath, Iptc, Gps);
			}
			catch (Exception exception)
			{
				// The caught exception is kept alongside FailedToWrite so the caller can see the
				// cause.
				Exception = exception;
				Result = ResultCode.FailedToWrite;
			}
		}
	}
}
