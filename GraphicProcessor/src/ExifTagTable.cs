/*
 * Builds a lookup of known Exif tags keyed by their numeric tag id. The constructor fills the
 * table with one ExifTag per id. Each entry pairs the id with a field name and a description
 * string taken from the Tags alias, or the literal "Undefined" for the last two entries. Because
 * the class derives from Hashtable, callers look up entries with the inherited indexer or
 * ContainsKey and cast the returned object to ExifTag. A missing id yields null from the indexer
 * rather than an exception.
 */
using System.Collections;
using GraphicProcessor.Exif;
using Tags = uPhoto.TR.Tags;

/// <summary>
///     List of ExifTags
/// </summary>
internal sealed class ExifTagTable : Hashtable
{
	/// <summary>
	/// Every key is the decimal form of the hex id given to its ExifTag, for example 256 and
	/// 0x0100, so a tag read from a file can be found by its id alone. Keys are boxed int values
	/// and Hashtable compares them with Equals, so a lookup with a ushort or long of the same
	/// number does not match; convert to int first. Hashtable.Add throws ArgumentException on a
	/// repeated key, so adding a line whose id is already present makes the whole constructor fail.
	/// </summary>
	public ExifTagTable()
	{
		// Each table instance creates fresh ExifTag objects, but within one table they are shared
		// by every reader. Their Value starts null because this three-argument constructor leaves
		// it unset, and a change through the Value setter or SetDescription is seen by all later
		// lookups.
		Add(256, new ExifTag(0x0100, "ImageWidth", Tags.ImageWidth));
		Add(257, new ExifTag(0x0101, "ImageHeight", Tags.ImageHeight));
		Add(273, new ExifTag(0x0111, "StripOffsets", Tags.StripOffsets));
		Add(278, new ExifTag(0x0116, "RowsPerStrip", Tags.RowsPerStrip));
		Add(279, new ExifTag(0x0117, "StripByteCounts", Tags.StripByteCounts));
		Add(40962, new ExifTag(0xA002, "PixelXDimension", Tags.PixelXDimension));
		Add(40963, new ExifTag(0xA003, "PixelYDimension", Tags.PixelYDimension));
		Add(258, new ExifTag(0x0102, "BitsPerSample", Tags.BitsPerSample));
		Add(259, new ExifTag(0x0103, "Compression", Tags.Compression));
		// Field names are not always the full tag name: 0x0106 is stored as "PhotometricInterp"
		// and 0xA210 as "FocalPlaneResUnit", while their descriptions come from longer Tags
		// members, so code matching on FieldName must use these shortened spellings.
		Add(262, new ExifTag(0x0106, "PhotometricInterp", Tags.PhotometricInterpretation));
		Add(274, new ExifTag(0x0112, "Orientation", Tags.Orientation));
		Add(277, new ExifTag(0x0115, "SamplesPerPixel", Tags.SamplesPerPixel));
		Add(284, new ExifTag(0x011C, "PlanarConfiguration", Tags.PlanarConfiguration));
		Add(530, new ExifTag(0x0212, "YCbCrSubSampling", Tags.YCbCrSubSampling));
		Add(531, new ExifTag(0x0213, "YCbCrPositioning", Tags.YCbCrPositioning));
		Add(296, new ExifTag(0x0128, "ResolutionUnit", Tags.ResolutionUnit));
		Add(301, new ExifTag(0x012D, "TransferFunction", Tags.TransferFunction));
		Add(40961, new ExifTag(0xA001, "ColorSpace", Tags.ColorSpace));
		Add(34850, new ExifTag(0x8822, "ExposureProgram", Tags.ExposureProgram));
		Add(34855, new ExifTag(0x8827, "ISOSpeedRatings", Tags.ISOSpeedRatings));
		Add(37383, new ExifTag(0x9207, "MeteringMode", Tags.MeteringMode));
		Add(37384, new ExifTag(0x9208, "LightSource", Tags.LightSource));
		Add(37385, new ExifTag(0x9209, "Flash", Tags.Flash));
		Add(37396, new ExifTag(0x9214, "SubjectArea", Tags.SubjectArea));
		Add(41488, new ExifTag(0xA210, "FocalPlaneResUnit", Tags.FocalPlaneResolutionUnit));
		Add(41492, new ExifTag(0xA214, "SubjectLocation", Tags.SubjectLocation));
		Add(41495, new ExifTag(0xA217, "SensingMethod", Tags.SensingMethod));
		Add(41985, new ExifTag(0xA401, "CustomRendered", Tags.CustomRendered));
		Add(41986, new ExifTag(0xA402, "ExposureMode", Tags.ExposureMode));
		Add(41987, new ExifTag(0xA403, "WhiteBalance", Tags.WhiteBalance));
		Add(41989, new ExifTag(0xA405, "FocalLengthIn35mmFilm", Tags.FocalLengthIn35mmFilm));
		Add(41990, new ExifTag(0xA406, "SceneCaptureType", Tags.SceneCaptureType));
		Add(41992, new ExifTag(0xA408, "Contrast", Tags.Contrast));
		Add(41993, new ExifTag(0xA409, "Saturation", Tags.Saturation));
		Add(41994, new ExifTag(0xA40A, "Sharpness", Tags.Sharpness));
		Add(41996, new ExifTag(0xA40C, "SubjectDistanceRange", Tags.SubjectDistanceRange));
		Add(37377, new ExifTag(0x9201, "ShutterSpeedValue", Tags.ShutterSpeedValue));
		Add(37379, new ExifTag(0x9203, "BrightnessValue", Tags.BrightnessValue));
		Add(37380, new ExifTag(0x9204, "ExposureBiasValue", Tags.ExposureBiasValue));
		Add(513, new ExifTag(0x0201, "JPEGInterchangeFormat", Tags.JPEGInterchangeFormat));
		Add(514, new ExifTag(0x0202, "JPEGInterchangeFormatLength", Tags.JPEGInterchangeFormatLength));
		Add(282, new ExifTag(0x011A, "XResolution", Tags.XResolution));
		Add(283, new ExifTag(0x011B, "YResolution", Tags.YResolution));
		Add(318, new ExifTag(0x013E, "WhitePoint", Tags.WhitePoint));
		Add(319, new ExifTag(0x013F, "PrimaryChromaticities", Tags.PrimaryChromaticities));
		Add(529, new ExifTag(0x0211, "YCbCrCoefficients", Tags.YCbCrCoefficients));
		Add(532, new ExifTag(0x0214, "ReferenceBlackWhite", Tags.ReferenceBlackWhite));
		Add(37122, new ExifTag(0x9102, "CompressedBitsPerPixel", Tags.CompressedBitsPerPixel));
		Add(33434, new ExifTag(0x829A, "ExposureTime", Tags.ExposureTime));
		Add(33437, new ExifTag(0x829D, "FNumber", Tags.FNumber));
		Add(37378, new ExifTag(0x9202, "ApertureValue", Tags.ApertureValue));
		Add(37381, new ExifTag(0x9205, "MaxApertureValue", Tags.MaxApertureValue));
		Add(37382, new ExifTag(0x9206, "SubjectDistance", Tags.SubjectDistance));
		Add(37386, new ExifTag(0x920A, "FocalLength", Tags.FocalLength));
		Add(41483, new ExifTag(0xA20B, "FlashEnergy", Tags.FlashEnergy));
		Add(41486, new ExifTag(0xA20E, "FocalPlaneXResolution", Tags.FocalPlaneXResolution));
		Add(41487, new ExifTag(0xA20F, "FocalPlaneYResolution", Tags.FocalPlaneYResolution));
		Add(41493, new ExifTag(0xA215, "ExposureIndex", Tags.ExposureIndex));
		Add(41988, new ExifTag(0xA404, "DigitalZoomRatio", Tags.DigitalZoomRatio));
		Add(41991, new ExifTag(0xA407, "GainControl", Tags.GainControl));
		// The grouping of these lines has no effect on enumeration, since Hashtable does not keep
		// insertion order.
		Add(306, new ExifTag(0x0132, "DateTime", Tags.DateTime));
		Add(270, new ExifTag(0x010E, "ImageDescription", Tags.ImageDescription));
		Add(271, new ExifTag(0x010F, "Make", Tags.Make));
		Add(272, new ExifTag(0x0110, "Model", Tags.Model));
		Add(305, new ExifTag(0x0131, "Software", Tags.Software));
		Add(315, new ExifTag(0x013B, "Artist", Tags.Artist));
		Add(33432, new ExifTag(0x8298, "Copyright", Tags.Copyright));
		Add(40964, new ExifTag(0xA004, "RelatedSoundFile", Tags.RelatedSoundFile));
		Add(36867, new ExifTag(0x9003, "DateTimeOriginal", Tags.DateTimeOriginal));
		Add(36868, new ExifTag(0x9004, "DateTimeDigitized", Tags.DateTimeDigitized));
		Add(37520, new ExifTag(0x9290, "SubSecTime", Tags.SubSecTime));
		Add(37521, new ExifTag(0x9291, "SubSecTimeOriginal", Tags.SubSecTimeOriginal));
		Add(37522, new ExifTag(0x9292, "SubSecTimeDigitized", Tags.SubSecTimeDigitized));
		Add(42016, new ExifTag(0xA420, "ImageUniqueID", Tags.ImageUniqueID));
		Add(34852, new ExifTag(0x8824, "SpectralSensitivity", Tags.SpectralSensitivity));
		Add(34856, new ExifTag(0x8828, "OECF", Tags.OECF));
		Add(41484, new ExifTag(0xA20C, "SpatialFrequencyResponse", Tags.SpatialFrequencyResponse));
		Add(41728, new ExifTag(0xA300, "FileSource", Tags.FileSource));
		Add(41729, new ExifTag(0xA301, "SceneType", Tags.SceneType));
		Add(41730, new ExifTag(0xA302, "CFAPattern", Tags.CFAPattern));
		Add(41995, new ExifTag(0xA40B, "DeviceSettingDescription", Tags.DeviceSettingDescription));
		Add(36864, new ExifTag(0x9000, "ExifVersion", Tags.ExifVersion));
		Add(40960, new ExifTag(0xA000, "FlashpixVersion", Tags.FlashpixVersion));
		Add(37121, new ExifTag(0x9101, "ComponentsConfiguration", Tags.ComponentsConfiguration));
		Add(37500, new ExifTag(0x927C, "MakerNote", Tags.MakerNote));
		Add(37510, new ExifTag(0x9286, "UserComment", Tags.UserComment));
		Add(42035, new ExifTag(0xA433, "LensManufacturer", Tags.LensManufactor));
		Add(42036, new ExifTag(0xA434, "LensModel", Tags.LensModel));
		Add(18246, new ExifTag(0x4746, "Rating", Tags.Rating));
		// These two entries share the field name "Undefined" and use it as their description too,
		// so FieldName is not unique across the table; only the id key tells them apart.
		Add(744, new ExifTag(0x02E8, "Undefined", "Undefined"));
		Add(767, new ExifTag(0x02FF, "Undefined", "Undefined"));
	}
}
