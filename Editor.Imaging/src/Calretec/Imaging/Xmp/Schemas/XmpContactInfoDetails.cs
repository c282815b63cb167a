/*
 * Holds one set of contact details, each as a single text value, under the Iptc4xmpCore namespace.
 * It is created either empty or from a BitmapMetadata handed to the XmpStructure base. Every
 * property carries a PropertyId that differs from its C# name, so a property can be renamed in
 * code only if its PropertyId is kept unchanged. Emails, Phones and WebURLs are each one XmpText,
 * not a collection, despite their plural names.
 */
using Calretec.Imaging.Xmp.Schemas;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Xmp.Schemas;

[XmpAttribute(Namespace = "Iptc4xmpCore")]
public class XmpContactInfoDetails : XmpStructure
{
    private XmpText _address;
    private XmpText _city;
    private XmpText _country;
    private XmpText _emails;
    private XmpText _phones;
    private XmpText _postalCode;
    private XmpText _stateProvince;
    private XmpText _webUrls;

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpContactInfoDetails"/> class.
    /// </summary>
    public XmpContactInfoDetails()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpContactInfoDetails"/> class.
    /// </summary>
    /// <param name="metadata">The metadata.</param>
    public XmpContactInfoDetails(BitmapMetadata metadata) : base(metadata)
    {
    }

    [XmpAttribute(PropertyId = "CiAdrExtadr")]
    public XmpText Address { get => _address; set => _address = value; }

    [XmpAttribute(PropertyId = "CiAdrCity")]
    public XmpText City { get => _city; set => _city = value; }

    [XmpAttribute(PropertyId = "CiAdrCtry")]
    public XmpText Country { get => _country; set => _country = value; }

    /// <summary>
    /// More than one address has to share this single text value, since there is no list to hold
    /// them separately.
    /// </summary>
    [XmpAttribute(PropertyId = "CiEmailWork")]
    public XmpText Emails { get => _emails; set => _emails = value; }

    [XmpAttribute(PropertyId = "CiTelWork")]
    public XmpText Phones { get => _phones; set => _phones = value; }

    [XmpAttribute(PropertyId = "CiAdrPcode")]
    public XmpText PostalCode { get => _postalCode; set => _postalCode = value; }

    [XmpAttribute(PropertyId = "CiAdrRegion")]
    public XmpText StateProvince { get => _stateProvince; set => _stateProvince = value; }

    [XmpAttribute(PropertyId = "CiUrlWork")]
    public XmpText WebURLs { get => _webUrls; set => _webUrls = value; }
}
