/*
 * Links an album, as A, to a folder, as B, and is serialized under Link's ProtoInclude tag 104.
 */
using GraphicProcessor;
using uStorage.Data;
using uStorage.Data.Albums;
using ProtoBuf;
using uCoreServices.Interfaces;

namespace uStorage
{
    [ProtoContract( SkipConstructor = true )]
    public sealed class Link_Album_To_Folder : Link
    {
        public Link_Album_To_Folder(AlbumBase album, Folder folder) : base( LinkType.Album_To_Folder, album, folder ) {}
    }
}
