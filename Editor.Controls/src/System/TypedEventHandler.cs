/*
 * Declared in the System namespace, as a separate type from the same-shaped delegate in
 * Calretec.Controls.
 */
namespace System
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
