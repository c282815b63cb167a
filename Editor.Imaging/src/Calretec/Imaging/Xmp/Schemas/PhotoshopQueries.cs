namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// Represents XMP Photoshop Schema (PhotoshopQueries).
/// </summary>
[XmpAttribute(Namespace = "photoshop")]
public class PhotoshopQueries : IXmpSchema
{
    private XmpText _authorsPosition;
    /// <summary>
    /// A proper name, unlike AuthorsPosition, which is free text.
    /// </summary>
    private XmpProperName _captionWriter;
    private XmpText _category;
    private XmpText _city;
    private XmpClosedChoiceOfInteger _colorMode;
    private XmpText _country;
    private XmpText _credit;
    private XmpDate _dateCreated;
    private XmpBag<XmpAncestor> _documentAncestors;
    private XmpText _headline;
    /// <summary>
    /// Plain text rather than a structure, so each step is appended to a single string.
    /// </summary>
    private XmpText _history;
    private XmpText _iccProfile;
    private XmpText _instructions;
    private XmpText _source;
    private XmpText _state;
    private XmpBag<XmpText> _supplementalCategories;
    private XmpBag<XmpLayer> _textLayers;
    private XmpText _transmissionReference;
    /// <summary>
    /// Urgency runs from 1, the most urgent, to 8, the least. Nothing here restricts an assigned
    /// value to that range.
    /// </summary>
    private XmpClosedChoiceOfInteger _urgency;

    /// <summary>
    /// Initializes a new instance of the <see cref="PhotoshopQueries"/> class.
    /// </summary>
    public PhotoshopQueries()
    {
    }

    /// <summary>
    /// The position in an organisation of the creator of the image. This would typically be what you enter in your by-line.
    /// </summary>
    public XmpText AuthorsPosition { get => _authorsPosition; set => _authorsPosition = value; }

    /// <summary>
    /// Person who writes the caption of the image.
    /// </summary>
    public XmpProperName CaptionWriter { get => _captionWriter; set => _captionWriter = value; }

    public XmpText Category { get => _category; set => _category = value; }

    /// <summary>
    /// The city of origin of the image.
    /// </summary>
    public XmpText City { get => _city; set => _city = value; }

    /// <summary>
    /// Tagged Internal, like ICCProfile; the rest of the schema takes the class-level category.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.Internal)]
    public XmpClosedChoiceOfInteger ColorMode { get => _colorMode; set => _colorMode = value; }

    /// <summary>
    /// Country of origin of the image.
    /// </summary>
    public XmpText Country { get => _country; set => _country = value; }

    public XmpText Credit { get => _credit; set => _credit = value; }

    /// <summary>
    /// The date and time the intellectual content of the image was created rather than when the digital representation was created.
    /// </summary>
    public XmpDate DateCreated { get => _dateCreated; set => _dateCreated = value; }

    /// <summary>
    /// Each XmpAncestor in the bag carries only an AncestorID URI.
    /// </summary>
    public XmpBag<XmpAncestor> DocumentAncestors { get => _documentAncestors; set => _documentAncestors = value; }

    /// <summary>
    /// Publishable entry providing a synopsis of the contents of the image.
    /// </summary>
    public XmpText Headline { get => _headline; set => _headline = value; }

    /// <summary>
    /// A textual description of the steps an image has been through. Set by the host application when the image is opened, modified, and saved.
    /// </summary>
    public XmpText History { get => _history; set => _history = value; }

    /// <summary>
    /// Holds text, so this is the profile's name rather than the profile data.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.Internal)]
    public XmpText ICCProfile { get => _iccProfile; set => _iccProfile = value; }

    /// <summary>
    /// Other editorial instructions concerning the use of the image that do not belong in any of the separate categories.
    /// </summary>
    public XmpText Instructions { get => _instructions; set => _instructions = value; }

    /// <summary>
    /// The original owner of the intellectual content of the image. This could be an agency, independent photographer or another type of organisation.
    /// </summary>
    public XmpText Source { get => _source; set => _source = value; }

    /// <summary>
    /// The state or province of origin of the image.
    /// </summary>
    public XmpText State { get => _state; set => _state = value; }

    /// <summary>
    /// Extra categories beside Category; the bag keeps no order among them.
    /// </summary>
    public XmpBag<XmpText> SupplementalCategories { get => _supplementalCategories; set => _supplementalCategories = value; }

    /// <summary>
    /// Each XmpLayer entry describes one text layer; the bag keeps no order among the layers.
    /// </summary>
    public XmpBag<XmpLayer> TextLayers { get => _textLayers; set => _textLayers = value; }

    /// <summary>
    /// A code representing the location of original transmission.
    /// </summary>
    public XmpText TransmissionReference { get => _transmissionReference; set => _transmissionReference = value; }

    /// <summary>
    /// The editorial urgency of the image.
    /// </summary>
    public XmpClosedChoiceOfInteger Urgency { get => _urgency; set => _urgency = value; }

    /// <summary>
    /// Gets the XML namespace of the schema.
    /// </summary>
    /// <value>The XML namespace of the schema.</value>
    public string Namespace => @"urn\:ns.adobe.com\:Photoshop\:\:1.0/";
}
