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
		// Every supported format reaches the removal: from the file for JPEG and TIFF, from the
		// XMP sidecar for the others.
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
