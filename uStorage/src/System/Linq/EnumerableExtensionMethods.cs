/*
 * Gives any sequence a ForEach that runs an action on each item, then returns that same sequence.
 */
namespace System.Linq{
public static class EnumerableExtensionMethods{
public static System.Collections.Generic.IEnumerable<T> ForEach<T>(this System.Collections.Generic.IEnumerable<T> source, Action<T> action) {
// A null action throws before any item is read.
if (action==null) { throw new ArgumentNullException(StringStore.il(-868611370)); }foreach (T x in source) { action(x); }return source;
}
}
}
