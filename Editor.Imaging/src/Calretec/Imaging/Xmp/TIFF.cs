/*
 * Fills a set of typed TIFF tag properties from WPF BitmapMetadata by reflection. Read first moves
 * into the "/app1" block when the given metadata is not already in the "tiff" format. It then
 * walks every query in that block, drops the query's leading character, and matches the rest first
 * to a property name and then to the PropertyId of a TiffAttribute on a property. Matched values
 * are assigned directly. A value with no matching property, or whose assignment throws, is kept in
 * a private dictionary under its original query. TiffAttribute, declared alongside, carries the
 * query text each property answers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Reflection;
using Calretec.Imaging.Xmp;

namespace Calretec.Imaging.Xmp
{
    // Represents the Tiff Information.
    public class TIFF
    {
        public TIFF()
        {

        }

        //Header tags are presented in the order encoutered in the TIFF file
        //See the TIFF 6.0 specification for particular details and allowable values.
        [Tiff(PropertyId = "{ushort=256}")]
        public uint? ImageWidth { get; set; }

        [Tiff(PropertyId = "{ushort=257}")]
        public uint? ImageLength { get; set; }

        [Tiff(PropertyId = "{ushort=258}")]
        public ushort[] BitsPerSample { get; set; }

        [Tiff(PropertyId = "{ushort=259}")]
        public ushort? Compression { get; set; }

        [Tiff(PropertyId = "{ushort=262}")]
        public ushort? PhotometricInterpretation { get; set; }

        [Tiff(PropertyId = "{ushort=274}")]
        public ushort? Orientation { get; set; }

        [Tiff(PropertyId = "{ushort=277}")]
        public ushort? SamplesPerPixel { get; set; }

        [Tiff(PropertyId = "{ushort=284}")]
        public ushort? PlanarConfiguration { get; set; }

        [Tiff(PropertyId = "{ushort=530}")]
        public XmpClosedChoiceOfSeqInteger YCbCrSubSampling { get; set; }

        [Tiff(PropertyId = "{ushort=531}")]
        public ushort? YCbCrPositioning { get; set; }

        [Tiff(PropertyId = "{ushort=282}")]
        public ulong? XResolution { get; set; }

        [Tiff(PropertyId = "{ushort=283}")]
        public ulong? YResolution { get; set; }

        [Tiff(PropertyId = "{ushort=296}")]
        public ushort? ResolutionUnit { get; set; }

        [Tiff(PropertyId = "{ushort=301}")]
        public XmpSeq<XmpInteger> TransferFunction { get; set; }

        [Tiff(PropertyId = "{ushort=318}")]
        public XmpSeq<XmpRational> WhitePoint { get; set; }

        [Tiff(PropertyId = "{ushort=319}")]
        public XmpSeq<XmpRational> PrimaryChromaticities { get; set; }

        [Tiff(PropertyId = "{ushort=529}")]
        public XmpSeq<XmpRational> YCbCrCoefficients { get; set; }

        [Tiff(PropertyId = "{ushort=532}")]
        public XmpSeq<XmpRational> ReferenceBlackWhite { get; set; }

        //Tags below are ASCII Tag Reference Elements. If present, they are expected
        //to not be NULL.
        [Tiff(PropertyId = "{ushort=306}")]
        public string DateTime { get; set; }

        [Tiff(PropertyId = "{ushort=270}")]
        public string ImageDescription { get; set; }

        [Tiff(PropertyId = "{ushort=271}")]
        public string Make { get; set; }

        [Tiff(PropertyId = "{ushort=272}")]
        public string Model { get; set; }

        [Tiff(PropertyId = "{ushort=305}")]
        public string Software { get; set; }

        [Tiff(PropertyId = "{ushort=315}")]
        public string Artist { get; set; }

        [Tiff(PropertyId = "{ushort=33432}")]
        public string Copyright { get; set; }

        [Tiff(PropertyId = "{ushort=700}")]
        public BitmapMetadata XMP { get; set; }

        [Tiff(PropertyId = "{ushort=33723}")]
        public BitmapMetadata IPTC { get; set; }

        [Tiff(PropertyId = "{ushort=34377}")]
        public BitmapMetadata PSIR { get; set; }

        [Tiff(PropertyId = "{ushort=34665}")]
        public BitmapMetadata Exif { get; set; }

        [Tiff(PropertyId = "{ushort=34853}")]
        public BitmapMetadata GPS { get; set; }

        #region Fields

        /// <summary>
        /// Holds every query Read could not assign, with its raw value and keyed by the full query
        /// string. Because Dictionary.Add rejects duplicate keys, a second Read on the same
        /// instance throws ArgumentException when an unassigned query repeats.
        /// </summary>
        private Dictionary<string, object> _unknownQueries = new Dictionary<string, object>();

        #endregion

        #region Methods

        /// <summary>
        /// Resolves a query text, given without its leading '/', to a property. An exact public
        /// property name wins; otherwise the first property whose TiffAttribute.PropertyId equals
        /// the text is returned, and null if there is neither. For example "{ushort=256}" matches
        /// no property name and falls through to ImageWidth through its attribute.
        /// </summary>
        private PropertyInfo GetPropertyInfo(string propertyId)
        {
            PropertyInfo property = GetType().GetProperty(propertyId);

            // if not property found, query in current properties if attribute has the same
            // PropertyId as query key
            if (property == null)
            {
                foreach (PropertyInfo currentProperty in GetType().GetProperties())
                {
                    TiffAttribute currentAttr = currentProperty.GetCustomAttributes(false).OfType<TiffAttribute>().FirstOrDefault();

                    if (currentAttr != null && currentAttr.PropertyId == propertyId)
                    {
                        property = currentProperty;
                        break;
                    }
                }
            }

            return property;
        }

        public void Read(BitmapMetadata metadata)
        {
            // Both the Format read and the "/app1" lookup can throw for unsupported metadata. An
            // exception, or a lookup result that is not BitmapMetadata, ends in the early return
            // below with no property changed.
            try
            {
                if (metadata.Format != "tiff")
                {
                    metadata = metadata.GetQuery(@"/app1") as BitmapMetadata;
                }
            }
            catch (Exception)
            {
                metadata = null;
            }

            if (metadata == null)
                return;

            // Enumerating BitmapMetadata yields its query strings, each starting with '/', which
            // is why Substring(1) is passed to the lookup.
            foreach (string q in metadata)
            {
                PropertyInfo property = GetPropertyInfo(q.Substring(1));
                Object value = metadata.GetQuery(q);

                if (property != null)
                {
                    try
                    {

                        // SetValue throws when the value's runtime type cannot be stored in the
                        // property. That case lands in the catch, so the value is kept as unknown
                        // instead of being lost.
                        property.SetValue(this, value, null);
                        continue;
                    }
                    catch (Exception ex)
                    {
                        _unknownQueries.Add(q, value);
                        continue;
                    }
                }
                _unknownQueries.Add(q, value);
            }
        }

        #endregion



    }

    /// <summary>
    /// Marks a property with the query text, such as "{ushort=256}", that GetPropertyInfo compares
    /// after the leading '/' is removed. A property can carry at most one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class TiffAttribute : Attribute
    {

        #region Constructors

        public TiffAttribute() { }

        #endregion

        #region Properties

        public string PropertyId { get; set; }

        #endregion
    }
}
