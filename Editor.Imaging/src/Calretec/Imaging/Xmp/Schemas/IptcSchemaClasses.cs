/*
 * Declares typed holders for XMP metadata: small structures that derive from XmpStructure, and two
 * schemas that implement IXmpSchema, all plain get/set wrappers over private fields. Each
 * structure has a parameterless constructor that leaves its properties at their default values,
 * and a BitmapMetadata constructor that hands the metadata to the base class.
 * XmpRegistryEntryDetails passes the metadata to InitFromMetadata itself. The plusSchema
 * properties hold several of these structures in ordered sequences, beside scalar text, URL, date
 * and language-alternative values. Each class carries a short prefix or a namespace string through
 * XmpAttribute, and each schema also returns a full namespace URI from its Namespace property.
 */
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Xmp.Schemas
{
    /// <summary>
    /// Pairs a proper name with a text identifier under the "plus" prefix, the same prefix as
    /// plusSchema, whose ImageCreator property holds an ordered sequence of these.
    /// </summary>
    [XmpAttribute(Namespace = "plus")]
    public class XmpImageCreatorDetail : XmpStructure
    {
        /// <summary>
        /// Leaves both properties at their default values, so a caller can build the structure by
        /// hand and fill it through the setters.
        /// </summary>
        public XmpImageCreatorDetail()
        {
        }

        /// <summary>
        /// Reading from the metadata is left to the XmpStructure base constructor; this class adds
        /// no steps of its own after the base call.
        /// </summary>
        public XmpImageCreatorDetail(BitmapMetadata metadata)
            : base(metadata)
        { }

        private XmpProperName _ImageCreatorName;
        public XmpProperName ImageCreatorName { get { return _ImageCreatorName; } set { _ImageCreatorName = value; } }

        private XmpText _ImageCreatorID;
        public XmpText ImageCreatorID { get { return _ImageCreatorID; } set { _ImageCreatorID = value; } }
    }

    /// <summary>
    /// Has the same name-plus-ID shape as the creator detail and appears in plusSchema as the
    /// ImageSupplier sequence.
    /// </summary>
    [XmpAttribute(Namespace = "plus")]
    public class XmpImageSupplierDetail : XmpStructure
    {
        public XmpImageSupplierDetail()
        {
        }

        /// <summary>
        /// As with the other structures, the metadata goes straight to the base constructor with
        /// nothing added here.
        /// </summary>
        public XmpImageSupplierDetail(BitmapMetadata metadata)
            : base(metadata)
        { }

        private XmpProperName _ImageSupplierName;
        public XmpProperName ImageSupplierName { get { return _ImageSupplierName; } set { _ImageSupplierName = value; } }

        private XmpText _ImageSupplierID;
        public XmpText ImageSupplierID { get { return _ImageSupplierID; } set { _ImageSupplierID = value; } }
    }

    /// <summary>
    /// Tagged with the "photoshop" prefix rather than "plus", and none of the schema classes in
    /// this file refer to it.
    /// </summary>
    [XmpAttribute(Namespace = "photoshop")]
    public class XmpLayer : XmpStructure
    {
        public XmpLayer()
        {
        }

        public XmpLayer(BitmapMetadata metadata)
            : base(metadata)
        { }

        /// <summary>
        /// Both values are plain XmpText; neither is a proper-name or language-alternative type.
        /// </summary>
        private XmpText _LayerName;
        public XmpText LayerName { get { return _LayerName; } set { _LayerName = value; } }

        private XmpText _LayerText;
        public XmpText LayerText { get { return _LayerText; } set { _LayerText = value; } }
    }

    /// <summary>
    /// Appears in plusSchema as the ordered Licensee sequence; its name uses XmpProperName while
    /// its ID stays plain text.
    /// </summary>
    [XmpAttribute(Namespace = "plus")]
    public class XmpLicenseeDetail : XmpStructure
    {
        public XmpLicenseeDetail()
        {
        }

        public XmpLicenseeDetail(BitmapMetadata metadata)
            : base(metadata)
        { }

        private XmpProperName _LicenseeName;
        public XmpProperName LicenseeName { get { return _LicenseeName; } set { _LicenseeName = value; } }

        private XmpText _LicenseeID;
        public XmpText LicenseeID { get { return _LicenseeID; } set { _LicenseeID = value; } }
    }

    /// <summary>
    /// Holds fourteen licensor properties: name, ID, postal address parts, two telephone slots,
    /// email and web address.
    /// </summary>
    [XmpAttribute(Namespace = "plus")]
    public class XmpLicensorDetail : XmpStructure
    {
        public XmpLicensorDetail()
        {
        }

        public XmpLicensorDetail(BitmapMetadata metadata)
            : base(metadata)
        { }

        private XmpProperName _LicensorName;
        public XmpProperName LicensorName { get { return _LicensorName; } set { _LicensorName = value; } }

        private XmpText _LicensorID;
        public XmpText LicensorID { get { return _LicensorID; } set { _LicensorID = value; } }

        /// <summary>
        /// The address is split across separate text fields, so a full postal address has to be put
        /// together from several properties.
        /// </summary>
        private XmpText _LicensorAddress;
        public XmpText LicensorAddress { get { return _LicensorAddress; } set { _LicensorAddress = value; } }

        private XmpText _LicensorAddressDetail;
        public XmpText LicensorAddressDetail { get { return _LicensorAddressDetail; } set { _LicensorAddressDetail = value; } }

        private XmpText _LicensorCity;
        public XmpText LicensorCity { get { return _LicensorCity; } set { _LicensorCity = value; } }

        private XmpText _LicensorRegion;
        public XmpText LicensorRegion { get { return _LicensorRegion; } set { _LicensorRegion = value; } }

        private XmpText _LicensorPostalCode;
        public XmpText LicensorPostalCode { get { return _LicensorPostalCode; } set { _LicensorPostalCode = value; } }

        private XmpText _LicensorCountry;
        public XmpText LicensorCountry { get { return _LicensorCountry; } set { _LicensorCountry = value; } }

        /// <summary>
        /// Each telephone number is paired with a type by its numeric suffix: Type1 belongs with
        /// Telephone1 and Type2 with Telephone2. The type is an XmpUrl while the number is XmpText.
        /// </summary>
        private XmpUrl _LicensorTelephoneType1;
        public XmpUrl LicensorTelephoneType1 { get { return _LicensorTelephoneType1; } set { _LicensorTelephoneType1 = value; } }

        private XmpText _LicensorTelephone1;
        public XmpText LicensorTelephone1 { get { return _LicensorTelephone1; } set { _LicensorTelephone1 = value; } }

        private XmpUrl _LicensorTelephoneType2;
        public XmpUrl LicensorTelephoneType2 { get { return _LicensorTelephoneType2; } set { _LicensorTelephoneType2 = value; } }

        private XmpText _LicensorTelephone2;
        public XmpText LicensorTelephone2 { get { return _LicensorTelephone2; } set { _LicensorTelephone2 = value; } }

        private XmpText _LicensorEmail;
        public XmpText LicensorEmail { get { return _LicensorEmail; } set { _LicensorEmail = value; } }

        /// <summary>
        /// The web address uses XmpUrl, unlike the email, which is plain text.
        /// </summary>
        private XmpUrl _LicensorURL;
        public XmpUrl LicensorURL { get { return _LicensorURL; } set { _LicensorURL = value; } }
    }

    /// <summary>
    /// Because the literal is verbatim, the backslashes before each colon and slash stay in the
    /// namespace value as characters, so any code that reads this attribute receives the escaped
    /// form.
    /// </summary>
    [XmpAttribute(Namespace = @"http\:\/\/iptc.org\/std\/Iptc4xmpExt\/2008-02-29\/")]
    public class XmpLocationDetails : XmpStructure
    {
        public XmpLocationDetails()
        {
        }

        public XmpLocationDetails(BitmapMetadata metadata)
            : base(metadata)
        { }

        /// <summary>
        /// All six location parts are independent text values, ordered here from the widest area to
        /// the narrowest, and none of them is required by this class.
        /// </summary>
        private XmpText _WorldRegion;
        public XmpText WorldRegion { get { return _WorldRegion; } set { _WorldRegion = value; } }

        private XmpText _CountryCode;
        public XmpText CountryCode { get { return _CountryCode; } set { _CountryCode = value; } }

        private XmpText _CountryName;
        public XmpText CountryName { get { return _CountryName; } set { _CountryName = value; } }

        private XmpText _ProvinceState;
        public XmpText ProvinceState { get { return _ProvinceState; } set { _ProvinceState = value; } }

        private XmpText _City;
        public XmpText City { get { return _City; } set { _City = value; } }

        private XmpText _Sublocation;
        public XmpText Sublocation { get { return _Sublocation; } set { _Sublocation = value; } }
    }

    /// <summary>
    /// Uses the same escaped namespace string as XmpLocationDetails.
    /// </summary>
    [XmpAttribute(Namespace = @"http\:\/\/iptc.org\/std\/Iptc4xmpExt\/2008-02-29\/")]
    public class XmpRegistryEntryDetails : XmpStructure
    {
        public XmpRegistryEntryDetails()
        {
        }

        /// <summary>
        /// Unlike its sibling structures, this constructor does not chain to the
        /// XmpStructure(BitmapMetadata) base constructor. It calls InitFromMetadata itself with the
        /// class namespace, the one CreateStruct writes the fields under.
        /// </summary>
        public XmpRegistryEntryDetails(BitmapMetadata metadata) 
        { 
            // No base initializer is named, so the parameterless XmpStructure constructor runs
            // first and InitFromMetadata runs afterwards in this body.
            this.InitFromMetadata(metadata, GetNamespace());
        }

        private XmpText _RegItemId;
        public XmpText RegItemId { get { return _RegItemId; } set { _RegItemId = value; } }

        private XmpText _RegOrgId;
        public XmpText RegOrgId { get { return _RegOrgId; } set { _RegOrgId = value; } }
    }

    /// <summary>
    /// Unlike the structures, this schema sets a Category of External as well as the "plus" prefix,
    /// and it implements IXmpSchema rather than deriving from XmpStructure.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.External, Namespace = "plus")]
    public class plusSchema : IXmpSchema
    {
        public plusSchema()
        {
        }

        private XmpText _Version;
        public XmpText Version { get { return _Version; } set { _Version = value; } }

        /// <summary>
        /// The XmpSeq wrappers stand for ordered XMP arrays, so the position of each licensee, end
        /// user or licensor entry is kept.
        /// </summary>
        private XmpSeq<XmpLicenseeDetail> _Licensee;
        public XmpSeq<XmpLicenseeDetail> Licensee { get { return _Licensee; } set { _Licensee = value; } }

        private XmpSeq<XmpEndUserDetail> _EndUser;
        public XmpSeq<XmpEndUserDetail> EndUser { get { return _EndUser; } set { _EndUser = value; } }

        private XmpSeq<XmpLicensorDetail> _Licensor;
        public XmpSeq<XmpLicensorDetail> Licensor { get { return _Licensor; } set { _Licensor = value; } }

        /// <summary>
        /// XmpLangAlt holds one text in several languages, as in an XMP language-alternative array.
        /// </summary>
        private XmpLangAlt _LicensorNotes;
        public XmpLangAlt LicensorNotes { get { return _LicensorNotes; } set { _LicensorNotes = value; } }

        private XmpText _MediaSummaryCode;
        public XmpText MediaSummaryCode { get { return _MediaSummaryCode; } set { _MediaSummaryCode = value; } }

        /// <summary>
        /// Start and end of the licence are two separate XmpDate values.
        /// </summary>
        private XmpDate _LicenseStartDate;
        public XmpDate LicenseStartDate { get { return _LicenseStartDate; } set { _LicenseStartDate = value; } }

        private XmpDate _LicenseEndDate;
        public XmpDate LicenseEndDate { get { return _LicenseEndDate; } set { _LicenseEndDate = value; } }

        private XmpLangAlt _MediaConstraints;
        public XmpLangAlt MediaConstraints { get { return _MediaConstraints; } set { _MediaConstraints = value; } }

        private XmpLangAlt _RegionConstraints;
        public XmpLangAlt RegionConstraints { get { return _RegionConstraints; } set { _RegionConstraints = value; } }

        private XmpLangAlt _ProductOrServiceConstraints;
        public XmpLangAlt ProductOrServiceConstraints { get { return _ProductOrServiceConstraints; } set { _ProductOrServiceConstraints = value; } }

        /// <summary>
        /// XmpBag stands for an unordered XMP array; each constraint entry here is a URL-typed
        /// value rather than free text.
        /// </summary>
        private XmpBag<XmpUrl> _ImageFileConstraints;
        public XmpBag<XmpUrl> ImageFileConstraints { get { return _ImageFileConstraints; } set { _ImageFileConstraints = value; } }

        private XmpBag<XmpUrl> _ImageAlterationConstraints;
        public XmpBag<XmpUrl> ImageAlterationConstraints { get { return _ImageAlterationConstraints; } set { _ImageAlterationConstraints = value; } }

        /// <summary>
        /// Duplication, model-release and property-release status are single XmpUrl values, while
        /// the release IDs next to them are bags of text.
        /// </summary>
        private XmpUrl _ImageDuplicationConstraints;
        public XmpUrl ImageDuplicationConstraints { get { return _ImageDuplicationConstraints; } set { _ImageDuplicationConstraints = value; } }

        private XmpUrl _ModelReleaseStatus;
        public XmpUrl ModelReleaseStatus { get { return _ModelReleaseStatus; } set { _ModelReleaseStatus = value; } }

        private XmpBag<XmpText> _ModelReleaseID;
        public XmpBag<XmpText> ModelReleaseID { get { return _ModelReleaseID; } set { _ModelReleaseID = value; } }

        private XmpUrl _MinorModelAgeDisclosure;
        public XmpUrl MinorModelAgeDisclosure { get { return _MinorModelAgeDisclosure; } set { _MinorModelAgeDisclosure = value; } }

        private XmpUrl _PropertyReleaseStatus;
        public XmpUrl PropertyReleaseStatus { get { return _PropertyReleaseStatus; } set { _PropertyReleaseStatus = value; } }

        private XmpBag<XmpText> _PropertyReleaseID;
        public XmpBag<XmpText> PropertyReleaseID { get { return _PropertyReleaseID; } set { _PropertyReleaseID = value; } }

        private XmpLangAlt _OtherConstraints;
        public XmpLangAlt OtherConstraints { get { return _OtherConstraints; } set { _OtherConstraints = value; } }

        private XmpUrl _CreditLineRequired;
        public XmpUrl CreditLineRequired { get { return _CreditLineRequired; } set { _CreditLineRequired = value; } }

        private XmpUrl _AdultContentWarning;
        public XmpUrl AdultContentWarning { get { return _AdultContentWarning; } set { _AdultContentWarning = value; } }

        private XmpLangAlt _OtherLicenseRequirements;
        public XmpLangAlt OtherLicenseRequirements { get { return _OtherLicenseRequirements; } set { _OtherLicenseRequirements = value; } }

        private XmpLangAlt _TermsAndConditionsText;
        public XmpLangAlt TermsAndConditionsText { get { return _TermsAndConditionsText; } set { _TermsAndConditionsText = value; } }

        private XmpUrl _TermsAndConditionsXmpUrl;
        public XmpUrl TermsAndConditionsXmpUrl { get { return _TermsAndConditionsXmpUrl; } set { _TermsAndConditionsXmpUrl = value; } }

        private XmpLangAlt _OtherConditions;
        public XmpLangAlt OtherConditions { get { return _OtherConditions; } set { _OtherConditions = value; } }

        private XmpUrl _ImageType;
        public XmpUrl ImageType { get { return _ImageType; } set { _ImageType = value; } }

        private XmpText _LicensorImageID;
        public XmpText LicensorImageID { get { return _LicensorImageID; } set { _LicensorImageID = value; } }

        private XmpText _FileNameAsDelivered;
        public XmpText FileNameAsDelivered { get { return _FileNameAsDelivered; } set { _FileNameAsDelivered = value; } }

        private XmpUrl _ImageFileFormatAsDelivered;
        public XmpUrl ImageFileFormatAsDelivered { get { return _ImageFileFormatAsDelivered; } set { _ImageFileFormatAsDelivered = value; } }

        private XmpUrl _ImageFileSizeAsDelivered;
        public XmpUrl ImageFileSizeAsDelivered { get { return _ImageFileSizeAsDelivered; } set { _ImageFileSizeAsDelivered = value; } }

        private XmpUrl _CopyrightStatus;
        public XmpUrl CopyrightStatus { get { return _CopyrightStatus; } set { _CopyrightStatus = value; } }

        private XmpText _CopyrightRegistrationNumber;
        public XmpText CopyrightRegistrationNumber { get { return _CopyrightRegistrationNumber; } set { _CopyrightRegistrationNumber = value; } }

        private XmpDate _FirstPublicationDate;
        public XmpDate FirstPublicationDate { get { return _FirstPublicationDate; } set { _FirstPublicationDate = value; } }

        private XmpSeq<XmpCopyrightOwnerDetail> _CopyrightOwner;
        public XmpSeq<XmpCopyrightOwnerDetail> CopyrightOwner { get { return _CopyrightOwner; } set { _CopyrightOwner = value; } }

        private XmpText _CopyrightOwnerImageID;
        public XmpText CopyrightOwnerImageID { get { return _CopyrightOwnerImageID; } set { _CopyrightOwnerImageID = value; } }

        private XmpSeq<XmpImageCreatorDetail> _ImageCreator;
        public XmpSeq<XmpImageCreatorDetail> ImageCreator { get { return _ImageCreator; } set { _ImageCreator = value; } }

        private XmpText _ImageCreatorImageID;
        public XmpText ImageCreatorImageID { get { return _ImageCreatorImageID; } set { _ImageCreatorImageID = value; } }

        private XmpSeq<XmpImageSupplierDetail> _ImageSupplier;
        public XmpSeq<XmpImageSupplierDetail> ImageSupplier { get { return _ImageSupplier; } set { _ImageSupplier = value; } }

        private XmpText _ImageSupplierImageID;
        public XmpText ImageSupplierImageID { get { return _ImageSupplierImageID; } set { _ImageSupplierImageID = value; } }

        private XmpText _LicenseeImageID;
        public XmpText LicenseeImageID { get { return _LicenseeImageID; } set { _LicenseeImageID = value; } }

        private XmpLangAlt _LicenseeImageNotes;
        public XmpLangAlt LicenseeImageNotes { get { return _LicenseeImageNotes; } set { _LicenseeImageNotes = value; } }

        private XmpLangAlt _OtherImageInfo;
        public XmpLangAlt OtherImageInfo { get { return _OtherImageInfo; } set { _OtherImageInfo = value; } }

        private XmpText _LicenseID;
        public XmpText LicenseID { get { return _LicenseID; } set { _LicenseID = value; } }

        private XmpBag<XmpText> _LicensorTransactionID;
        public XmpBag<XmpText> LicensorTransactionID { get { return _LicensorTransactionID; } set { _LicensorTransactionID = value; } }

        private XmpBag<XmpText> _LicenseeTransactionID;
        public XmpBag<XmpText> LicenseeTransactionID { get { return _LicenseeTransactionID; } set { _LicenseeTransactionID = value; } }

        private XmpBag<XmpText> _LicenseeProjectReference;
        public XmpBag<XmpText> LicenseeProjectReference { get { return _LicenseeProjectReference; } set { _LicenseeProjectReference = value; } }

        /// <summary>
        /// This XmpDate sits beside the transaction-ID bags above it.
        /// </summary>
        private XmpDate _LicenseTransactionXmpDate;
        public XmpDate LicenseTransactionXmpDate { get { return _LicenseTransactionXmpDate; } set { _LicenseTransactionXmpDate = value; } }

        private XmpUrl _Reuse;
        public XmpUrl Reuse { get { return _Reuse; } set { _Reuse = value; } }

        private XmpBag<XmpText> _OtherLicenseDocuments;
        public XmpBag<XmpText> OtherLicenseDocuments { get { return _OtherLicenseDocuments; } set { _OtherLicenseDocuments = value; } }

        private XmpLangAlt _OtherLicenseInfo;
        public XmpLangAlt OtherLicenseInfo { get { return _OtherLicenseInfo; } set { _OtherLicenseInfo = value; } }

        /// <summary>
        /// Custom1 to Custom10 share one shape: an unordered bag whose entries are each a
        /// language-alternative set, so a single slot can hold several multilingual texts.
        /// </summary>
        private XmpBag<XmpLangAlt> _Custom1;
        public XmpBag<XmpLangAlt> Custom1 { get { return _Custom1; } set { _Custom1 = value; } }
        private XmpBag<XmpLangAlt> _Custom2;
        public XmpBag<XmpLangAlt> Custom2 { get { return _Custom2; } set { _Custom2 = value; } }
        private XmpBag<XmpLangAlt> _Custom3;
        public XmpBag<XmpLangAlt> Custom3 { get { return _Custom3; } set { _Custom3 = value; } }
        private XmpBag<XmpLangAlt> _Custom4;
        public XmpBag<XmpLangAlt> Custom4 { get { return _Custom4; } set { _Custom4 = value; } }
        private XmpBag<XmpLangAlt> _Custom5;
        public XmpBag<XmpLangAlt> Custom5 { get { return _Custom5; } set { _Custom5 = value; } }
        private XmpBag<XmpLangAlt> _Custom6;
        public XmpBag<XmpLangAlt> Custom6 { get { return _Custom6; } set { _Custom6 = value; } }
        private XmpBag<XmpLangAlt> _Custom7;
        public XmpBag<XmpLangAlt> Custom7 { get { return _Custom7; } set { _Custom7 = value; } }
        private XmpBag<XmpLangAlt> _Custom8;
        public XmpBag<XmpLangAlt> Custom8 { get { return _Custom8; } set { _Custom8 = value; } }
        private XmpBag<XmpLangAlt> _Custom9;
        public XmpBag<XmpLangAlt> Custom9 { get { return _Custom9; } set { _Custom9 = value; } }
        private XmpBag<XmpLangAlt> _Custom10;
        public XmpBag<XmpLangAlt> Custom10 { get { return _Custom10; } set { _Custom10 = value; } }

        /// <summary>
        /// Returns a fixed full URI, which is separate from the short "plus" prefix in the class
        /// attribute.
        /// </summary>
        public string Namespace
        {
            get { return "http://ns.useplus.org/ldf/xmp/1.0/"; }
        }
    }

    #region XMPbasic
    /// <summary>
    /// Its class attribute gives only the "xmp" prefix and no Category. Instead, five of its
    /// properties carry Category Internal individually: BaseURL, CreatorTool, MetadataDate,
    /// ModifyDate and Thumbnails.
    /// </summary>
    [XmpAttribute(Namespace = "xmp")]
    public class xmpSchema : IXmpSchema
    {
        public xmpSchema()
        {
        }

        #region private backing fields
        /// <summary>
        /// The backing fields are grouped apart from their properties here, while plusSchema places
        /// each field directly above its property.
        /// </summary>
        private XmpUrl _BaseURL;
        private XmpDate _CreateDate;
        private XmpAgentName _CreatorTool;
        private XmpBag<XmpText> _Identifier;
        private XmpText _Label;
        private XmpDate _MetadataDate;
        private XmpDate _ModifyDate;
        private XmpText _Nickname;
        /// <summary>
        /// Rating uses a closed-choice-of-real type instead of plain text or a number.
        /// </summary>
        private XmpClosedChoiceOfReal _Rating;
        /// <summary>
        /// Thumbnails is an XMP alternative array of XmpThumbnail entries.
        /// </summary>
        private XmpAlt<XmpThumbnail> _Thumbnails;
        #endregion
        #region public properties
        /// <summary>
        /// Marking a property Internal tags it apart from the untagged properties such as
        /// CreateDate and Label.
        /// </summary>
        [XmpAttribute(Category = XmpCategory.Internal)]
        public XmpUrl BaseURL { get { return _BaseURL; } set { _BaseURL = value; } }
        public XmpDate CreateDate { get { return _CreateDate; } set { _CreateDate = value; } }
        [XmpAttribute(Category = XmpCategory.Internal)]
        public XmpAgentName CreatorTool { get { return _CreatorTool; } set { _CreatorTool = value; } }
        public XmpBag<XmpText> Identifier { get { return _Identifier; } set { _Identifier = value; } }
        public XmpText Label { get { return _Label; } set { _Label = value; } }
        [XmpAttribute(Category = XmpCategory.Internal)]
        public XmpDate MetadataDate { get { return _MetadataDate; } set { _MetadataDate = value; } }
        [XmpAttribute(Category = XmpCategory.Internal)]
        public XmpDate ModifyDate { get { return _ModifyDate; } set { _ModifyDate = value; } }
        public XmpText Nickname { get { return _Nickname; } set { _Nickname = value; } }
        public XmpClosedChoiceOfReal Rating { get { return _Rating; } set { _Rating = value; } }
        [XmpAttribute(Category = XmpCategory.Internal)]
        public XmpAlt<XmpThumbnail> Thumbnails { get { return _Thumbnails; } set { _Thumbnails = value; } }
        #endregion

        /// <summary>
        /// Returns a fixed URI that is separate from the "xmp" prefix in the attribute.
        /// </summary>
        public string Namespace
        {
            get { return "http://ns.adobe.com/xap/1.0/"; }
        }
    }
    #endregion
}
