/*
 * Six choices for splitting imported photos into events, each a subclass that only returns a fixed
 * display name; the base class's ToString hands back that name, so anything that shows these
 * objects as text shows the name.
 */
namespace uCoreServices.SelectionItems
{
    /// <summary>A way to split imported photos into events (the choices of the import settings).</summary>
    public abstract class EventSplit_Base
    {
        public abstract string Name { get; }

        /// <summary>
        /// ToString is overridden so that a list showing the choices without a template displays
        /// Name instead of the type name.
        /// </summary>
        public override string ToString() => Name;
    }

    public class EventSplit_Day : EventSplit_Base { public override string Name => "One event per day"; }

    public class EventSplit_Week : EventSplit_Base { public override string Name => "One event per week"; }

    public class EventSplit_Gap_2 : EventSplit_Base { public override string Name => "New event after a 2-hour gap"; }

    public class EventSplit_Gap_8 : EventSplit_Base { public override string Name => "New event after an 8-hour gap"; }

    public class EventSplit_Folder : EventSplit_Base { public override string Name => "One event per folder"; }

    public class EventSplit_NoEvents : EventSplit_Base { public override string Name => "No events"; }
}
