using ProtoBuf;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class Screenshots : QueryAlbum, ITreeNodeItemsCount
    {
        [ProtoMember(1)]
        public AlbumType Type;

        public Screenshots()
        {
            // Only this hiding Type field is set. The base AlbumBase.Type stays unset.
            Type = AlbumType.Camera;
        }
    }
}
