/*
 * Abstract base for protobuf-serialized links between two database objects, stored as their
 * integer IDs. ProtoInclude tags 100 to 104 let one Link stream rebuild the right subclass.
 * SkipConstructor fills the fields from the stream without running the constructor.
 */
using ProtoBuf;
using System.Text.Unicode;
using System.Numerics;
using uStorage.Data.Albums;
using uStorage.Data;


namespace uStorage
{
    [ProtoContract( SkipConstructor = true )]
    [ProtoInclude( 100, typeof( Link_Safe_To_DbBase ) )]
    [ProtoInclude( 101, typeof( Link_FolderA_Inside_FolderB ) )]
    [ProtoInclude( 102, typeof( Link_Event_Is_ExcludedFromTimeline ) )]
    [ProtoInclude( 103, typeof( Link_Event_To_EventSet ) )]
    [ProtoInclude( 104, typeof( Link_Album_To_Folder ) )]
    public abstract class Link
    {
        [ProtoMember( 1 )]
        public int A;

        [ProtoMember( 2 )]
        public int B;

        [ProtoMember( 3 )]
        public LinkType Type;

        public Link(LinkType type, DbBase a, DbBase b)
        {
            Type = type;
            // A null side becomes ID 0, for example B in an exclusion link.
            A = (a != null ? a.ID : 0);
            B = (b != null ? b.ID : 0);
        }

        /// <summary>
        /// Looks the ID up again on each read; nothing is cached.
        /// </summary>
        public DbBase GetA { get => DB.DBInstance.Executor.ObjectNullable( A ); }
        public DbBase GetB { get => DB.DBInstance.Executor.ObjectNullable( B ); }
    }
}
