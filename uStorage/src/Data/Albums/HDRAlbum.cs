using ProtoBuf;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class HDRAlbum : QueryAlbum, ITreeNodeItemsCount
    {
        /// <summary>
        /// This hides AlbumType.Type from the base class, and the constructor sets both copies.
        /// </summary>
        [ProtoMember(1)]
        public AlbumType Type;

        public HDRAlbum()
        {
            Type = AlbumType.Camera;
            base.Type = AlbumType.Camera;
        }
    }
}
