/*
 * Immutable link between two integer IDs, kept as a record rather than a Link subclass, so it
 * carries no LinkType. Two links with equal A and B compare equal.
 */
using ProtoBuf;
using uStorage.Data;


namespace uStorage
{
    [ProtoContract( SkipConstructor = true )]
    public record Link_PictureFile_To_Parent
    {
        [ProtoMember(1)]
        public int A { get; init; }

        [ProtoMember(2)]
        public int B { get; init; }

        public Link_PictureFile_To_Parent(int A, int B)
        {
            this.A = A;
            this.B = B;
        }

        internal int internal_aA() => A; 
        internal int internal_aB() => B;
    }
}
