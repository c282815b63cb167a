/*
 * Holds the Dublin Core metadata of an image as one typed slot per property, and each slot is read
 * and written through a plain get/set pair with no logic of its own. The class attribute names the
 * "dc" prefix. Every property attribute gives a PropertyId equal to the lowercase field name and
 * sets Category to External, but the class itself never reads these attributes. Namespace returns
 * the value kept in LNS.dc. No member depends on another, so properties may be set and read in any
 * order.
 */
using Calretec.Imaging.LinguaStore;

namespace Calretec.Imaging.Xmp.Schemas
{
    /// <summary>
    /// The "dc" here is a string literal kept apart from the LNS.dc member that Namespace returns,
    /// so editing one leaves the other as it was.
    /// </summary>
    [XmpAttribute(Namespace = "dc")]
    public class DublinCoreQueries : IXmpSchema
    {
        /// <summary>
        /// Contributors form an XMP Bag, an unordered array, so the order of entries carries no
        /// meaning. Like every field in this class, it starts at default(T), which is null if the
        /// type is a class. The empty constructor never assigns it, so a reader must allow for an
        /// unset value.
        /// </summary>
        private XmpBag<XmpText> contributor = default(XmpBag<XmpText>);

        /// <summary>
        /// A single text value rather than an array, so only one coverage entry can be held at a
        /// time.
        /// </summary>
        private XmpText coverage = default(XmpText);

        /// <summary>
        /// Creators form an XMP Seq, the ordered array, so entry order is meaningful. Each entry is
        /// a proper name rather than free text.
        /// </summary>
        private XmpSeq<XmpProperName> creator = default(XmpSeq<XmpProperName>);

        /// <summary>
        /// Dates also form an ordered Seq, so several dates can be kept in a set order.
        /// </summary>
        private XmpSeq<XmpDate> date = default(XmpSeq<XmpDate>);

        /// <summary>
        /// An XMP language alternative holds one value per language, the same shape used for rights
        /// and title.
        /// </summary>
        private XmpLangAlt description = default(XmpLangAlt);

        private XmpMIMEType format = default(XmpMIMEType);

        private XmpText identifier = default(XmpText);

        /// <summary>
        /// Languages are an unordered Bag of locale values, so duplicates and order are not managed
        /// here.
        /// </summary>
        private XmpBag<XmpLocale> language = default(XmpBag<XmpLocale>);

        private XmpProperName publisher = default(XmpProperName);

        private XmpBag<XmpText> relation = default(XmpBag<XmpText>);

        private XmpLangAlt rights = default(XmpLangAlt);

        private XmpText source = default(XmpText);

        private XmpBag<XmpText> subject = default(XmpBag<XmpText>);

        private XmpLangAlt title = default(XmpLangAlt);

        private XmpBag<XmpText> type = default(XmpBag<XmpText>);

        /// <summary>
        /// Assigns nothing, so a new instance has every property unset until its setter is called.
        /// </summary>
        public DublinCoreQueries()
        {
        }

        /// <summary>
        /// The PropertyId is written out as a string, so renaming the C# property leaves the
        /// declared id unchanged. The same holds for every property below.
        /// </summary>
        [XmpAttribute(Category = XmpCategory.External, PropertyId = "contributor")]
        public XmpBag<XmpText> Contributor
        {
            get
            {
                return contributor;
            }
            set
            {
                // Stores the value as given, with no null or format check. Every other setter in
                // this class behaves the same way.
                contributor = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "coverage")]
        public XmpText Coverage
        {
            get
            {
                return coverage;
            }
            set
            {
                coverage = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "creator")]
        public XmpSeq<XmpProperName> Creator
        {
            get
            {
                return creator;
            }
            set
            {
                creator = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "date")]
        public XmpSeq<XmpDate> Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "description")]
        public XmpLangAlt Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "format")]
        public XmpMIMEType Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "identifier")]
        public XmpText Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "language")]
        public XmpBag<XmpLocale> Language
        {
            get
            {
                return language;
            }
            set
            {
                language = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "publisher")]
        public XmpProperName Publisher
        {
            get
            {
                return publisher;
            }
            set
            {
                publisher = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "relation")]
        public XmpBag<XmpText> Relation
        {
            get
            {
                return relation;
            }
            set
            {
                relation = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "rights")]
        public XmpLangAlt Rights
        {
            get
            {
                return rights;
            }
            set
            {
                rights = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "source")]
        public XmpText Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "subject")]
        public XmpBag<XmpText> Subject
        {
            get
            {
                return subject;
            }
            set
            {
                subject = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "title")]
        public XmpLangAlt Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        [XmpAttribute(Category = XmpCategory.External, PropertyId = "type")]
        public XmpBag<XmpText> Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        /// <summary>
        /// Read-only and fixed for the class. The value comes from LNS, not from the attribute on
        /// the class.
        /// </summary>
        public string Namespace
        {
            get
            {
                return LNS.dc;
            }
        }
    }
}
