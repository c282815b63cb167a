using System;



namespace Calretec.Controls.IO
{
    /// <summary>
    /// Provides an abstract base class that can be used to properly implement the <i>Dispose</i>-<i>Finalize</i> pattern.
    /// </summary>
    public abstract class DisposableObject : IDisposableEx
    {
        private bool isDisposing;

        private bool isDisposed;

        private EventHandler disposed;

        public event EventHandler Disposed
        {
            add { disposed += value; }
            remove { disposed -= value; }
        }

        /// <summary>
        /// Gets a value indicating whether this object is currently being disposed or already disposed (i.e. <see cref="Dispose()"/> or <see cref="Dispose(bool)"/> is being executed.
        /// </summary>
        public bool IsDisposing
        {
            get { return isDisposing; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Finalizer, which is called by the garbage collector.
        /// </summary>
        ~DisposableObject ( )
        {
            Dispose ( false );
        }

        #region IDisposable Members

        public void Dispose ( )
        {
            try
            {
                Dispose ( true );
            }
            finally
            {
                // This runs in finally, so the finalizer is suppressed even when disposal throws.
                GC.SuppressFinalize ( this );
            }
        }

        #endregion

        protected virtual void Dispose ( bool disposing )
        {
            // Unmanaged resources must always be safety disposed regardless of the value of the disposing parameter.
            if ( isDisposed )
                return;

            // On the finalizer path this is the only step that runs, and isDisposed stays false.
            DisposeUnmanagedResources ( );

            // Dispose of managed resources only when IDisposable.Dispose() was called and only once per instance.
            if ( !disposing || isDisposing )
                return;

            // If Dispose is called again while DisposeManagedResources is still running, it
            // returns after the unmanaged step.
            isDisposing = true;

            try
            {
                DisposeManagedResources ( );
            }
            finally
            {
                // The ordering is important!
                isDisposing = false;
                // Both flags are set before Disposed is raised, so handlers already see IsDisposed
                // as true and IsDisposing as false.
                isDisposed = true;

                if ( disposed != null )
                    disposed ( this, EventArgs.Empty );
            }
        }

        /// <summary>
        /// Releases unmanaged resources (e.g. handles to Win32-API) if there are any in this or a derived class.
        /// </summary>
        protected virtual void DisposeUnmanagedResources ( )
        {
        }

        protected virtual void DisposeManagedResources ( )
        {
        }

        /// <summary>
        /// Checks if the object is already disposed and throws an <see cref="ObjectDisposedException"/>, if so.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The object has already been disposed.</exception>
        protected void ThrowIfDisposed ( )
        {
            if ( IsDisposed )
                throw new ObjectDisposedException ( GetType ( ).Name );
        }

        protected void ThrowIfDisposed ( string message )
        {
            if ( IsDisposed )
                throw new ObjectDisposedException ( GetType ( ).Name, message );
        }
    }
}
