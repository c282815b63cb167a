/*
 * Query album grouping SmugMug albums; its constructor tags it with AlbumType.SmugMugAlbumsSet,
 * and Fabric.ConstructSmugMugAlbumsSet creates named instances.
 */
using uCoreServices.TreeView;
using uStorage.Data.Albums;
using ProtoBuf;

using System;

using uPhoto;

using uCoreServices;
namespace uStorage.Data
{
    [ProtoContract]
    public sealed class SmugMugAlbumsSet : QueryAlbum, ITreeNodeItemsCount
    {
        public SmugMugAlbumsSet()
        {
            this.Type = AlbumType.SmugMugAlbumsSet;
        }
    }
}
