/*
 * One-sided link that flags an event: A holds the event ID and the constructor leaves B at 0. It
 * is serialized under Link's ProtoInclude tag 102.
 */
using GraphicProcessor;
using uStorage.Data;
using uStorage.Data.Albums;
using ProtoBuf;
using uCoreServices.Interfaces;

namespace uStorage
{
    [ProtoContract( SkipConstructor = true )]
    public sealed class Link_Event_Is_ExcludedFromTimeline : Link
    {
        public Link_Event_Is_ExcludedFromTimeline(Event ev) : base( LinkType.Event_Is_ExcludedFromTimeline, ev, null ) {}
    }
}
