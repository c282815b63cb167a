using ProtoBuf;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class PortraitAlbum : QueryAlbum, ITreeNodeItemsCount
    {
        [ProtoMember(1)]
        public AlbumType Type;

        public PortraitAlbum()
        {
            // This hides the base Type field, so the base AlbumBase.Type is set here as well.
            Type = AlbumType.Camera;
            base.Type = AlbumType.Camera;
        }
    }
}
