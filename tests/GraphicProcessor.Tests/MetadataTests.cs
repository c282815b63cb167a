/*
 * Runs the graphic processor's metadata commands on files in a temporary folder and checks the
 * values they parse. Most tests start from a JPEG made by TestJpeg.Write and run commands through
 * CommandBase.RunCommand. Each test then checks the command's Result, and checks writes by reading
 * the file again. The folder is created for each test instance and deleted, with its contents, in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using GraphicProcessor.Commands;
using uCoreServices.FAL;
using Xunit;

namespace GraphicProcessor.Tests;

public sealed class MetadataTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test gets its own folder. The recursive
	/// delete also removes sidecars and rewritten files.
	/// </summary>
	private readonly string _folder = Directory.CreateTempSubdirectory("gp-tests").FullName;

	public void Dispose() => Directory.Delete(_folder, true);

	/// <summary>
	/// Calls Execute directly and asserts success here, so a failed read stops the calling test at
	/// this point instead of handing back unusable metadata.
	/// </summary>
	private static MetaData_GeneralItem Read(string path)
	{
		var read = new GraphicCmd_ReadMetadata { FilePath = new FileInfoExt(path) };
		read.Execute();
		Assert.Equal(ResultCode.Succesfull, read.Result);
		return read.Metadata;
	}

	[Fact]
	public void Reads_the_exif_of_a_jpeg()
	{
		string path = TestJpeg.Write(_folder);

		MetaData_GeneralItem meta = Read(path);

		Assert.Equal("TestCam 100", meta.EXIF_CameraModel);
		Assert.Equal(6, meta.EXIF_Orientation);
		Assert.Equal(new DateTime(2021, 6, 15, 14, 30, 0), meta.EXIF_TimeDigitized);
		Assert.Equal(8, meta.EXIF.CustomRendered);
		Assert.Equal((32, 24), (meta.Width, meta.Height));
		Assert.Equal(new FileInfo(path).Length, meta.Length);
		GPSDecimal position = meta.GPS.ToDecimalTruncated();
		Assert.Equal(48.8583m, position.Latitude);
		Assert.Equal(-2.2945m, position.Longitude);

		var full = new GraphicCmd_ReadMetadaFull { Input = new GraphicCmd_ReadMetadaFull.InputParams { Filename = path } };
		CommandBase.RunCommand(full);
		Assert.Equal(ResultCode.Succesfull, full.Result);
		// 0x0112 is the EXIF Orientation tag. The full read lists it with a text value, here the
		// one for orientation 6.
		Assert.Contains(full.Output.Metadata, t => t.Id == 0x0112 && t.Value == "Rotate 90 CW");
	}

	[Fact]
	public void Written_rating_caption_and_keywords_read_back()
	{
		string path = TestJpeg.Write(_folder);
		var meta = new MetaData_GeneralItem { Rating = 4, Description = "At the lake", Caption = "Summer", IPTC_Keywords = new List<string> { "lake", "family" } };

		// Only the keywords command's Result is asserted. The read-back below shows whether the
		// rating and caption were written.
		CommandBase.RunCommand(new GraphicCmd_WriteRatings { FilePath = path, Metadata = meta });
		CommandBase.RunCommand(new GraphicCmd_WriteCaption { FilePath = path, Metadata = meta });
		var keywords = new GraphicCmd_WriteKeywords { Input = new GraphicCmd_WriteKeywords.InputParams { FilePath = path, Metadata = meta } };
		CommandBase.RunCommand(keywords);

		Assert.Equal(ResultCode.Succesfull, keywords.Result);
		MetaData_GeneralItem back = Read(path);
		Assert.Equal(4, back.Rating);
		Assert.Equal("At the lake", back.Description);
		Assert.Equal("Summer", back.Caption);
		Assert.Equal(new[] { "lake", "family" }, back.IPTC_Keywords);
		// The camera model still reads back, which shows that the three writes kept the EXIF the
		// file already had.
		Assert.Equal("TestCam 100", back.EXIF_CameraModel);
	}

	[Fact]
	public void Place_and_gps_are_written_and_deleted_from_a_jpeg()
	{
		string path = TestJpeg.Write(_folder);
		var place = new MetaData_IPTC { City = "Lyon", Country = "France" };
		var gps = new MetaData_GPS { Latitude = new GPSCoordinate { Degrees = 45.76 }, LatitudeRef = "N", Longitude = new GPSCoordinate { Degrees = 4.835 }, LongitudeRef = "E" };

		CommandBase.RunCommand(new GraphicCmd_WriteGpsIptc { FilePath = path, Metadata = place, GPS = gps });
		MetaData_GeneralItem written = Read(path);
		Assert.Equal(place, written.IPTC);
		Assert.Equal(45.76m, written.GPS.ToDecimalTruncated().Latitude);

		// With both flags set, the next read finds neither an IPTC block nor GPS data, so both
		// come back null.
		var delete = new GraphicCmd_DeleteGpsIptc { FilePath = path, Iptc = true, Gps = true };
		CommandBase.RunCommand(delete);
		Assert.Equal(ResultCode.Succesfull, delete.Result);
		MetaData_GeneralItem deleted = Read(path);
		Assert.Null(deleted.IPTC);
		Assert.Null(deleted.GPS);
	}

	[Fact]
	public void Rotating_a_file_turns_its_orientation_flag()
	{
		string path = TestJpeg.Write(_folder);
		var rotate = new GraphicCmd_RotateFile { Input = new GraphicCmd_RotateFile.InputParams { FilePath = path, RotationDirection = Rotation.Rotate90 } };

		CommandBase.RunCommand(rotate);

		// Stored turned a quarter clockwise (6), then a quarter counter-clockwise: upright.
		Assert.Equal(ResultCode.Succesfull, rotate.Result);
		Assert.Equal(1, Read(path).EXIF_Orientation);
	}

	[Fact]
	public void Keywords_of_a_raw_file_go_to_its_sidecar()
	{
		string path = Path.Combine(_folder, "shot.dng");
		// An eight-byte stub with a .dng extension. The write is expected to put the rating,
		// keywords and face into shot.xmp beside it, which the sidecar read then parses.
		File.WriteAllBytes(path, new byte[] { (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0 });
		var meta = new MetaData_GeneralItem { Rating = 2, IPTC_Keywords = new List<string> { "beach" }, Faces = new List<MetaData_Face> { new() { X = 0.5f, Y = 0.4f, W = 0.2f, H = 0.3f, Name = "Ann" } } };

		var write = new GraphicCmd_WriteKeywords { Input = new GraphicCmd_WriteKeywords.InputParams { FilePath = path, Metadata = meta, WriteFaces = true } };
		CommandBase.RunCommand(write);
		var sidecar = new GraphicCmd_ReadMetadaSidecar { Input = new GraphicCmd_ReadMetadaSidecar.InputParams { FilePath = path } };
		CommandBase.RunCommand(sidecar);

		Assert.Equal(ResultCode.Succesfull, write.Result);
		Assert.True(File.Exists(Path.Combine(_folder, "shot.xmp")));
		Assert.Equal(ResultCode.Succesfull, sidecar.Result);
		Assert.Equal(2, sidecar.Output.Metadata.Rating);
		Assert.Equal(new[] { "beach" }, sidecar.Output.Metadata.IPTC_Keywords);
	}

	[Fact]
	public void A_missing_file_fails_to_read()
	{
		var full = new GraphicCmd_ReadMetadaFull { Input = new GraphicCmd_ReadMetadaFull.InputParams { Filename = Path.Combine(_folder, "none.jpg") } };
		CommandBase.RunCommand(full);
		// This JPEG has no sidecar written for it, so reading its sidecar fails with the same code
		// as reading a missing file.
		var sidecar = new GraphicCmd_ReadMetadaSidecar { Input = new GraphicCmd_ReadMetadaSidecar.InputParams { FilePath = TestJpeg.Write(_folder) } };
		CommandBase.RunCommand(sidecar);

		Assert.Equal(ResultCode.FailedToRead, full.Result);
		Assert.Equal(ResultCode.FailedToRead, sidecar.Result);
	}
}
