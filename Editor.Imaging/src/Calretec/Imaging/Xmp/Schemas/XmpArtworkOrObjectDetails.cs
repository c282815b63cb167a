/*
 * Holds the details of one artwork or object shown in an image, and is the element type of the
 * ArtworkOrObject bag in Iptc4xmpExtSchema. It is created either empty or from a BitmapMetadata
 * that is handed to the XmpStructure base, and each property only stores its value until it is
 * read or replaced.
 */
using System.Windows.Media.Imaging;
namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// This is the same escaped namespace string as on Iptc4xmpExtSchema, so change both together to
/// keep them matched.
/// </summary>
[XmpAttribute(Namespace = @"http\:\/\/iptc.org\/std\/Iptc4xmpExt\/2008-02-29\/")]
public class XmpArtworkOrObjectDetails : XmpStructure
{
    private XmpText _AOCopyrightNotice;
    private XmpSeq<XmpProperName> _AOCreator;
    private XmpDate _AODateCreated;
    private XmpText _AOSource;
    private XmpText _AOSourceInvNo;
    private XmpLangAlt _AOTitle;

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpArtworkOrObjectDetails"/> class.
    /// </summary>
    public XmpArtworkOrObjectDetails()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpArtworkOrObjectDetails"/> class.
    /// </summary>
    /// <param name="metadata">The metadata.</param>
    public XmpArtworkOrObjectDetails(BitmapMetadata metadata) : base(metadata)
    {
    }

    public XmpText AOCopyrightNotice { get => _AOCopyrightNotice; set => _AOCopyrightNotice = value; }

    /// <summary>
    /// This is a sequence rather than a bag, so the order of creators is part of the value.
    /// </summary>
    public XmpSeq<XmpProperName> AOCreator { get => _AOCreator; set => _AOCreator = value; }

    public XmpDate AODateCreated { get => _AODateCreated; set => _AODateCreated = value; }

    public XmpText AOSource { get => _AOSource; set => _AOSource = value; }

    public XmpText AOSourceInvNo { get => _AOSourceInvNo; set => _AOSourceInvNo = value; }

    public XmpLangAlt AOTitle { get => _AOTitle; set => _AOTitle = value; }
}
