/*
 * Bus messages that each carry the uState they concern; LibraryConsumers.SelectionChanged
 * publishes ContextSelectionChanged with the current state so the info and keywords panels show
 * the selection again.
 */
using uCoreServices;

namespace Calretec.BusinessLogic
{
    /// <summary>The object shown by a state changed (navigation, filter, reload).</summary>
    public class ContextObjectChanged
    {
        public uState state;
        public ContextObjectChanged(uState state) { this.state = state; }
    }

    public class ContextSelectionChanged
    {
        public uState state;
        public ContextSelectionChanged(uState state) { this.state = state; }
    }

    public class ContextViewPortChanged
    {
        public uState state;
        public ContextViewPortChanged(uState state) { this.state = state; }
    }
}
