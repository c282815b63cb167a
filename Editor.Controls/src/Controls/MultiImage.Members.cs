namespace Calretec.Controls;

public partial class MultiImage
{
    /// <summary>
    /// The tiles of Source, as the items of the items control.
    /// </summary>
    private ImageTiler.TileLoader SourceCollection { get; set; }
}
