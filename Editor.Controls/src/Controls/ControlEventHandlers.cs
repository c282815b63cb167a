/*
 * Delegate types for the controls' custom events. Each takes the raising object as sender plus a
 * matching event-args type; CollectionChangedEventHandler is generic, so its args are typed by the
 * element type T.
 */
namespace Calretec.Controls
{
    public delegate void ButtonClickedEventHandler(object sender, ButtonClickedEventArgs e);

    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);

    public delegate void ClickEventHandler(object sender, ClickEventArgs e);

    public delegate void CollectionChangedEventHandler<T>(object sender, CollectionChangedEventArgs<T> e);

    public delegate void ContentChangingEventHandler(object sender, ContentChangingEventArgs args);

    public delegate void GroupEventHandler(object sender, GroupEventArgs e);

    public delegate void HubSectionHeaderClickEventHandler(object sender, HubSectionHeaderClickEventArgs e);
}
