/*
 * Marks the tagged album: the constructor sets the type to Tagged, and the class adds no fields.
 */
using ProtoBuf;
using uCoreServices.Enumerations;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class TaggedQueryAlbum : QueryAlbum, ITreeNodeItemsCount
    {

        public TaggedQueryAlbum()
        {
            Type = AlbumType.Tagged;
        }
    }
}
