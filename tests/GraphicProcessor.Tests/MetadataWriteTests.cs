/*
 * Runs the metadata write commands on fresh files in a temporary folder and reads the results
 * back. Keywords written to the JPEG are read through the library's own metadata reader. The PNG
 * commands are checked either through the library's sidecar reader or by parsing the .xmp sidecar
 * with XmpCore. Each test writes first, then reads, then asserts; the place and GPS test also
 * deletes the values and parses the sidecar a second time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GraphicProcessor.Commands;
using uCoreServices.FAL;
using XmpCore;
using Xunit;

namespace GraphicProcessor.Tests;

/// <summary>
/// The metadata write commands on files that have no XMP yet: keywords into a JPEG, and the
/// general fields, place and GPS of a PNG into its XMP sidecar.
/// </summary>
public sealed class MetadataWriteTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance of the class for each test, so every test gets its own temporary
	/// folder and the fixed file names below never collide between tests.
	/// </summary>
	private readonly string _folder = Directory.CreateTempSubdirectory("gp-write-tests").FullName;

	/// <summary>
	/// xUnit calls this after each test; the recursive delete also removes the sidecars the
	/// commands wrote next to the pictures.
	/// </summary>
	public void Dispose() => Directory.Delete(_folder, true);

	/// <summary>A 1×1 grey PNG (signature, IHDR, IDAT, IEND; the CRCs are not checked by the writers).</summary>
	private string WritePng(string name = "picture.png")
	{
		string path = Path.Combine(_folder, name);
		File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg=="));
		return path;
	}

	/// <summary>
	/// Path.ChangeExtension swaps the extension in place, so picture.png is read from picture.xmp
	/// in the same folder. The assertion makes a missing sidecar fail as an assertion rather than
	/// as an open error. Parse builds the in-memory tree before the using block closes the file.
	/// </summary>
	private IXmpMeta Sidecar(string path)
	{
		string sidecar = Path.ChangeExtension(path, ".xmp");
		Assert.True(File.Exists(sidecar));
		using FileStream stream = File.OpenRead(sidecar);
		return XmpMetaFactory.Parse(stream);
	}

	[Fact]
	public void Keywords_alone_are_written_to_a_jpeg_without_xmp()
	{
		// The JPEG carries EXIF but no XMP, so the keyword command has to create the XMP rather
		// than update it.
		string path = TestJpeg.Write(_folder);
		var meta = new MetaData_GeneralItem { IPTC_Keywords = new List<string> { "lake", "family" } };

		var keywords = new GraphicCmd_WriteKeywords { Input = new GraphicCmd_WriteKeywords.InputParams { FilePath = path, Metadata = meta } };
		CommandBase.RunCommand(keywords);

		Assert.Equal(ResultCode.Succesfull, keywords.Result);
		// The keywords are read back with Execute called directly; the expected array requires
		// both keywords to come back in the order they were written.
		var read = new GraphicCmd_ReadMetadata { FilePath = new FileInfoExt(path) };
		read.Execute();
		Assert.Equal(new[] { "lake", "family" }, read.Metadata.IPTC_Keywords);
	}

	[Fact]
	public void Rating_caption_and_description_of_a_png_go_to_its_sidecar()
	{
		// One metadata object feeds all three commands, but each command gets its own PNG, so no
		// command can overwrite another's sidecar.
		var meta = new MetaData_GeneralItem { Rating = 3, Caption = "Summer", Description = "At the lake" };
		var commands = new CommandBase[]
		{
			new GraphicCmd_WriteRatings { FilePath = WritePng("rating.png"), Metadata = meta },
			new GraphicCmd_WriteCaption { FilePath = WritePng("caption.png"), Metadata = meta },
			new GraphicCmd_WriteDescription { FilePath = WritePng("description.png"), Metadata = meta }
		};

		// Results are not asserted here; ReadSidecar asserts that each read succeeds, and the
		// field values show that each write landed.
		foreach (CommandBase command in commands)
			CommandBase.RunCommand(command);

		Assert.Equal(3, ReadSidecar("rating.png").Rating);
		Assert.Equal("Summer", ReadSidecar("caption.png").Caption);
		Assert.Equal("At the lake", ReadSidecar("description.png").Description);
	}

	private MetaData_GeneralItem ReadSidecar(string name)
	{
		// The reader is given the picture's own path, as the write commands were, and the name is
		// resolved in the test folder.
		var sidecar = new GraphicCmd_ReadMetadaSidecar { Input = new GraphicCmd_ReadMetadaSidecar.InputParams { FilePath = Path.Combine(_folder, name) } };
		CommandBase.RunCommand(sidecar);
		Assert.Equal(ResultCode.Succesfull, sidecar.Result);
		return sidecar.Output.Metadata;
	}

	[Fact]
	public void Place_and_gps_of_a_png_are_written_to_and_removed_from_its_sidecar()
	{
		string path = WritePng();
		var place = new MetaData_IPTC { City = "Lyon", Country = "France" };
		// Latitude is given as degrees plus minutes and longitude as decimal degrees only, so both
		// input forms reach the writer.
		var gps = new MetaData_GPS { Latitude = new GPSCoordinate { Degrees = 45, Minutes = 45.6 }, LatitudeRef = "N", Longitude = new GPSCoordinate { Degrees = 4.835 }, LongitudeRef = "W" };

		var write = new GraphicCmd_WriteGpsIptc { FilePath = path, Metadata = place, GPS = gps };
		CommandBase.RunCommand(write);
		// The parsed tree is taken before the delete runs, so the assertions on written still see
		// the values after the sidecar is rewritten.
		IXmpMeta written = Sidecar(path);
		var delete = new GraphicCmd_DeleteGpsIptc { FilePath = path, Iptc = true, Gps = true };
		CommandBase.RunCommand(delete);
		IXmpMeta deleted = Sidecar(path);

		Assert.Equal(ResultCode.Succesfull, write.Result);
		Assert.Equal("Lyon", written.GetPropertyString(XmpConstants.NsPhotoshop, "City"));
		Assert.Equal("France", written.GetPropertyString(XmpConstants.NsPhotoshop, "Country"));
		// 45 degrees and 45.6 minutes come out as degrees, a comma, the minutes and the reference
		// letter.
		Assert.Equal("45,45.6N", written.GetPropertyString(XmpConstants.NsExif, "GPSLatitude"));
		// Decimal degrees are split into whole degrees and minutes: 4.835 gives 4 and 0.835 × 60 =
		// 50.1 minutes.
		Assert.Equal("4,50.1W", written.GetPropertyString(XmpConstants.NsExif, "GPSLongitude"));
		Assert.Equal(ResultCode.Succesfull, delete.Result);
		Assert.False(deleted.DoesPropertyExist(XmpConstants.NsPhotoshop, "City"));
		Assert.False(deleted.DoesPropertyExist(XmpConstants.NsExif, "GPSLatitude"));
	}
}
