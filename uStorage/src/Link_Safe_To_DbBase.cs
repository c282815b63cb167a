/*
 * Links a Safe, as A, to a physical database object, as B, under ProtoInclude tag 100.
 */
using ProtoBuf;
using uStorage.Data;

namespace uStorage
{



    [ProtoContract(SkipConstructor = true)]
    public sealed class Link_Safe_To_DbBase : Link
    {
        public Link_Safe_To_DbBase(Safe s, DbPhysical d) : base( LinkType.Safe_To_DbBase, s, d ) {}
    }
}
