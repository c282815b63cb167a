/*
 * Holds the IPTC Core fields that XMP carries for an image, with one typed slot per property
 * behind plain get/set pairs that have no logic. The class attribute sets the "Iptc4xmpCore"
 * prefix and Category External once for the whole type, so no property repeats them. Two
 * properties carry a PropertyId because their C# names add a Legacy prefix. Namespace returns
 * LNS.Iptc4xmpCore.
 */
using Calretec.Imaging.LinguaStore;

namespace Calretec.Imaging.Xmp.Schemas
{
    /// <summary>
    /// Category External is set once here for the whole type, whereas the Dublin Core class sets it
    /// on each property.
    /// </summary>
    [XmpAttribute(Namespace = "Iptc4xmpCore", Category = XmpCategory.External)]
    public class Iptc4xmpCoreSchema : IXmpSchema
    {
        /// <summary>
        /// The creator's contact details, held as one structured value.
        /// </summary>
        private XmpContactInfoDetails creatorContactInfo = default(XmpContactInfoDetails);

        private XmpClosedChoiceOfText legacyCountryCode = default(XmpClosedChoiceOfText);

        private XmpText legacyLocation = default(XmpText);

        private XmpText intellectualGenre = default(XmpText);

        /// <summary>
        /// Scene and subject codes are unordered Bags whose entries each come from a fixed list of
        /// text choices.
        /// </summary>
        private XmpBag<XmpClosedChoiceOfText> scene = default(XmpBag<XmpClosedChoiceOfText>);

        private XmpBag<XmpClosedChoiceOfText> subjectCode = default(XmpBag<XmpClosedChoiceOfText>);

        /// <summary>
        /// Assigns nothing, so all six properties stay unset until they are set.
        /// </summary>
        public Iptc4xmpCoreSchema()
        {
        }

        public XmpContactInfoDetails CreatorContactInfo
        {
            get
            {
                return creatorContactInfo;
            }
            set
            {
                creatorContactInfo = value;
            }
        }

        /// <summary>
        /// The id "CountryCode" drops the Legacy prefix of the C# name, and renaming the property
        /// keeps that id unchanged.
        /// </summary>
        [XmpAttribute(PropertyId = "CountryCode")]
        public XmpClosedChoiceOfText LegacyCountryCode
        {
            get
            {
                return legacyCountryCode;
            }
            set
            {
                legacyCountryCode = value;
            }
        }

        /// <summary>
        /// Follows the same pattern: the declared id "Location" drops the Legacy prefix.
        /// </summary>
        [XmpAttribute(PropertyId = "Location")]
        public XmpText LegacyLocation
        {
            get
            {
                return legacyLocation;
            }
            set
            {
                legacyLocation = value;
            }
        }

        public XmpText IntellectualGenre
        {
            get
            {
                return intellectualGenre;
            }
            set
            {
                intellectualGenre = value;
            }
        }

        public XmpBag<XmpClosedChoiceOfText> Scene
        {
            get
            {
                return scene;
            }
            set
            {
                scene = value;
            }
        }

        public XmpBag<XmpClosedChoiceOfText> SubjectCode
        {
            get
            {
                return subjectCode;
            }
            set
            {
                subjectCode = value;
            }
        }

        /// <summary>
        /// Read-only; the value comes from LNS, not from the attribute on the class.
        /// </summary>
        public string Namespace
        {
            get
            {
                return LNS.Iptc4xmpCore;
            }
        }
    }
}
