/*
 * A BitmapSource whose pixels are produced by code in subclasses, which override the sizes,
 * CopyPixelsCore, CopyCore and the two dispose hooks. Both array overloads of CopyPixels pin the
 * array and funnel into the IntPtr overload, so the disposal check and the empty-rectangle rule
 * apply to every read. A bitmap can follow a source that is still downloading and re-raise that
 * source's completion or failure as its own. Disposal runs once, and the Disposed event is raised
 * only by an explicit Dispose call.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging;

/// <summary>
/// Base of the bitmaps this library computes itself. WPF reads pixels through the virtual
/// CopyPixels, which is routed to CopyPixelsCore; the Freezable copy methods are routed to
/// CopyCore, and a new instance is made through the type's parameterless constructor.
/// </summary>
public abstract class CustomBitmap : BitmapSource, IDisposableEx
{
    protected CustomBitmap()
    {
    }

    /// <summary>
    /// The finalizer passes false, so only DisposeUnmanagedResources runs and Disposed is not
    /// raised.
    /// </summary>
    ~CustomBitmap()
    {
        Dispose(false);
    }

    #region Description

    /// <summary>
    /// With these defaults an empty request resolves to a 0 by 0 area, so subclasses must override
    /// both sizes.
    /// </summary>
    public override int PixelWidth => 0;

    public override int PixelHeight => 0;

    public override PixelFormat Format => PixelFormats.Default;

    public override double DpiX => 96;

    public override double DpiY => 96;

    public override BitmapPalette Palette => null;

    public override ImageMetadata Metadata => null;

    /// <summary>
    /// Pixels this bitmap needs around a requested area to compute it.
    /// </summary>
    public virtual int DesiredBorder => 0;

    /// <summary>
    /// The border needed by this bitmap and every bitmap it pulls from.
    /// </summary>
    public virtual int CumulatedDesiredBorder => DesiredBorder;

    #endregion

    #region Pixels

    public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        // ReadPreamble performs the Freezable read check on thread access before any pixels are
        // touched.
        ReadPreamble();
        ThrowIfDisposed();
        // An empty rectangle means the whole bitmap; on a 640 by 480 bitmap Int32Rect.Empty
        // becomes (0, 0, 640, 480).
        if (sourceRect.IsEmpty)
            sourceRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
        CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
    }

    public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
    {
        ReadPreamble();
        if (pixels == null)
            throw new ArgumentNullException(nameof(pixels));
        if (sourceRect.IsEmpty)
            sourceRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
        // The sizes are in bytes: an int[] of 1000 elements gives 4000, and checked makes an
        // overflowing product throw instead of wrapping.
        int elementSize = Marshal.SizeOf(pixels.GetType().GetElementType());
        int bufferSize = checked(pixels.Length * elementSize);
        // The offset is a byte offset and may equal bufferSize, which leaves zero bytes for the
        // copy.
        if (offset < 0 || offset > bufferSize)
            throw new ArgumentOutOfRangeException(nameof(offset));
        // Pinning stops the garbage collector from moving the array while its raw address is
        // written through; the finally block releases the pin even if the copy throws.
        GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        try
        {
            IntPtr buffer = handle.AddrOfPinnedObject() + offset;
            // Going through the IntPtr overload also applies the disposed check, which this
            // overload does not make itself.
            CopyPixels(sourceRect, buffer, bufferSize - offset, stride);
        }
        finally
        {
            handle.Free();
        }
    }

    public override void CopyPixels(Array pixels, int stride, int offset)
    {
        CopyPixels(new Int32Rect(0, 0, PixelWidth, PixelHeight), pixels, stride, offset);
    }

    /// <summary>
    /// Writes the pixels of sourceRect into buffer, row by row with the given stride.
    /// </summary>
    protected virtual void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
    }

    #endregion

    #region Download

    private BitmapSource _downloadEventSource;

    /// <summary>
    /// Listens to a source that is still downloading; OnSourceDownloadCompleted runs when it is done.
    /// </summary>
    protected void RegisterDownloadEventSource(BitmapSource source)
    {
        // The previous source is unsubscribed first, so a replaced source can no longer call back
        // into this bitmap.
        if (_downloadEventSource != null)
        {
            _downloadEventSource.DownloadCompleted -= OnSourceDownloadCompleted;
            _downloadEventSource.DownloadFailed -= OnSourceDownloadFailed;
        }
        _downloadEventSource = source;
        // A null or already finished source is stored without handlers, so IsDownloading is false
        // at once.
        if (source != null && source.IsDownloading)
        {
            source.DownloadCompleted += OnSourceDownloadCompleted;
            source.DownloadFailed += OnSourceDownloadFailed;
        }
    }

    protected virtual void OnSourceDownloadCompleted(object sender, EventArgs e)
    {
        // The handlers are detached before listeners run, so one registration completes only once.
        if (_downloadEventSource != null)
        {
            _downloadEventSource.DownloadCompleted -= OnSourceDownloadCompleted;
            _downloadEventSource.DownloadFailed -= OnSourceDownloadFailed;
            _downloadEventSource = null;
        }
        _downloadCompleted?.Invoke(this, e);
        // WritePostscript raises the Freezable change notification, so users of this bitmap see
        // the new pixels.
        WritePostscript();
    }

    protected virtual void OnSourceDownloadFailed(object sender, ExceptionEventArgs e)
    {
        _downloadFailed?.Invoke(this, e);
    }

    private EventHandler _downloadCompleted;
    private EventHandler<ExceptionEventArgs> _downloadFailed;

    public override event EventHandler DownloadCompleted
    {
        // WritePreamble rejects changes to a frozen instance and checks thread access before the
        // handler list changes.
        add { WritePreamble(); _downloadCompleted += value; }
        remove { WritePreamble(); _downloadCompleted -= value; }
    }

    public override event EventHandler<ExceptionEventArgs> DownloadFailed
    {
        add { WritePreamble(); _downloadFailed += value; }
        remove { WritePreamble(); _downloadFailed -= value; }
    }

    public override bool IsDownloading => _downloadEventSource != null && _downloadEventSource.IsDownloading;

    #endregion

    #region Freezable

    protected override Freezable CreateInstanceCore()
    {
        // Passing true allows a non-public parameterless constructor; a subclass without any
        // parameterless constructor makes cloning throw.
        return (Freezable)Activator.CreateInstance(GetType(), true);
    }

    protected override void CloneCore(Freezable sourceFreezable)
    {
        base.CloneCore(sourceFreezable);
        // The base copy runs first, and the two flags mark which of the four Freezable copy paths
        // called CopyCore.
        CopyCore((CustomBitmap)sourceFreezable, false, false);
    }

    protected override void CloneCurrentValueCore(Freezable sourceFreezable)
    {
        base.CloneCurrentValueCore(sourceFreezable);
        CopyCore((CustomBitmap)sourceFreezable, true, false);
    }

    protected override void GetAsFrozenCore(Freezable sourceFreezable)
    {
        base.GetAsFrozenCore(sourceFreezable);
        CopyCore((CustomBitmap)sourceFreezable, false, true);
    }

    protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
    {
        base.GetCurrentValueAsFrozenCore(sourceFreezable);
        CopyCore((CustomBitmap)sourceFreezable, true, true);
    }

    /// <summary>
    /// Copies the state of source into this new instance; every subclass adds its own fields.
    /// </summary>
    protected virtual void CopyCore(CustomBitmap source, bool useCurrentValue, bool willBeFrozen)
    {
    }

    #endregion

    #region Dispose

    public event EventHandler Disposed;

    public bool IsDisposing { get; private set; }

    public bool IsDisposed { get; private set; }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // This guard turns a repeated or re-entrant call into a no-op.
        if (IsDisposed || IsDisposing)
            return;
        IsDisposing = true;
        try
        {
            if (disposing)
                DisposeManagedResources();
            DisposeUnmanagedResources();
        }
        finally
        {
            // The finally block marks the object disposed even if a hook throws, so a later
            // Dispose does not retry.
            IsDisposing = false;
            IsDisposed = true;
        }
        // The event fires after the flags are set, so handlers already see IsDisposed as true.
        if (disposing)
            Disposed?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void DisposeManagedResources()
    {
    }

    protected virtual void DisposeUnmanagedResources()
    {
    }

    protected void ThrowIfDisposed()
    {
        if (IsDisposed)
            throw new ObjectDisposedException(GetType().Name);
    }

    #endregion
}
