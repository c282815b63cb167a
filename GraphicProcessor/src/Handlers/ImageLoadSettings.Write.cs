using GraphicProcessor;
using System.Globalization;
using uCoreServices.FAL;
using XmpCore;

/// <summary>
/// Writes metadata fields into JPEG and TIFF files (TagLib#: EXIF and XMP, in place); other formats
/// keep them in their XMP sidecar.
/// </summary>
internal sealed partial class ImageLoadSettings
{
	/// <summary>Writes the star rating (0..5).</summary>
	internal static void WriteRating(string path, int rating) => Edit(path, (tag, xmp) => tag.Rating = (uint)Math.Clamp(rating, 0, 5));

	/// <summary>Writes description (dc:description, EXIF comment) and caption (dc:title).</summary>
	internal static void WriteDescriptionAndCaption(string path, string description, string caption) => Edit(path, (tag, xmp) =>
	{
		tag.Comment = string.IsNullOrEmpty(description) ? null : description;
		tag.Title = string.IsNullOrEmpty(caption) ? null : caption;
	});

	/// <summary>
	/// Writes the place (XMP photoshop:City/State/Country, Iptc4xmpCore:Location/CountryCode) and
	/// the GPS position (EXIF GPS): into the file for JPEG and TIFF, into the XMP sidecar (exif:GPS
	/// coordinates) for other formats; a null argument leaves its fields as they are.
	/// </summary>
	internal static void WriteIptcAndGps(string path, MetaData_IPTC iptc, MetaData_GPS gps)
	{
		bool hasPosition = gps != null && gps.Latitude != null && gps.Longitude != null;
		FileInfoExt fi = new FileInfoExt(path);
		if (!FaceFilterCache.IsJpegOrTiff(fi))
		{
			XmlNodeCache.UpdateSidecar(fi, xmp =>
			{
				if (iptc != null)
					SetPlace(xmp, iptc);
				if (hasPosition)
				{
					GPSDecimal position = gps.ToDecimal();
					xmp.SetProperty(XmpConstants.NsExif, "GPSLatitude", Coordinate(position.Latitude, "N", "S"));
					xmp.SetProperty(XmpConstants.NsExif, "GPSLongitude", Coordinate(position.Longitude, "E", "W"));
				}
			});
			return;
		}
		Edit(path, (tag, xmp) =>
		{
			if (iptc != null)
				SetPlace(xmp, iptc);
			if (hasPosition)
			{
				GPSDecimal position = gps.ToDecimal();
				tag.Latitude = (double)position.Latitude;
				tag.Longitude = (double)position.Longitude;
			}
		});
	}

	/// <summary>An XMP GPS coordinate, "DDD,MM.mmk" (degrees, decimal minutes, reference letter).</summary>
	private static string Coordinate(decimal value, string positive, string negative)
	{
		decimal degrees = decimal.Truncate(Math.Abs(value));
		return string.Format(CultureInfo.InvariantCulture, "{0},{1:0.######}{2}", degrees, (Math.Abs(value) - degrees) * 60m, value < 0 ? negative : positive);
	}

	private static void SetPlace(IXmpMeta xmp, MetaData_IPTC place)
	{
		SetOrDelete(xmp, XmpConstants.NsPhotoshop, "City", place.City);
		SetOrDelete(xmp, XmpConstants.NsPhotoshop, "State", place.ProvinceState);
		SetOrDelete(xmp, XmpConstants.NsPhotoshop, "Country", place.Country);
		SetOrDelete(xmp, XmpConstants.NsIptccore, "Location", place.SubLocation);
		SetOrDelete(xmp, XmpConstants.NsIptccore, "CountryCode", place.CountryCode);
	}

	private static void SetOrDelete(IXmpMeta xmp, string ns, string name, string value)
	{
		if (string.IsNullOrEmpty(value))
			xmp.DeleteProperty(ns, name);
		else
			xmp.SetProperty(ns, name, value);
	}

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
