using GraphicProcessor;
using uCoreServices.FAL;
using XmpCore;

/// <summary>
/// Writes metadata fields into JPEG and TIFF files (TagLib#: EXIF and XMP, in place); other formats
/// keep them in their XMP sidecar.
/// </summary>
internal sealed partial class ImageLoadSettings
{
	/// <summary>Writes the star rating (0..5).</summary>
	internal static void fq(string path, int rating) => Edit(path, (tag, xmp) => tag.Rating = (uint)Math.Clamp(rating, 0, 5));

	/// <summary>Writes description (dc:description, EXIF comment) and caption (dc:title).</summary>
	internal static void fq(string path, string description, string caption) => Edit(path, (tag, xmp) =>
	{
		tag.Comment = string.IsNullOrEmpty(description) ? null : description;
		tag.Title = string.IsNullOrEmpty(caption) ? null : caption;
	});

	/// <summary>
	/// Writes the place (XMP photoshop:City/State/Country, Iptc4xmpCore:Location/CountryCode) and
	/// the GPS position (EXIF GPS); a null argument leaves its fields as they are.
	/// </summary>
	internal static void fq(string path, MetaData_IPTC iptc, MetaData_GPS gps) => Edit(path, (tag, xmp) =>
	{
		if (iptc != null)
			SetPlace(xmp, iptc);
		if (gps != null && gps.Latitude != null && gps.Longitude != null)
		{
			GPSDecimal position = gps.ToDecimal();
			tag.Latitude = (double)position.Latitude;
			tag.Longitude = (double)position.Longitude;
		}
	});

	/// <summary>
	/// Removes the place fields (iptc) and the GPS position (gps): from the file for JPEG and TIFF,
	/// from the XMP sidecar for other formats.
	/// </summary>
	internal static void RemoveIptcAndGps(string path, bool iptc, bool gps)
	{
		FileInfoExt fi = new FileInfoExt(path);
		if (FaceFilterCache.IsJpegOrTiff(fi))
		{
			Edit(path, (tag, xmp) =>
			{
				if (iptc)
					SetPlace(xmp, new MetaData_IPTC());
				if (gps)
				{
					tag.Latitude = null;
					tag.Longitude = null;
					tag.Altitude = null;
				}
			});
			return;
		}
		XmlNodeCache.UpdateSidecar(fi, xmp =>
		{
			if (iptc)
			{
				xmp.DeleteProperty(XmpConstants.NsPhotoshop, "City");
				xmp.DeleteProperty(XmpConstants.NsPhotoshop, "State");
				xmp.DeleteProperty(XmpConstants.NsPhotoshop, "Country");
				xmp.DeleteProperty(XmpConstants.NsIptccore, "Location");
				xmp.DeleteProperty(XmpConstants.NsIptccore, "CountryCode");
			}
			if (gps)
			{
				xmp.DeleteProperty(XmpConstants.NsExif, "GPSLatitude");
				xmp.DeleteProperty(XmpConstants.NsExif, "GPSLongitude");
				xmp.DeleteProperty(XmpConstants.NsExif, "GPSAltitude");
			}
		});
	}

	private static void SetPlace(TagLib.Xmp.XmpTag xmp, MetaData_IPTC place)
	{
		xmp.SetTextNode(XmpConstants.NsPhotoshop, "City", Text(place.City));
		xmp.SetTextNode(XmpConstants.NsPhotoshop, "State", Text(place.ProvinceState));
		xmp.SetTextNode(XmpConstants.NsPhotoshop, "Country", Text(place.Country));
		xmp.SetTextNode(XmpConstants.NsIptccore, "Location", Text(place.SubLocation));
		xmp.SetTextNode(XmpConstants.NsIptccore, "CountryCode", Text(place.CountryCode));
	}

	private static string Text(string value) => string.IsNullOrEmpty(value) ? null : value;

	/// <summary>Opens the image file, lets change edit its tags and saves it.</summary>
	private static void Edit(string path, Action<TagLib.Image.CombinedImageTag, TagLib.Xmp.XmpTag> change)
	{
		using TagLib.File file = TagLib.File.Create(path);
		TagLib.Image.File image = (TagLib.Image.File)file;
		TagLib.Xmp.XmpTag xmp = (TagLib.Xmp.XmpTag)image.GetTag(TagLib.TagTypes.XMP, true);
		change(image.ImageTag, xmp);
		file.Save();
	}
}
