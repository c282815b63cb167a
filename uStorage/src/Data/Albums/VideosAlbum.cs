using ProtoBuf;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class VideosAlbum : QueryAlbum, ITreeNodeItemsCount
    {
        [ProtoMember(1)]
        public AlbumType Type;

        public VideosAlbum()
        {
            // This hiding Type field is set, and the base AlbumBase.Type as well.
            Type = AlbumType.Camera;
            base.Type = AlbumType.Camera;
        }
    }
}
