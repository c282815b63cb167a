/*
 * Dispose helpers that do nothing when there is no disposable object.
 */
using System;



namespace Calretec.Controls.IO
{
    public static class DisposeHelper
    {
        /// <summary>
        /// Disposes the object safely by type-testing the object.
        /// </summary>
        public static void SafeDispose ( ref object obj )
        {
            // A non-disposable object is left alone and the caller's reference is kept.
            if ( obj == null || !( obj is IDisposable ) )
                return;

            ( ( IDisposable ) obj ).Dispose ( );

            // Clearing the caller's variable makes a second call a no-op.
            obj = null;
        }

        public static void SafeDispose<T> ( ref T obj )
        where T : class, IDisposable
        {
            if ( obj == null )
                return;

            obj.Dispose ( );

            obj = null!;
        }

        public static void SafeDispose<T> ( Lazy<T> obj )
        where T : class, IDisposable
        {
            // Checking IsValueCreated avoids creating the value only to dispose it.
            if ( !obj.IsValueCreated )
                return;

            obj.Value.Dispose ( );
        }
    }
}
