using System;

namespace Calretec.Imaging;

/// <summary>
/// Adds more granular state info to IDisposable interface.
/// </summary>
public interface IDisposableEx : IDisposable
{
    /// <summary>
    /// Occurs when the object is disposed by a call to the Dispose method.
    /// </summary>
    event EventHandler Disposed;

    ///<summary>
    /// Gets a value indicating if the Dispose() call is in progress.
    ///</summary>
    /// <value>True if the object is disposing; otherwise false.</value>
    bool IsDisposing { get; }

    /// <summary>
    /// Gets a value indicating whether the object is disposed.
    /// </summary>
    /// <value>True if the object is disposed; otherwise false.</value>
    bool IsDisposed { get; }
}
