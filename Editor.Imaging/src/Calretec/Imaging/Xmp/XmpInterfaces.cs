namespace Calretec.Imaging.Xmp
{
    /// <summary>
    /// A value that can be written into XMP metadata.
    /// </summary>
    public interface IXmpObject
    {
        /// <summary>
        /// The value in the form BitmapMetadata.SetQuery takes.
        /// </summary>
        object GetValue();
    }

    /// <summary>
    /// A structured XMP value (a set of fields in one namespace).
    /// </summary>
    public interface IXmpStructure : IXmpObject
    {
    }

    /// <summary>
    /// A schema: the properties of one XMP namespace.
    /// </summary>
    public interface IXmpSchema
    {
        /// <summary>
        /// The namespace URI, escaped as metadata queries write it.
        /// </summary>
        string Namespace { get; }
    }

    /// <summary>
    /// Where a property's value comes from (XMP specification property categories).
    /// </summary>
    public enum XmpCategory
    {
        Inherit,
        Internal,
        External,
        ExternalOrInternal,
    }

    /// <summary>
    /// The reference direction of a GPS coordinate.
    /// </summary>
    public enum GPSCoordinateK
    {
        N,
        S,
        E,
        W,
    }

    public partial class XmpStructure
    {
        // Container formats of BitmapMetadata for the XMP array types.
        public const string XMP_NAMESPACE_Bag = "xmpbag";
        public const string XMP_NAMESPACE_Seq = "xmpseq";
        public const string XMP_NAMESPACE_LangAlt = "xmpalt";
    }
}

namespace Calretec.Imaging.LinguaStore
{
    /// <summary>
    /// Namespace URIs of the XMP schemas, escaped as metadata queries write them.
    /// </summary>
    public static class LNS
    {
        public const string dc = @"http\://purl.org/dc/elements/1.1/";
        public const string exif = @"http\://ns.adobe.com/exif/1.0/";
        public const string Iptc4xmpCore = @"http\://iptc.org/std/Iptc4xmpCore/1.0/xmlns/";
    }
}
