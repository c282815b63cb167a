/*
 * Links an event, as A, to an event set, as B, and is serialized under Link's ProtoInclude tag
 * 103.
 */
using GraphicProcessor;
using uStorage.Data;
using uStorage.Data.Albums;
using ProtoBuf;
using uCoreServices.Interfaces;

namespace uStorage
{
    [ProtoContract( SkipConstructor = true )]
    public sealed class Link_Event_To_EventSet : Link
    {
        public Link_Event_To_EventSet(Event ev, EventSet set) : base( LinkType.Event_To_EventSet, ev, set ) {}
    }
}
