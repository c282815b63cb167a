using uCoreServices;
using uStorage;

namespace Calretec.BusinessLogic
{
    public sealed partial class LibraryConsumers
    {
        partial void SubscribeNavigation(Messages bus)
        {
            // Each place the navigation enters shows its tabs (the photo tabs over the photos, none elsewhere).
            Add(bus.Observe<NavigationCompleted>(), _ => bus.Publish(LibraryTree.ButtonsFor(DataContext.Instance.CurrentState?.SelectedObject)));
            Add(bus.Observe<SearchTextSubmitted>(), e => DataContext.Instance.Navigate(LibraryTree.SearchTarget(DB.DBInstance.Executor, e.text)));
            Add(bus.Observe<SearchObjectSubmitted>(), e => DataContext.Instance.Navigate(LibraryTree.SearchTarget(DB.DBInstance.Executor, e.obj)));
        }
    }
}
