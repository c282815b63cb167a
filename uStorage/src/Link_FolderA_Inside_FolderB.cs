/*
 * Link between two folders, with a helper that builds such a link and adds it to the database link
 * list.
 */
using uStorage.Data;
using ProtoBuf;

namespace uStorage
{
    [ProtoContract(SkipConstructor = true)]
    public sealed class Link_FolderA_Inside_FolderB : Link
    {
        public Link_FolderA_Inside_FolderB(Folder a, Folder b) : base( LinkType.FolderA_Inside_FolderB, a, b ) {}

        internal static void AddLinkToDB( Folder a, Folder b )
        {
            DB.Instance.Links.Add( new Link_FolderA_Inside_FolderB( a, b ) );
        }
    }
}
