/*
 * Generic event delegate letting callers choose both the sender and argument types.
 */
namespace Calretec.Imaging.BitmapSources
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
