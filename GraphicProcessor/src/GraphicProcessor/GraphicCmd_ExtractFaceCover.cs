/*
 * Checks that the input file exists and is a supported non-BMP format, then passes the whole
 * command to FaceChips.ExtractCover so it can reach Input and Output. Each exit sets Result to a
 * failure code or Succesfull.
 */
using GraphicProcessor.Commands;
using uCoreServices.Enumerations;
using uCoreServices.FAL;
using uPhoto;

namespace GraphicProcessor;

public class GraphicCmd_ExtractFaceCover : CommandBase
{
	public class InputParams
	{
		public FileInfoExt FilePath;

		public MetaData_Face Face;

		public int Orientation;

		public int Id;

		public MetaData_GeneralItem MetaData;
	}

	public class OutputObject
	{
		public long ThumbLength;
	}

	private InputParams _Input;
	private OutputObject _Output;

	public InputParams Input
	{
		get => _Input;
		set => _Input = value;
	}

	public OutputObject Output
	{
		get => _Output;
		set => _Output = value;
	}

	/// <summary>
	/// Input is not created here, so it must be assigned before execution.
	/// </summary>
	public GraphicCmd_ExtractFaceCover() => Output = new GraphicCmd_ExtractFaceCover.OutputObject();

	internal override void ExecuteCore()
	{
		FileInfoExt file = Input.FilePath;
		if (!file.Exists)
		{
			Result = ResultCode.FileNotFound;
			return;
		}
		BinaryFormat format = FAL.GetFileFormat(file);
		// BMP is rejected even if the supported-format table lists it.
		if (!BasicConstant.SupportedFormats.ContainsKey(format) || format == BinaryFormat.Bmp)
		{
			Result = ResultCode.FormatIsNotSupported;
			return;
		}
		try
		{
			// Any exception becomes FailedToWrite and is not stored.
			FaceChips.ExtractCover(this);
		}
		catch
		{
			Result = ResultCode.FailedToWrite;
			return;
		}
		Result = ResultCode.Succesfull;
	}
}
