namespace Calretec.Core
{
    using System;

    public static class DisposeHelper
    {
        /// <summary>
        /// Values that are null or not IDisposable are left untouched; otherwise the variable is
        /// cleared after disposing.
        /// </summary>
        public static void SafeDispose(ref Object obj)
        {
            if (obj == null
                || !(obj is IDisposable))
            {
                return;
            }

            ((IDisposable)obj).Dispose();
            obj = null;
        }

        // This is sort of an odd form of ref. Why do I use ref here, instead of just using the
        // instance? Let's say that you have code like this:

        // class SomeClass : DisposableObject
        // {
        //     private Object foo = null;

        //     protected override DisposeManagedResources()
        //     {
        //         DisposeHelper.SafeDispose(foo);
        //     }
        // }

        // Every time you call this code, you are copying `foo` into `params`.. Then you're using the reference
        // and calling Dispose() on it. But then you need one more step to set the reference to null, thus you need
        // to change the calling function code like this:

        // DiposeHelper.SafeDispose(foo);
        // foo = null;

        // It would be perfect to just be able to set the reference from within SafeDispose, but DisposeHelper
        // doesn't know where that reference came from.

        // What we end up with as the most simple calling convention and passing of the object is:

        // DiposeHelper.SafeDispose(ref foo);

        // which of course is ref, and passes the reference directly to SafeDispose where it can set it to null
        // after disposing it.

        /// <summary>
        /// Dispose a reference in a safe way, setting it to null after the dispose operation.
        /// </summary>
        /// <typeparam name="T">The object type to dispose.</typeparam>
        /// <param name="obj">The object to attempt to dispose.</param>
        public static void SafeDispose<T>(ref T obj)
            where T : class, IDisposable
        {
            if (obj == null)
            {
                return;
            }

            obj.Dispose();
            obj = null;
        }

        /// <summary>
        /// Does nothing when the value was never created, so disposing does not force creation; the
        /// Lazy itself keeps its value.
        /// </summary>
        public static void SafeDispose<T>(Lazy<T> obj)
            where T : class, IDisposable
        {
            if (obj.IsValueCreated == false)
            {
                return;
            }
            obj.Value.Dispose();
        }
    }
}
