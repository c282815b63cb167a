using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;
using Calretec.XmpMicrosoft;
using GraphicProcessor;
using uCoreServices.FAL;
using XmpCore;
using XmpCore.Options;

/// <summary>
/// XMP work: the XMP sidecar of a file (read and written with XmpCore, on any platform), the
/// general fields and face regions inside an XMP tree, and the People Tags of a JPEG (written
/// through the Windows codecs).
/// </summary>
internal static class XmlNodeCache
{
	internal const string NsMwgRs = "http://www.metadataworkinggroup.com/schemas/regions/";
	internal const string NsStArea = "http://ns.adobe.com/xmp/sType/Area#";
	internal const string NsStDim = "http://ns.adobe.com/xap/1.0/sType/Dimensions#";
	internal const string NsMP = "http://ns.microsoft.com/photo/1.2/";
	internal const string NsMPRI = "http://ns.microsoft.com/photo/1.2/t/RegionInfo#";
	internal const string NsMPReg = "http://ns.microsoft.com/photo/1.2/t/Region#";
	internal const string NsGPano = "http://ns.google.com/photos/1.0/panorama/";

	static XmlNodeCache()
	{
		IXmpSchemaRegistry registry = XmpMetaFactory.SchemaRegistry;
		registry.RegisterNamespace(NsMwgRs, "mwg-rs");
		registry.RegisterNamespace(NsStArea, "stArea");
		registry.RegisterNamespace(NsStDim, "stDim");
		registry.RegisterNamespace(NsMP, "MP");
		registry.RegisterNamespace(NsMPRI, "MPRI");
		registry.RegisterNamespace(NsMPReg, "MPReg");
		registry.RegisterNamespace(NsGPano, "GPano");
	}

	/// <summary>
	/// Writes the general fields of meta (when given) and the face regions (when given, sized to
	/// the frame size) into the XMP sidecar of the file, keeping what else the sidecar holds.
	/// </summary>
	internal static void WriteSidecar(FileInfoExt fi, MetaData_GeneralItem meta, List<MetaData_Face> faces, Size size)
	{
		UpdateSidecar(fi, xmp =>
		{
			if (meta != null)
				WriteGeneral(xmp, meta);
			if (faces != null)
				WriteRegions(xmp, faces, size);
		});
	}

	/// <summary>
	/// Writes the faces as the People Tags (Microsoft Photo regions) of a JPEG, through the
	/// Windows imaging codecs: in place when the file has room, else by a lossless re-save.
	/// </summary>
	internal static void WritePeopleTags(string path, List<MetaData_Face> faces)
	{
		MicrosoftImageRegionInfo info = new MicrosoftImageRegionInfo();
		foreach (MetaData_Face face in faces ?? new List<MetaData_Face>())
		{
			float left = face.Origin == FaceOrigin.UI ? face.X : face.X - face.W / 2f;
			float top = face.Origin == FaceOrigin.UI ? face.Y : face.Y - face.H / 2f;
			info.Regions.Add(new MicrosoftImageRegion
			{
				RectangleString = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}", left, top, face.W, face.H),
				PersonDisplayName = face.Name
			});
		}

		using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
		{
			BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
			InPlaceBitmapMetadataWriter inPlace = decoder.Frames[0].CreateInPlaceBitmapMetadataWriter();
			if (inPlace != null)
			{
				using (XmpMicrosoftProvider provider = new XmpMicrosoftProvider(inPlace))
					provider.RegionInfo = info;
				if (inPlace.TrySave())
					return;
			}
		}

		// No room in place: copy the frame (the JPEG encoder copies its data without decoding) with
		// new metadata padded for later edits, then replace the file.
		string temp = path + ".tmp";
		using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			BitmapDecoder decoder = BitmapDecoder.Create(input, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None);
			BitmapFrame frame = decoder.Frames[0];
			BitmapMetadata metadata = frame.Metadata == null ? new BitmapMetadata("jpg") : (BitmapMetadata)frame.Metadata.Clone();
			metadata.SetQuery("/app1/ifd/PaddingSchema:Padding", 4096u);
			metadata.SetQuery("/app1/ifd/exif/PaddingSchema:Padding", 4096u);
			metadata.SetQuery("/xmp/PaddingSchema:Padding", 4096u);
			using (XmpMicrosoftProvider provider = new XmpMicrosoftProvider(metadata))
				provider.RegionInfo = info;
			JpegBitmapEncoder encoder = new JpegBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(frame, frame.Thumbnail, metadata, frame.ColorContexts));
			using (FileStream output = new FileStream(temp, FileMode.Create, FileAccess.Write))
				encoder.Save(output);
		}
		File.Move(temp, path, true);
	}

	/// <summary>
	/// The general fields of an XMP sidecar, or null when the file has no sidecar.
	/// </summary>
	internal static MetaData_GeneralItem ReadSidecar(FileInfoExt fi)
	{
		FileInfoExt sidecar = FileInfoExt.GetXMPSidecar(fi);
		if (sidecar == null || !sidecar.Exists)
			return null;
		IXmpMeta xmp;
		using (FileStream stream = File.OpenRead(sidecar.FullName))
			xmp = XmpMetaFactory.Parse(stream);
		MetaData_GeneralItem item = new MetaData_GeneralItem();
		ReadGeneral(xmp, item);
		return item;
	}

	/// <summary>
	/// Loads the sidecar of the file (or starts an empty one), lets change edit it and writes it
	/// back.
	/// </summary>
	internal static void UpdateSidecar(FileInfoExt fi, Action<IXmpMeta> change)
	{
		FileInfoExt sidecar = FileInfoExt.GetXMPSidecar(fi);
		IXmpMeta xmp;
		if (sidecar.Exists)
		{
			using (FileStream stream = File.OpenRead(sidecar.FullName))
				xmp = XmpMetaFactory.Parse(stream);
		}
		else
			xmp = XmpMetaFactory.Create();
		change(xmp);
		File.WriteAllBytes(sidecar.FullName, XmpMetaFactory.SerializeToBuffer(xmp, new SerializeOptions { OmitPacketWrapper = true }));
	}

	/// <summary>
	/// Rating, title (caption), description and keywords of an XMP tree into item; fields the tree
	/// does not have are left as they are.
	/// </summary>
	internal static void ReadGeneral(IXmpMeta xmp, MetaData_GeneralItem item)
	{
		if (xmp.DoesPropertyExist(XmpConstants.NsXmp, "Rating") &&
		    double.TryParse(xmp.GetPropertyString(XmpConstants.NsXmp, "Rating"), NumberStyles.Float, CultureInfo.InvariantCulture, out double rating))
			item.Rating = Math.Clamp((int)rating, 0, 5);
		string title = xmp.GetLocalizedText(XmpConstants.NsDC, "title", null, XmpConstants.XDefault)?.Value;
		if (title != null)
			item.Caption = title;
		string description = xmp.GetLocalizedText(XmpConstants.NsDC, "description", null, XmpConstants.XDefault)?.Value;
		if (description != null)
			item.Description = description;
		int count = xmp.DoesPropertyExist(XmpConstants.NsDC, "subject") ? xmp.CountArrayItems(XmpConstants.NsDC, "subject") : 0;
		if (count > 0)
		{
			item.IPTC_Keywords = new List<string>();
			for (int i = 1; i <= count; i++)
				item.IPTC_Keywords.Add(xmp.GetArrayItem(XmpConstants.NsDC, "subject", i).Value);
		}
	}

	/// <summary>
	/// Writes rating, title (caption), description and keywords; an empty text or list removes the
	/// field.
	/// </summary>
	internal static void WriteGeneral(IXmpMeta xmp, MetaData_GeneralItem item)
	{
		xmp.SetPropertyInteger(XmpConstants.NsXmp, "Rating", item.Rating);
		SetAltText(xmp, XmpConstants.NsDC, "title", item.Caption);
		SetAltText(xmp, XmpConstants.NsDC, "description", item.Description);
		xmp.DeleteProperty(XmpConstants.NsDC, "subject");
		foreach (string keyword in item.IPTC_Keywords ?? new List<string>())
			xmp.AppendArrayItem(XmpConstants.NsDC, "subject", new PropertyOptions { IsArray = true }, keyword, null);
	}

	private static void SetAltText(IXmpMeta xmp, string ns, string name, string value)
	{
		xmp.DeleteProperty(ns, name);
		if (!string.IsNullOrEmpty(value))
			xmp.SetLocalizedText(ns, name, null, XmpConstants.XDefault, value);
	}

	/// <summary>
	/// The face regions of an XMP tree: the MWG region list (centre and size) or else the
	/// Microsoft Photo regions (top-left corner and size), as centre-based faces numbered from 1.
	/// </summary>
	internal static List<MetaData_Face> ReadRegions(IXmpMeta xmp)
	{
		List<MetaData_Face> faces = new List<MetaData_Face>();
		string list = XmpPathFactory.ComposeStructFieldPath(NsMwgRs, "RegionList");
		if (xmp.DoesStructFieldExist(NsMwgRs, "Regions", NsMwgRs, "RegionList"))
		{
			string listPath = "Regions" + list;
			int count = xmp.CountArrayItems(NsMwgRs, listPath);
			for (int i = 1; i <= count; i++)
			{
				string region = XmpPathFactory.ComposeArrayItemPath(listPath, i);
				string type = xmp.GetStructField(NsMwgRs, region, NsMwgRs, "Type")?.Value;
				if (type != null && type != "Face")
					continue;
				string area = region + XmpPathFactory.ComposeStructFieldPath(NsMwgRs, "Area");
				faces.Add(new MetaData_Face
				{
					X = Number(xmp.GetStructField(NsMwgRs, area, NsStArea, "x")?.Value),
					Y = Number(xmp.GetStructField(NsMwgRs, area, NsStArea, "y")?.Value),
					W = Number(xmp.GetStructField(NsMwgRs, area, NsStArea, "w")?.Value),
					H = Number(xmp.GetStructField(NsMwgRs, area, NsStArea, "h")?.Value),
					Name = xmp.GetStructField(NsMwgRs, region, NsMwgRs, "Name")?.Value,
					Origin = FaceOrigin.Unknown,
					FaceType = FaceType.Person,
					State = FaceState.Unrecognized,
					Id = faces.Count + 1
				});
			}
		}
		else if (xmp.DoesStructFieldExist(NsMP, "RegionInfo", NsMPRI, "Regions"))
		{
			string listPath = "RegionInfo" + XmpPathFactory.ComposeStructFieldPath(NsMPRI, "Regions");
			int count = xmp.CountArrayItems(NsMP, listPath);
			for (int i = 1; i <= count; i++)
			{
				string region = XmpPathFactory.ComposeArrayItemPath(listPath, i);
				string[] parts = (xmp.GetStructField(NsMP, region, NsMPReg, "Rectangle")?.Value ?? string.Empty).Split(',');
				if (parts.Length != 4)
					continue;
				float w = Number(parts[2]), h = Number(parts[3]);
				faces.Add(new MetaData_Face
				{
					X = Number(parts[0]) + w / 2f,
					Y = Number(parts[1]) + h / 2f,
					W = w,
					H = h,
					Name = xmp.GetStructField(NsMP, region, NsMPReg, "PersonDisplayName")?.Value,
					Origin = FaceOrigin.Unknown,
					FaceType = FaceType.Person,
					State = FaceState.Unrecognized,
					Id = faces.Count + 1
				});
			}
		}
		return faces;
	}

	/// <summary>
	/// Replaces the MWG region list with the faces (centre-based, normalised), applied to a
	/// picture of the given size.
	/// </summary>
	internal static void WriteRegions(IXmpMeta xmp, List<MetaData_Face> faces, Size size)
	{
		xmp.DeleteProperty(NsMwgRs, "Regions");
		if (faces.Count == 0)
			return;
		string dims = "Regions" + XmpPathFactory.ComposeStructFieldPath(NsMwgRs, "AppliedToDimensions");
		xmp.SetStructField(NsMwgRs, dims, NsStDim, "w", size.Width.ToString(CultureInfo.InvariantCulture));
		xmp.SetStructField(NsMwgRs, dims, NsStDim, "h", size.Height.ToString(CultureInfo.InvariantCulture));
		xmp.SetStructField(NsMwgRs, dims, NsStDim, "unit", "pixel");
		string listPath = "Regions" + XmpPathFactory.ComposeStructFieldPath(NsMwgRs, "RegionList");
		int index = 0;
		foreach (MetaData_Face face in faces)
		{
			index++;
			xmp.AppendArrayItem(NsMwgRs, listPath, new PropertyOptions { IsArray = true }, null, new PropertyOptions { IsStruct = true });
			string region = XmpPathFactory.ComposeArrayItemPath(listPath, index);
			float x = face.Origin == FaceOrigin.UI ? face.X + face.W / 2f : face.X;
			float y = face.Origin == FaceOrigin.UI ? face.Y + face.H / 2f : face.Y;
			string area = region + XmpPathFactory.ComposeStructFieldPath(NsMwgRs, "Area");
			xmp.SetStructField(NsMwgRs, area, NsStArea, "x", x.ToString(CultureInfo.InvariantCulture));
			xmp.SetStructField(NsMwgRs, area, NsStArea, "y", y.ToString(CultureInfo.InvariantCulture));
			xmp.SetStructField(NsMwgRs, area, NsStArea, "w", face.W.ToString(CultureInfo.InvariantCulture));
			xmp.SetStructField(NsMwgRs, area, NsStArea, "h", face.H.ToString(CultureInfo.InvariantCulture));
			xmp.SetStructField(NsMwgRs, area, NsStArea, "unit", "normalized");
			xmp.SetStructField(NsMwgRs, region, NsMwgRs, "Type", "Face");
			if (!string.IsNullOrEmpty(face.Name))
				xmp.SetStructField(NsMwgRs, region, NsMwgRs, "Name", face.Name);
		}
	}

	private static float Number(string text) =>
		float.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : 0f;
}
