using System.Drawing;
using System.Globalization;
using System.IO;
using GraphicProcessor;
using GraphicProcessor.Commands;
using GraphicProcessor.Exif;
using MetadataExtractor;
using MetadataExtractor.Formats.Bmp;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Gif;
using MetadataExtractor.Formats.Iptc;
using MetadataExtractor.Formats.Jpeg;
using MetadataExtractor.Formats.Png;
using MetadataExtractor.Formats.QuickTime;
using MetadataExtractor.Formats.Xmp;
using uCoreServices.Enumerations;
using uCoreServices.FAL;
using XmpCore;
using Directory = MetadataExtractor.Directory;

/// <summary>
/// Reads the metadata of a file (MetadataExtractor) and does the file-level metadata edits
/// (rotation, date, keywords and faces).
/// </summary>
internal sealed partial class FaceFilterCache
{
	/// <summary>
	/// Reads FileStream (or else the file at FilePath): the general item, the EXIF tags, the maker
	/// note directories, and for a video the video item. A failed read sets FailedToRead and
	/// Exception.
	/// </summary>
	internal void Read(GraphicCmd_ReadMetadata c)
	{
		Stream stream = c.FileStream;
		bool ownStream = stream == null;
		try
		{
			if (ownStream)
				stream = FAL.GetFileStream(c.FilePath);
			IReadOnlyList<Directory> directories = ImageMetadataReader.ReadMetadata(stream);
			MetaData_GeneralItem item = new MetaData_GeneralItem { Length = stream.Length };
			Fill(item, directories);
			c.Metadata = item;
			c.Tags = ReadTags(directories);
			c.MakerNotes = directories.Where(d => d.GetType().Name.Contains("Makernote")).ToList();
			if (directories.OfType<QuickTimeMovieHeaderDirectory>().Any())
				c.MetadataVideo = new MetaData_VideoItem();
			c.Result = ResultCode.Succesfull;
		}
		catch (Exception ex)
		{
			c.Exception = ex;
			c.Result = ResultCode.FailedToRead;
		}
		finally
		{
			if (ownStream)
				stream?.Dispose();
		}
	}

	/// <summary>
	/// Turns the picture by changing its orientation flag (the pixels stay as they are): in the
	/// file for JPEG and TIFF, in the XMP sidecar for other formats.
	/// </summary>
	internal void RotateFile(GraphicCmd_RotateFile c) =>
		Write(c, () => c.Input.FilePath,
			file =>
			{
				TagLib.Image.CombinedImageTag tag = ((TagLib.Image.File)file).ImageTag;
				int current = (int)tag.Orientation;
				tag.Orientation = (TagLib.Image.ImageOrientation)Rotate(current, c.Input.RotationDirection);
			},
			xmp =>
			{
				int current = xmp.DoesPropertyExist(XmpConstants.NsTiff, "Orientation") ? xmp.GetPropertyInteger(XmpConstants.NsTiff, "Orientation") : 1;
				xmp.SetPropertyInteger(XmpConstants.NsTiff, "Orientation", Rotate(current, c.Input.RotationDirection));
			});

	/// <summary>
	/// Writes Metadata.EXIF_TimeDigitized as the date taken (EXIF DateTimeOriginal and
	/// DateTimeDigitized) for JPEG and TIFF, or into the XMP sidecar for other formats.
	/// </summary>
	internal void WriteDate(GraphicCmd_WriteDate c) =>
		Write(c, () => c.Input.FilePath,
			file =>
			{
				TagLib.IFD.IFDTag exif = (TagLib.IFD.IFDTag)file.GetTag(TagLib.TagTypes.TiffIFD, true);
				exif.DateTimeOriginal = c.Input.Metadata.EXIF_TimeDigitized;
				exif.DateTimeDigitized = c.Input.Metadata.EXIF_TimeDigitized;
			},
			xmp => xmp.SetProperty(XmpConstants.NsExif, "DateTimeOriginal",
				c.Input.Metadata.EXIF_TimeDigitized.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)));

	/// <summary>
	/// Writes Metadata.IPTC_Keywords (and, with WriteFaces, Metadata.Faces) into a JPEG or TIFF, or
	/// into the XMP sidecar for other formats.
	/// </summary>
	internal void WriteKeywords(GraphicCmd_WriteKeywords c)
	{
		MetaData_GeneralItem meta = c.Input.Metadata;
		Write(c, () => c.Input.FilePath,
			file =>
			{
				// The keywords are kept in XMP (dc:subject): the tag is made first when the file has none.
				file.GetTag(TagLib.TagTypes.XMP, true);
				((TagLib.Image.File)file).ImageTag.Keywords = (meta.IPTC_Keywords ?? new List<string>()).ToArray();
			},
			xmp =>
			{
				XmlNodeCache.WriteGeneral(xmp, meta);
				if (c.Input.WriteFaces)
					XmlNodeCache.WriteRegions(xmp, meta.Faces ?? new List<MetaData_Face>(), new Size(meta.Width, meta.Height));
			},
			fi =>
			{
				if (c.Input.WriteFaces && FAL.GetFileFormat(fi) == BinaryFormat.JPEG)
					XmlNodeCache.WritePeopleTags(fi.FullName, meta.Faces);
			});
	}

	/// <summary>
	/// One file-level edit: in the file itself (TagLib) for JPEG and TIFF, then afterFile once it
	/// is saved and closed; in the XMP sidecar for other formats. Sets Succesfull, or FailedToWrite
	/// and Exception.
	/// </summary>
	private static void Write(CommandBase c, Func<string> path, Action<TagLib.File> inFile, Action<IXmpMeta> inSidecar, Action<FileInfoExt> afterFile = null)
	{
		try
		{
			FileInfoExt fi = new FileInfoExt(path());
			if (IsJpegOrTiff(fi))
			{
				using (TagLib.File file = TagLib.File.Create(fi.FullName))
				{
					inFile(file);
					file.Save();
				}
				afterFile?.Invoke(fi);
			}
			else
				XmlNodeCache.UpdateSidecar(fi, inSidecar);
			c.Result = ResultCode.Succesfull;
		}
		catch (Exception ex)
		{
			c.Exception = ex;
			c.Result = ResultCode.FailedToWrite;
		}
	}

	internal static bool IsJpegOrTiff(FileInfoExt fi)
	{
		BinaryFormat format = FAL.GetFileFormat(fi);
		return format == BinaryFormat.JPEG || format == BinaryFormat.TIFF;
	}

	/// <summary>
	/// The EXIF orientation after turning a picture of the given orientation counter-clockwise by
	/// the rotation. Example: 1 (upright) turned by Rotate270 (a quarter turn clockwise) gives 6.
	/// </summary>
	internal static int Rotate(int orientation, Rotation rotation)
	{
		// One quarter turn clockwise, for orientations 1..8.
		int[] clockwise = { 0, 6, 7, 8, 5, 2, 3, 4, 1 };
		if (orientation < 1 || orientation > 8)
			orientation = 1;
		if (rotation == Rotation.FlipHorizontal)
		{
			// The orientation that shows the picture as before, mirrored left to right.
			int[] mirrored = { 0, 2, 1, 4, 3, 6, 5, 8, 7 };
			return mirrored[orientation];
		}
		int quarterTurnsClockwise = rotation switch
		{
			Rotation.Rotate90 => 3,
			Rotation.Rotate180 => 2,
			Rotation.Rotate270 => 1,
			_ => 0
		};
		for (int i = 0; i < quarterTurnsClockwise; i++)
			orientation = clockwise[orientation];
		return orientation;
	}

	/// <summary>
	/// The general item from the directories: XMP first (what editors write), then EXIF, then IPTC.
	/// </summary>
	private static void Fill(MetaData_GeneralItem item, IReadOnlyList<Directory> directories)
	{
		ExifIfd0Directory ifd0 = directories.OfType<ExifIfd0Directory>().FirstOrDefault();
		ExifSubIfdDirectory subIfd = directories.OfType<ExifSubIfdDirectory>().FirstOrDefault();
		IptcDirectory iptc = directories.OfType<IptcDirectory>().FirstOrDefault();
		IXmpMeta xmp = directories.OfType<XmpDirectory>().FirstOrDefault()?.XmpMeta;

		if (ifd0 != null)
		{
			item.EXIF_CameraModel = ifd0.GetString(ExifDirectoryBase.TagModel)?.Trim() ?? string.Empty;
			if (ifd0.TryGetInt32(ExifDirectoryBase.TagOrientation, out int orientation))
				item.EXIF_Orientation = orientation;
			item.EXIF.SoftwareShotOn = ifd0.GetString(ExifDirectoryBase.TagSoftware)?.Trim() ?? string.Empty;
			item.Description = ifd0.GetString(ExifDirectoryBase.TagImageDescription)?.Trim() ?? string.Empty;
			if (ifd0.TryGetInt32(ExifDirectoryBase.TagRating, out int rating))
				item.Rating = Math.Clamp(rating, 0, 5);
		}
		if (subIfd != null && subIfd.TryGetInt32(ExifDirectoryBase.TagCustomRendered, out int customRendered))
			item.EXIF.CustomRendered = customRendered;
		item.EXIF_TimeDigitized = DateTaken(subIfd, ifd0, directories);

		if (iptc != null)
		{
			string[] keywords = iptc.GetStringArray(IptcDirectory.TagKeywords);
			if (keywords != null)
				item.IPTC_Keywords = keywords.Select(k => k.Trim()).Where(k => k.Length > 0).ToList();
			if (string.IsNullOrEmpty(item.Description))
				item.Description = iptc.GetString(IptcDirectory.TagCaption) ?? string.Empty;
			item.Caption = iptc.GetString(IptcDirectory.TagObjectName) ?? string.Empty;
			item.IPTC = new MetaData_IPTC
			{
				City = iptc.GetString(IptcDirectory.TagCity),
				ProvinceState = iptc.GetString(IptcDirectory.TagProvinceOrState),
				Country = iptc.GetString(IptcDirectory.TagCountryOrPrimaryLocationName),
				SubLocation = iptc.GetString(IptcDirectory.TagSubLocation),
				CountryCode = iptc.GetString(IptcDirectory.TagCountryOrPrimaryLocationCode)
			};
		}

		if (xmp != null)
		{
			XmlNodeCache.ReadGeneral(xmp, item);
			item.EXIF.SoftwareUsed = xmp.GetPropertyString(XmpConstants.NsXmp, "CreatorTool") ?? string.Empty;
			MetaData_IPTC place = new MetaData_IPTC
			{
				City = xmp.GetPropertyString(XmpConstants.NsPhotoshop, "City"),
				ProvinceState = xmp.GetPropertyString(XmpConstants.NsPhotoshop, "State"),
				Country = xmp.GetPropertyString(XmpConstants.NsPhotoshop, "Country"),
				SubLocation = xmp.GetPropertyString(XmpConstants.NsIptccore, "Location"),
				CountryCode = xmp.GetPropertyString(XmpConstants.NsIptccore, "CountryCode")
			};
			if (!place.IsEmpty())
				item.IPTC = place;
			item.Faces = XmlNodeCache.ReadRegions(xmp);
			item.Panorama = xmp.DoesPropertyExist(XmlNodeCache.NsGPano, "ProjectionType");
		}
		if (item.IPTC != null && item.IPTC.IsEmpty())
			item.IPTC = null;

		item.GPS = ReadGps(directories.OfType<GpsDirectory>().FirstOrDefault());
		ReadSize(item, directories, subIfd);
	}

	private static DateTime DateTaken(ExifSubIfdDirectory subIfd, ExifIfd0Directory ifd0, IReadOnlyList<Directory> directories)
	{
		if (subIfd != null && subIfd.TryGetDateTime(ExifDirectoryBase.TagDateTimeOriginal, out DateTime original))
			return original;
		if (subIfd != null && subIfd.TryGetDateTime(ExifDirectoryBase.TagDateTimeDigitized, out DateTime digitized))
			return digitized;
		if (ifd0 != null && ifd0.TryGetDateTime(ExifDirectoryBase.TagDateTime, out DateTime changed))
			return changed;
		QuickTimeMovieHeaderDirectory movie = directories.OfType<QuickTimeMovieHeaderDirectory>().FirstOrDefault();
		if (movie != null && movie.TryGetDateTime(QuickTimeMovieHeaderDirectory.TagCreated, out DateTime created))
			return created;
		return default;
	}

	private static MetaData_GPS ReadGps(GpsDirectory gps)
	{
		if (gps == null)
			return null;
		MetadataExtractor.Rational[] latitude = gps.GetRationalArray(GpsDirectory.TagLatitude);
		MetadataExtractor.Rational[] longitude = gps.GetRationalArray(GpsDirectory.TagLongitude);
		if (latitude == null || latitude.Length != 3 || longitude == null || longitude.Length != 3)
			return null;
		return new MetaData_GPS
		{
			Latitude = new GPSCoordinate { Degrees = latitude[0].ToDouble(), Minutes = latitude[1].ToDouble(), Seconds = latitude[2].ToDouble() },
			Longitude = new GPSCoordinate { Degrees = longitude[0].ToDouble(), Minutes = longitude[1].ToDouble(), Seconds = longitude[2].ToDouble() },
			LatitudeRef = gps.GetString(GpsDirectory.TagLatitudeRef)?.Trim() ?? "N",
			LongitudeRef = gps.GetString(GpsDirectory.TagLongitudeRef)?.Trim() ?? "E"
		};
	}

	private static void ReadSize(MetaData_GeneralItem item, IReadOnlyList<Directory> directories, ExifSubIfdDirectory subIfd)
	{
		int width = 0, height = 0;
		foreach (Directory d in directories)
		{
			(int w, int h) tags = d switch
			{
				JpegDirectory => (JpegDirectory.TagImageWidth, JpegDirectory.TagImageHeight),
				PngDirectory => (PngDirectory.TagImageWidth, PngDirectory.TagImageHeight),
				GifHeaderDirectory => (GifHeaderDirectory.TagImageWidth, GifHeaderDirectory.TagImageHeight),
				BmpHeaderDirectory => (BmpHeaderDirectory.TagImageWidth, BmpHeaderDirectory.TagImageHeight),
				QuickTimeTrackHeaderDirectory => (QuickTimeTrackHeaderDirectory.TagWidth, QuickTimeTrackHeaderDirectory.TagHeight),
				ExifIfd0Directory => (ExifDirectoryBase.TagImageWidth, ExifDirectoryBase.TagImageHeight),
				_ => (-1, -1)
			};
			if (tags.w >= 0 && d.TryGetInt32(tags.w, out width) && d.TryGetInt32(tags.h, out height) && width > 0 && height > 0)
				break;
			width = height = 0;
		}
		if (width == 0 && subIfd != null && subIfd.TryGetInt32(ExifDirectoryBase.TagExifImageWidth, out int ew) && subIfd.TryGetInt32(ExifDirectoryBase.TagExifImageHeight, out int eh))
		{
			width = ew;
			height = eh;
		}
		item.Width = width;
		item.Height = height;
	}

	/// <summary>
	/// The tags of the EXIF directories, with the code texts of ExifTagCollection for coded values.
	/// </summary>
	private static ExifTag[] ReadTags(IReadOnlyList<Directory> directories)
	{
		List<ExifTag> tags = new List<ExifTag>();
		foreach (ExifDirectoryBase directory in directories.OfType<ExifDirectoryBase>())
		{
			foreach (Tag tag in directory.Tags)
			{
				string value = tag.Description;
				if (ExifTagCollection.Descriptions.IsCoded(tag.Type) && directory.TryGetUInt16(tag.Type, out ushort code))
					value = ExifTagCollection.Descriptions.Get(tag.Type, code);
				tags.Add(new ExifTag(tag.Type, tag.Name.Replace(" ", string.Empty), tag.Name, value));
			}
		}
		ExifTag[] result = tags.ToArray();
		Relabel(result);
		return result;
	}

	/// <summary>Gives the tags the program's own labels (ExifTagTable), where that table is built.</summary>
	static partial void Relabel(ExifTag[] tags);
}
