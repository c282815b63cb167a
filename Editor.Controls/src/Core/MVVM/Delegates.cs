/*
 * Handler signatures for collection-change and property-change events that carry detailed argument
 * types.
 */
namespace Calretec.Core.MVVM
{
    public delegate void DetailedCollectionChangedEventHandler(object sender, DetailedCollectionChangedEventArgs e);

    public delegate void DetailedPropertyChangedEventHandler(object sender, DetailedPropertyChangedEventArgs e);
}
