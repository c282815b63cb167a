using System.Windows;

namespace Calretec.Controls
{
    /// <summary>
    /// Routed event data that a handler can mark as cancelled; the raiser must read Cancel after
    /// routing to honour it.
    /// </summary>
    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        //
        // 摘要:
        //     Initializes a new instance of the System.Windows.RoutedEventArgs class.
        public CancelRoutedEventArgs() : base() { }
        //
        // 摘要:
        //     Initializes a new instance of the System.Windows.RoutedEventArgs class, setting
        //     the System.Windows.RoutedEvent.
        //
        // 参数:
        //   routedEvent:
        //     The System.Windows.RoutedEventArgs.RoutedEvent to use for the event.
        public CancelRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
        //
        // 摘要:
        //     Initializes a new instance of the System.Windows.RoutedEventArgs class, using
        //     the supplied System.Windows.RoutedEvent and source.
        //
        // 参数:
        //   routedEvent:
        //     The System.Windows.RoutedEventArgs.RoutedEvent to use for the event.
        //
        //   source:
        //     The alternate source that will be reported when the event is handled.
        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }


        /// <summary>
        /// Starts false, so an event nobody handles is never cancelled.
        /// </summary>
        bool cancel;

        public bool Cancel { get => cancel; set => cancel = value; }
    }
}
