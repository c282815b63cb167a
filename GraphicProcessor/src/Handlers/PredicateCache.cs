using GraphicProcessor;
using uCoreServices.FAL;

/// <summary>
/// Entry points of the metadata reads: the full read of an open file and the read of an XMP
/// sidecar.
/// </summary>
internal static class PredicateCache
{
	internal static void Read(GraphicCmd_ReadMetadata c) => new FaceFilterCache().Read(c);

	/// <summary>The fields of the file's XMP sidecar, or null when it has none.</summary>
	internal static MetaData_GeneralItem ReadSidecar(FileInfoExt fi) => XmlNodeCache.ReadSidecar(fi);
}
