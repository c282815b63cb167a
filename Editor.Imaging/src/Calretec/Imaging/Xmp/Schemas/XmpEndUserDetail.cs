using System.Windows.Media.Imaging;
namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// Uses the plus prefix, like XmpCopyrightOwnerDetail.
/// </summary>
[XmpAttribute(Namespace = "plus")]
public class XmpEndUserDetail : XmpStructure
{
    private XmpProperName _endUserName;
    /// <summary>
    /// Held as plain text with no format check; only the name uses the proper-name type.
    /// </summary>
    private XmpText _endUserId;

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpEndUserDetail"/> class.
    /// </summary>
    public XmpEndUserDetail()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpEndUserDetail"/> class.
    /// </summary>
    /// <param name="metadata">The metadata.</param>
    public XmpEndUserDetail(BitmapMetadata metadata) : base(metadata)
    {
    }

    /// <summary>
    /// Gets or sets the name of the end user.
    /// </summary>
    /// <value>The name of the end user.</value>
    public XmpProperName EndUserName { get => _endUserName; set => _endUserName = value; }

    /// <summary>
    /// Gets or sets the end user ID.
    /// </summary>
    /// <value>The end user ID.</value>
    public XmpText EndUserID { get => _endUserId; set => _endUserId = value; }
}
