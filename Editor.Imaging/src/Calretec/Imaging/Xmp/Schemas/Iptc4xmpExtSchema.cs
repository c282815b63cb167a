namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// Represents XMP IPTC Extension Schema (Iptc4xmpExtSchema).
/// </summary>
[XmpAttribute(Category = XmpCategory.External, Namespace = @"http\:\/\/iptc.org\/std\/Iptc4xmpExt\/2008-02-29\/")]
public class Iptc4xmpExtSchema : IXmpSchema
{
    /// <summary>
    /// All fields start null, and each property stores and returns exactly what it is given, with
    /// no validation or copying.
    /// </summary>
    private XmpBag<XmpLocationDetails> _xmpLocationsCreated;
    private XmpBag<XmpLocationDetails> _locationsShown;
    /// <summary>
    /// Width and height are separate values in pixels; nothing here checks that they are positive
    /// or that both are set together.
    /// </summary>
    private XmpInteger _maxAvailWidth;
    private XmpInteger _maxAvailHeight;
    private XmpText _addModelInfo;
    private XmpBag<XmpArtworkOrObjectDetails> _artworkOrObject;
    private XmpBag<XmpText> _organisationInImageCode;
    /// <summary>
    /// Each entry is a URI of the form scheme:term id, as the CVterm summary states; the bag type
    /// itself does not enforce that shape.
    /// </summary>
    private XmpBag<XmpUri> _cvTerm;
    /// <summary>
    /// One integer per model age; nothing pairs an entry with AddModelInfo or with a particular
    /// person.
    /// </summary>
    private XmpBag<XmpInteger> _modelAge;
    private XmpBag<XmpText> _organisationInImageName;
    /// <summary>
    /// The matching property is tagged Internal, which overrides the External category set on the
    /// class. The GUID URN is held as plain text, not as a URI type.
    /// </summary>
    private XmpText _digImageGuid;
    private XmpUri _digitalSourcefileType;
    private XmpUri _digitalSourceType;
    /// <summary>
    /// XmpLangAlt lets the event description carry one value per language.
    /// </summary>
    private XmpLangAlt _event;
    private XmpBag<XmpRegistryEntryDetails> _registryId;
    /// <summary>
    /// The Legacy prefix exists only on the C# member; the stored identifier comes from the
    /// PropertyId on the property.
    /// </summary>
    private XmpDate _legacyIptcLastEdited;

    /// <summary>
    /// Initializes a new instance of the <see cref="Iptc4xmpExtSchema"/> class.
    /// </summary>
    public Iptc4xmpExtSchema()
    {
    }

    /// <summary>
    /// A controlled vocabulary of locations the intellectual property in the image was created at.
    /// </summary>
    public XmpBag<XmpLocationDetails> LocationCreated { get => _xmpLocationsCreated; set => _xmpLocationsCreated = value; }

    /// <summary>
    /// A controlled vocabulary of locations shown in the intellectual property.
    /// </summary>
    public XmpBag<XmpLocationDetails> LocationShown { get => _locationsShown; set => _locationsShown = value; }

    /// <summary>
    /// Maximum available width in pixels of the original photo from which the Data Mining Resource has been derived by downsizing
    /// </summary>
    public XmpInteger MaxAvailWidth { get => _maxAvailWidth; set => _maxAvailWidth = value; }

    /// <summary>
    /// Maximum available height in pixels of the original photo from which the Data Mining Resource has been derived by downsizing
    /// </summary>
    public XmpInteger MaxAvailHeight { get => _maxAvailHeight; set => _maxAvailHeight = value; }

    /// <summary>
    /// Other model information.
    /// </summary>
    public XmpText AddModelInfo { get => _addModelInfo; set => _addModelInfo = value; }

    /// <summary>
    /// Properties of objects that are digitally represented in the image.
    /// </summary>
    public XmpBag<XmpArtworkOrObjectDetails> ArtworkOrObject { get => _artworkOrObject; set => _artworkOrObject = value; }

    /// <summary>
    /// The code of the organisation who controls the fields mentioned in the named person field.
    /// </summary>
    public XmpBag<XmpText> OrganisationInImageCode { get => _organisationInImageCode; set => _organisationInImageCode = value; }

    /// <summary>
    /// Subject code from one or more controlled vocabularies. The format is an URI according to the Guideline for Creation of Persistent Organisational Identifiers: &lt;scheme&gt;:&lt;term id&gt;.
    /// </summary>
    public XmpBag<XmpUri> CVterm { get => _cvTerm; set => _cvTerm = value; }

    /// <summary>
    /// Age of human model(s) at the time this photo was taken.
    /// </summary>
    public XmpBag<XmpInteger> ModelAge { get => _modelAge; set => _modelAge = value; }

    /// <summary>
    /// The name of the organisation who controls the fields mentioned in the named person field and whose code is given in the code field.
    /// </summary>
    public XmpBag<XmpText> OrganisationInImageName { get => _organisationInImageName; set => _organisationInImageName = value; }

    /// <summary>
    /// Globally Unique identifier for the current digital image file of a given ref or derivative image in the form of a GUID URN).
    /// </summary>
    [XmpAttribute(Category = XmpCategory.Internal)]
    public XmpText DigImageGUID { get => _digImageGuid; set => _digImageGuid = value; }

    /// <summary>
    /// The file format of the source photo from which Data Mining Resource has been derived. Please use IANA registered Internet Media Types (formerly MIME types).
    /// </summary>
    public XmpUri DigitalSourcefileType { get => _digitalSourcefileType; set => _digitalSourcefileType = value; }

    /// <summary>
    /// The type of the source type of this photo. Please use a value from the IPTC DigitalSourceType NewsCodes Controlled Vocabulary.
    /// </summary>
    public XmpUri DigitalSourceType { get => _digitalSourceType; set => _digitalSourceType = value; }

    /// <summary>
    /// A description of a special nature of the events when the image was created.
    /// </summary>
    public XmpLangAlt Event { get => _event; set => _event = value; }

    /// <summary>
    /// This property is used for Data Mining purposes.
    /// </summary>
    public XmpBag<XmpRegistryEntryDetails> RegistryId { get => _registryId; set => _registryId = value; }

    /// <summary>
    /// PropertyId pins the identifier to IptcLastEdited, so keep it if this property is renamed. It
    /// is the only member here in the ExternalOrInternal category.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.ExternalOrInternal, PropertyId = "IptcLastEdited")]
    public XmpDate LegacyIptcLastEdited { get => _legacyIptcLastEdited; set => _legacyIptcLastEdited = value; }

    /// <summary>
    /// Gets the XML namespace of the schema.
    /// </summary>
    /// <value>The XML namespace of the schema.</value>
    public string Namespace => @"http\://iptc.org\/std\/Iptc4xmpExt\/2008-02-29\/";
}
