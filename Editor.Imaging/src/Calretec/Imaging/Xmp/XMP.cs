/*
 * Maps XMP metadata between WPF BitmapMetadata and a fixed set of schema objects, one per
 * namespace, each created with the instance and exposed by a read-only property. Read finds an XMP
 * block inside several container formats and splits each query into namespace text and a key. It
 * picks the schema with GetSchemaFromNamespace and sets the matching schema property by
 * reflection, building the value through a constructor that takes either the nested BitmapMetadata
 * or a string. Save walks the same schemas through GetXmpSchemas and writes every non-null
 * IXmpObject property into a new metadata block, followed by the queries Read could not place.
 * SavePng renders the same properties as text instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calretec.Imaging.Xmp;
using Calretec.Imaging.Xmp.Schemas;
using System.Reflection;
using System.Windows.Media.Imaging;
using System.Timers;

namespace Calretec.Imaging.Xmp
{
    public class XMP
    {
        public XMP()
        {
            
        }

        public PhotoshopQueries photoshop
        {
            get { return _photoshop; }
        }

        public DublinCoreQueries dc
        {
            get { return _dc; }
        }

        public xmpSchema xmp
        {
            get { return _xmpSchema; }
        }

        public TiffQueries tiff
        {
            get { return _tiff; }
        }

        public EXIFQueries exif
        {
            get { return _exif; }
        }

        public plusSchema plus
        {
            get { return _plusSchema; }
        }

        public XMPRightsManagementSchema xmpRights
        {
            get { return _xmpRightsManagementSchema; }
        }

        public AuxSchema aux
        {
            get { return _auxSchema; }
        }

        public Iptc4xmpCoreSchema Iptc4xmpCore
        {
            get { return _iptc4xmpCoreSchema; }
        }

        public Iptc4xmpExtSchema Iptc4xmpExt
        {
            get { return _iptc4xmpExtSchema; }
        }

        #region Fields

        private Iptc4xmpExtSchema _iptc4xmpExtSchema = new Iptc4xmpExtSchema();
        private Iptc4xmpCoreSchema _iptc4xmpCoreSchema = new Iptc4xmpCoreSchema();
        private AuxSchema _auxSchema = new AuxSchema();
        private XMPRightsManagementSchema _xmpRightsManagementSchema = new XMPRightsManagementSchema();
        private EXIFQueries _exif = new EXIFQueries();
        private DublinCoreQueries _dc = new DublinCoreQueries();
        private PhotoshopQueries _photoshop = new PhotoshopQueries();
        private TiffQueries _tiff = new TiffQueries();
        private xmpSchema _xmpSchema = new xmpSchema();
        private plusSchema _plusSchema = new plusSchema();
        /// <summary>
        /// Queries whose namespace maps to a schema but whose key matches no property, with their
        /// raw values; Save writes them back unchanged. A repeated key throws from Add, and inside
        /// Read that exception is caught by the outer handler, which ends the loop.
        /// </summary>
        public Dictionary<string, object> _unknownQueries = new Dictionary<string, object>();
        
        #endregion

        #region Methods

        /// <summary>
        /// Collects, in reflection order, the values of this object's public properties that are
        /// IXmpSchema. The schema properties return fields set once at construction, so every call
        /// yields the same instances, and values Read stores through them are what Save reads back.
        /// </summary>
        private IEnumerable<IXmpSchema> GetXmpSchemas()
        {
            List<IXmpSchema> children = new List<IXmpSchema>();

            foreach (PropertyInfo p in GetType().GetProperties())
            {
                IXmpSchema xmpSchema = p.GetValue(this, null) as IXmpSchema;

                if (xmpSchema != null)
                {
                    children.Add(xmpSchema);
                }
            }
            return children;
        }

        private PropertyInfo GetPropertyInfo(string ns, string propertyId)
        {
            return GetType().GetProperty(ns);
        }

        /// <summary>
        /// Compares the namespace text with a chain of exact, case-sensitive URI strings and
        /// returns the schema of the first branch that matches. Unknown text returns null, which
        /// Read treats as a signal to skip the query.
        /// </summary>
        public IXmpSchema GetSchemaFromNamespace(string ns)
        {
            if (ns == @"http://ns.adobe.com/xap/1.0/")
            {
                return xmp;
            }
            else if (ns == @"http://ns.adobe.com/tiff/1.0/")
            {
                return tiff;
            }
            else if (ns == @"http://ns.adobe.com/exif/1.0/")
            {
                return exif;
            }
            else if (ns == @"http://purl.org/dc/elements/1.1/")
            {
                return dc;
            }
            else if (ns == @"http://ns.adobe.com/photoshop/1.0/")
            {
                return photoshop;
            }
            else if (ns == @"http://ns.adobe.com/xap/1.0/rights/")
            {
                return xmpRights;
            }
            else if (ns == @"http://ns.adobe.com/exif/1.0/aux/")
            {
                return aux;
            }
            else if (ns == @"http://iptc.org/std/Iptc4xmpCore/1.0/xmlns/")
            {
                return Iptc4xmpCore;
            }
            else if (ns == @"http://ns.useplus.org/ldf/xmp/1.0/" || ns == @"http://iptc.org/std/Iptc4xmpExt/2008-02-29/")
            {
                return Iptc4xmpExt;
            }
            else if (ns == @"http://ns.useplus.org/ldf/xmp/1.0/")
            {
                return plus;
            }

            return null;
        }


        /// <summary>
        /// Returns false when Format cannot be read or when no XMP-format block is reached, and
        /// true otherwise.
        /// </summary>
        public bool Read(BitmapMetadata metadata)
        {
            string format;
            try
            {
                format = metadata.Format;
            }
            catch(Exception)
            {
                return false;
            }

            // Metadata already in XMP format is used as it is.
            if (format == @"http://ns.adobe.com/xap/1.0/")
            {

            }
            else if (metadata.Format == @"text")  // png file ?
            {
                String queryText = metadata.GetQuery(@"/Text") as String;
                if (!String.IsNullOrEmpty(queryText))
                {
                    int xpacketIndex = queryText.IndexOf("<?xpacket begin");
                    if (xpacketIndex != -1)
                    {
                        int xpacketEndIndex = queryText.IndexOf("<?xpacket end=\"");
                        if (xpacketEndIndex != -1)
                        {
                            int keywordIndex;
                            String xmpContent = queryText.Substring(xpacketIndex, xpacketEndIndex - xpacketIndex + 12);
                            int endOfTableTag = xmpContent.IndexOf(@"<x:xmpmeta");
                            if (endOfTableTag != -1)
                            {
                                int endOfTag = xmpContent.IndexOf('>', endOfTableTag);
                                if (endOfTag != -1)
                                {
                                    keywordIndex = endOfTag + 1;
                                    int endOfKeywordTag = xmpContent.IndexOf(@"</x:xmpmeta>", keywordIndex);
                                    if (endOfKeywordTag != -1)
                                    {
                                        String keywordBody = xmpContent.Substring(keywordIndex, endOfKeywordTag - keywordIndex);
                                    }
                                }
                            }
                        }
                    }

                }
            }
            else if(metadata.Format == @"iptc")
            {
                // For IPTC-format metadata the XMP block is looked up at "/ifd/xmp". A missing or
                // non-metadata result becomes null, and Read then returns false.
                metadata = metadata.GetQuery(@"/ifd/xmp") as BitmapMetadata;
            }
            else if(metadata.Format == @"http://ns.adobe.com/tiff/1.0/")
            {
                // TIFF-namespace metadata is searched at "/app1" in the same way.
                metadata = metadata.GetQuery(@"/app1") as BitmapMetadata;
            }
            else
            {
                // Other containers: searches the keys from Extract for the first one that contains
                // "files/xmp" once lowercased, and moves into it. If no key is found, metadata
                // stays as it is and must itself be an XMP block to pass the check below.
                string key = metadata.Extract().Keys.FirstOrDefault(x => x.ToLower().IndexOf(@"files" + '/' + @"xmp") != -1);
                if (!string.IsNullOrEmpty(key))
                {
                    metadata = metadata.GetQuery(key) as BitmapMetadata;
                }
            }

            // Only an XMP-format block is read; every branch above exists to reach one.
            if (metadata != null && metadata.Format == @"http://ns.adobe.com/xap/1.0/")
            {
                try
                {
                    foreach (string q in metadata)
                    {
                        // Queries with no colon are skipped. For example "/a:b" gives namespace
                        // text "a", taken between the leading character and the first colon, and
                        // key "b".
                        int indexOfNSSeparator = q.IndexOf(':');
                        if (indexOfNSSeparator != -1)
                        {
                            String nsPrefix = q.Substring(1, indexOfNSSeparator - 1);
                            String key = q.Substring(indexOfNSSeparator + 1);
                            IXmpSchema currentSchema = GetSchemaFromNamespace(nsPrefix);

                            if (currentSchema != null)
                            {
                                // Tries an exact property name first, then the first property
                                // whose XmpAttribute.PropertyId equals the key.
                                PropertyInfo propertyInfo = currentSchema.GetType().GetProperty(key);
                                if (propertyInfo == null)
                                {
                                    // if not property found, query in current properties if attribute has the same XmpAttribute
                                    // as query key
                                    foreach (PropertyInfo currentProperty in currentSchema.GetType().GetProperties())
                                    {
                                        XmpAttribute currentAttr = currentProperty.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();

                                        if (currentAttr != null && currentAttr.PropertyId == key)
                                        {
                                            propertyInfo = currentProperty;
                                            break;
                                        }
                                    }
                                }

                                if (propertyInfo != null)
                                {
                                    object queryValue = metadata.GetQuery(q);
                                    // Nested structures such as bags and alternatives arrive as
                                    // BitmapMetadata and go to a constructor taking
                                    // BitmapMetadata, like those of XmpBag and XmpAlt. Plain
                                    // values arrive as strings and go to a string constructor,
                                    // like XmpBool's. Values of other types, or property types
                                    // without the needed constructor, leave the property
                                    // unchanged.
                                    if (queryValue is BitmapMetadata)
                                    {
                                        ConstructorInfo ctor = propertyInfo.PropertyType.GetConstructor(new System.Type[] { typeof(BitmapMetadata) });
                                        if (ctor != null)
                                        {
                                            object xmpItem = ctor.Invoke(new object[] { queryValue });
                                            if (xmpItem != null)
                                                propertyInfo.SetValue(currentSchema, xmpItem, null);
                                        }
                                    }
                                    else if (queryValue is String)
                                    {
                                        ConstructorInfo ctor = propertyInfo.PropertyType.GetConstructor(new System.Type[] { typeof(String) });
                                        if (ctor != null)
                                        {
                                            object xmpItem = ctor.Invoke(new object[] { queryValue });
                                            if (xmpItem != null)
                                                propertyInfo.SetValue(currentSchema, xmpItem, null);
                                        }
                                    }
                                }
                                else
                                {
                                    // Known namespace but unknown key: the value is kept so Save
                                    // can write it back.
                                    _unknownQueries.Add(q, metadata.GetQuery(q));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                // An exception inside the loop ends it early; properties set before it are kept
                // and Read still returns true.
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Builds a new block of the given container format. Each schema property's query is
        /// "xmpns:" + Namespace + id, where id is the XmpAttribute.PropertyId when it is non-empty
        /// and the property name otherwise; Namespace "N" with PropertyId "/p" gives "xmpns:N/p".
        /// Values come from IXmpObject.GetValue, so an empty bag or alternative passes null to
        /// SetQueryIfNotNull. Unknown queries from Read follow under their original keys.
        /// </summary>
        public BitmapMetadata Save(string containerName = "xmp")
        {
            BitmapMetadata xmpMetadata = new BitmapMetadata(containerName);

            foreach (IXmpSchema childXmpSchema in GetXmpSchemas())
            {
                string ns = string.Format("xmpns:{0}", childXmpSchema.Namespace);

                foreach (PropertyInfo p in childXmpSchema.GetType().GetProperties())
                {
                    IXmpObject wrappedValue = p.GetValue(childXmpSchema, null) as IXmpObject;
                    if (wrappedValue != null)
                    {
                        XmpAttribute attr = p.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                        string id = p.Name;
                        if (attr != null && !string.IsNullOrEmpty(attr.PropertyId))
                        {
                            id = attr.PropertyId;
                        }

                        xmpMetadata.SetQueryIfNotNull(ns + id, wrappedValue.GetValue());
                    }
                }
            }

            foreach(KeyValuePair<string, object> item in _unknownQueries)
            {
                xmpMetadata.SetQueryIfNotNull(item.Key, item.Value);
            }

            return xmpMetadata;
        }

        public string SavePng()
        {
            // Returns text rather than metadata: a fixed packet header and opening elements with a
            // constant BitsPerSample sequence, then one line per set schema property, then the
            // closing text.
            StringBuilder xmp = new StringBuilder("<?xpacket begin=\"ï»¿\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>");
            xmp.AppendLine();
            xmp.AppendLine("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\" xmlns:podd=\"http://ns.podd.aero/0.9\" xmlns:podh=\"http://ns.podh.aero/0.1\" xmlns:mediapodh=\"http://ns.mediapodh.aero/0.1\" xmlns:ot=\"http://www.opentrace.ovh/xmp/ns\">");
            xmp.AppendLine("<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">");
            xmp.AppendLine("<rdf:Description rdf:about=\"\">");
            xmp.AppendLine("<tiff:BitsPerSample rdf:parseType=\"Resource\">");
            xmp.AppendLine("<rdf:Seq>");
            xmp.AppendLine("<rdf:li>8</rdf:li>");
            xmp.AppendLine("<rdf:li>8</rdf:li>");
            xmp.AppendLine("<rdf:li>8</rdf:li>");
            xmp.AppendLine("</rdf:Seq>");
            xmp.AppendLine("</tiff:BitsPerSample>");
            xmp.AppendLine("</rdf:Description>");
            xmp.AppendLine("</rdf:RDF>");
            xmp.AppendLine("<?xpacket begin=\"ï»¿\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>");

            foreach (IXmpSchema childXmpSchema in GetXmpSchemas())
            {
                string ns = string.Format("xmpns:{0}", childXmpSchema.Namespace);

                foreach (PropertyInfo p in childXmpSchema.GetType().GetProperties())
                {
                    IXmpObject wrappedValue = p.GetValue(childXmpSchema, null) as IXmpObject;
                    if (wrappedValue != null)
                    {
                        XmpAttribute attr = p.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                        string id = p.Name;
                        if (attr != null && !string.IsNullOrEmpty(attr.PropertyId))
                        {
                            id = attr.PropertyId;
                        }
                        // Unlike Save, any leading '/' of id is removed and the value comes from
                        // ToString rather than GetValue. Namespace "N" with id "/p" and value v
                        // gives the line "xmpns:Np" = "v".
                        string queryName = ns + id.TrimStart('/');
                        xmp.AppendLine(string.Format("\"{0}\" = \"{1}\"", queryName, wrappedValue.ToString(), queryName));
                    }
                }
            }

            xmp.AppendLine("</x:xmpmeta>");
            xmp.AppendLine("<?xpacket begin=\"ï»¿\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>");
            xmp.AppendLine("<?xpacket end=\"");

            return xmp.ToString();
        }

        #endregion

    }
}
