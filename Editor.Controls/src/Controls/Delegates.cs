/*
 * Delegate signatures for pan-and-zoom change events, typed property-change events, and events
 * whose sender and argument types are both generic.
 */
namespace Calretec.Controls
{
    public delegate void PanAndZoomChangedEventHandler(object sender, PanAndZoomChangedEventArgs e);

    public delegate void PropertyChangedEventHandler<T>(object sender, PropertyChangedEventArgs<T> e);

    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
