using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Xmp.Schemas;

/// <summary>
/// Uses the photoshop prefix because ancestors live in PhotoshopQueries.DocumentAncestors.
/// </summary>
[XmpAttribute(Namespace = "photoshop")]
public class XmpAncestor : XmpStructure
{
    /// <summary>
    /// The BitmapMetadata constructor hands its argument to XmpStructure; this class adds no
    /// reading of its own.
    /// </summary>
    private XmpUri _ancestorID;

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpAncestor"/> class.
    /// </summary>
    public XmpAncestor()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="XmpAncestor"/> class.
    /// </summary>
    /// <param name="metadata">The metadata.</param>
    public XmpAncestor(BitmapMetadata metadata) : base(metadata)
    {
    }

    /// <summary>
    /// Gets or sets the xmp uri.
    /// </summary>
    /// <value>The xmp uri.</value>
    public XmpUri AncestorID { get => _ancestorID; set => _ancestorID = value; }
}
