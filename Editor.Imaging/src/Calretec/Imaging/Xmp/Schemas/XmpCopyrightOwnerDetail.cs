using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// Uses the plus prefix, shared with XmpEndUserDetail.
/// </summary>
[XmpAttribute(Namespace = "plus")]
public class XmpCopyrightOwnerDetail : XmpStructure
{
    /// <summary>
    /// The name is a proper name; the ID beside it is plain text, not a URI type, so no format is
    /// enforced.
    /// </summary>
    private XmpProperName _copyrightOwnerName;
    private XmpText _copyrightOwnerID;

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpCopyrightOwnerDetail"/> class.
    /// </summary>
    public XmpCopyrightOwnerDetail()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpCopyrightOwnerDetail"/> class.
    /// </summary>
    /// <param name="metadata">The metadata.</param>
    public XmpCopyrightOwnerDetail(BitmapMetadata metadata) : base(metadata)
    {
    }

    /// <summary>
    /// Gets or sets the name of the copyright owner.
    /// </summary>
    /// <value>The name of the copyright owner.</value>
    public XmpProperName CopyrightOwnerName { get => _copyrightOwnerName; set => _copyrightOwnerName = value; }

    /// <summary>
    /// Gets or sets the copyright owner ID.
    /// </summary>
    /// <value>The copyright owner ID.</value>
    public XmpText CopyrightOwnerID { get => _copyrightOwnerID; set => _copyrightOwnerID = value; }
}
