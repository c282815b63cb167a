namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// Represents XMP Rights Management Schema (XMPRightsManagementSchema).
/// </summary>
[XmpAttribute(Namespace = "xmpRights")]
public class XMPRightsManagementSchema : IXmpSchema
{
    private XmpUrl _certificate;
    /// <summary>
    /// True marks the work as rights-managed and False as public domain. Leaving the value null
    /// states neither.
    /// </summary>
    private XmpBool _marked;
    private XmpBag<XmpText> _owner;
    private XmpLangAlt _usageTerms;
    private XmpUrl _webStatement;

    /// <summary>
    /// Initializes a new instance of the <see cref="XMPRightsManagementSchema"/> class.
    /// </summary>
    public XMPRightsManagementSchema()
    {
    }

    /// <summary>
    /// URL of an online rights certificate.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.External)]
    public XmpUrl Certificate { get => _certificate; set => _certificate = value; }

    /// <summary>
    /// Rights statement as to whether this work is rights-managed or in the public domain.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.External)]
    public XmpBool Marked { get => _marked; set => _marked = value; }

    /// <summary>
    /// Copyright owner or owners of the image.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.External)]
    public XmpBag<XmpText> Owner { get => _owner; set => _owner = value; }

    /// <summary>
    /// Usage terms can differ by language, hence XmpLangAlt.
    /// </summary>
    [XmpAttribute(Category = XmpCategory.External)]
    public XmpLangAlt UsageTerms { get => _usageTerms; set => _usageTerms = value; }

    /// <summary>
    /// This is the only member here with no Category of its own.
    /// </summary>
    public XmpUrl WebStatement { get => _webStatement; set => _webStatement = value; }

    /// <summary>
    /// Gets the XML namespace of the schema.
    /// </summary>
    /// <value>The XML namespace of the schema.</value>
    public string Namespace => @"http\://ns.adobe.com/xap/1.0/rights/";
}
