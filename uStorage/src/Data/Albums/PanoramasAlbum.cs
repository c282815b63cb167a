using ProtoBuf;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class PanoramasAlbum : QueryAlbum, ITreeNodeItemsCount
    {
        [ProtoMember(1)]
        public AlbumType Type;

        public PanoramasAlbum()
        {
            // Sets this class's own Type field, which hides the inherited one, and the inherited one.
            Type = AlbumType.Camera;
            base.Type = AlbumType.Camera;
        }
    }
}
