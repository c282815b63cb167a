namespace Calretec.Core
{
    using System;
    using System.Threading;

    // This is the standard dispose pattern.
    public abstract class DisposableObject : IDisposableEx
    {
        private bool isDisposing = false;
        private bool isDisposed = false;
        private EventHandler disposed;

        protected DisposableObject()
        {
        }

        public event EventHandler Disposed
        {
            // Lock-free subscription: retries until no other thread changed the delegate between
            // read and swap.
            add
            {
                EventHandler prior = disposed;
                EventHandler curr;

                do
                {
                    curr = prior;
                    EventHandler updated = (EventHandler)Delegate.Combine(curr, value);
                    prior = Interlocked.CompareExchange(ref disposed, updated, curr);

                } while (prior != curr);

            }
            remove
            {
                EventHandler prior = disposed;
                EventHandler curr;

                do
                {
                    curr = prior;
                    EventHandler updated = (EventHandler)Delegate.Remove(curr, value);
                    prior = Interlocked.CompareExchange(ref disposed, updated, curr);

                } while (prior != curr);
            }
        }

        public bool IsDisposing
        {
            get { return isDisposing; }
        }

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Runs only when Dispose was never called; only unmanaged cleanup happens here.
        /// </summary>
        ~DisposableObject()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        public void Dispose()
        {
            try
            {
                // Dispose both managed and unmanaged code.
                Dispose(true);
            }
            finally
            {
                // Force fast finalization. Use Dispose to guarantee execution of managed code.
                // If Dispose is not called (through a using statement, for example),
                // the garbage collector will invoke Finalize() as usual.

                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Unmanaged cleanup may run more than once (from the finalizer and then Dispose, or on
        /// re-entry), so overrides must tolerate repeat calls.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose() has already been called.
            // Mark as disposed to prevent second and subsequent calls.
            if (isDisposed)
            {
                return;
            }

            // Always clean-up unmanged resources in unmanaged code. 
            // Do cleanup for any unmanaged code resources.
            DisposeUnmanagedResources();

            // Managed objects may already be finalized when called from the finalizer, and a
            // re-entrant call during disposal must not clean up twice.
            if (!disposing || isDisposing)
            {
                return;
            }

            // Indicate to anyone listening that we're disposing.
            isDisposing = true;

            try
            {
                // Do cleanup for any managed code resources.
                DisposeManagedResources();
            }
            finally
            {
                // Indicate that we are disposed.
                isDisposing = false;
                // Set in finally, so the object counts as disposed and Disposed fires even if
                // managed cleanup throws.
                isDisposed = true;

                if (disposed != null)
                {
                    disposed(this, EventArgs.Empty);
                }
            }
        }

        // Methods that derived classes may override.
        protected virtual void DisposeUnmanagedResources()
        {
            // Derived classes may override this function but do not have to.
        }
        protected virtual void DisposeManagedResources()
        {
            // Derived classes may override this function but do not have to.
        }

        protected void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        protected void ThrowIfDisposed(string? message)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name, message);
            }
        }
    }
}
