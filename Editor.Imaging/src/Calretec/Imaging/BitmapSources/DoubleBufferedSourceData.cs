/*
 * Wraps a WriteableBitmap and turns writes into change notifications. Lock and TryLock raise a
 * nesting count, and AddDirtyRect records each changed region. When the outermost Unlock finds
 * recorded regions, it raises Changing while the bitmap is still locked, clears the record,
 * unlocks, and then raises Changed. The WritePixels and SetImageData paths write into the bitmap
 * and record the region inside their own Lock and Unlock pair. A write made inside an outer lock
 * therefore defers its events until that lock ends.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class DoubleBufferedSourceData
{
    private          WriteableBitmap      _source           = null!;
    /// <summary>
    /// Nesting depth of Lock and TryLock calls. Every successful lock must be matched by exactly
    /// one Unlock, because the unsigned count wraps if it goes below zero.
    /// </summary>
    private          uint                 _lockCount;
    /// <summary>
    /// Regions recorded since the last notifying Unlock; a non-empty list is what makes the
    /// outermost Unlock raise events.
    /// </summary>
    private readonly List<Int32Rect>      _updatedPixels    = new List<Int32Rect>();
    private          Int32Rect            _updatedBounds;

    /// <summary>
    /// Copies the current pixels of another instance; its event handlers and pending dirty regions
    /// are not carried over.
    /// </summary>
    public DoubleBufferedSourceData(DoubleBufferedSourceData mask)
    {
        _source = mask.Source.CloneCurrentValue();
    }

    public DoubleBufferedSourceData(BitmapSource bitmapSource)
    {
        _source = new WriteableBitmap(bitmapSource);
    }

    public DoubleBufferedSourceData(int pixelWidth, int pixelHeight, PixelFormat pixelFormat)
    {
        _source = new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, pixelFormat, null);
    }

    public int PixelWidth => _source.PixelWidth;
    public int PixelHeight => _source.PixelHeight;

    public void Lock()
    {
        _source.Lock();
        _lockCount++;
    }

    /// <summary>
    /// When the lock times out the count is left unchanged and false is returned; Unlock must
    /// then not be called.
    /// </summary>
    public bool TryLock(Duration timeout)
    {
        if (!_source.TryLock(timeout))
            return false;

        _lockCount++;
        return true;
    }

    /// <summary>
    /// skipChanging suppresses only Changing; the record is still cleared and Changed is still
    /// raised. Changing fires before the WriteableBitmap is unlocked, and Changed fires after it.
    /// </summary>
    public void Unlock(bool skipChanging = false)
    {
        var changed = false;

        _lockCount--;
        if (_lockCount==0 && _updatedPixels.Count > 0)
        {
            if (!skipChanging)
                RaiseChanging();
            changed = true;
            
            _updatedPixels.Clear();
            _updatedBounds = Int32Rect.Empty;
        }

        _source.Unlock();

        if (!changed)
            return;

        OnChanged();
    }

    public PixelFormat Format => _source.Format;

    public IntPtr Buffer => _source.BackBuffer;

    /// <summary>
    /// Size in bytes of the whole back buffer, which is the stride times the pixel height.
    /// </summary>
    public int BufferSize => _source.BackBufferStride * _source.PixelHeight;

    public int BufferStride => _source.BackBufferStride;

    /// <summary>
    /// WriteableBitmap only accepts AddDirtyRect while it is locked, so call this between Lock and
    /// Unlock. The first region after a flush sets the bounds, and later ones are unioned into
    /// them: (0,0,10,10) then (5,5,10,10) gives (0,0,15,15).
    /// </summary>
    public void AddDirtyRect(Int32Rect dirtyRect)
    {
        _source.AddDirtyRect(dirtyRect);
        _updatedPixels.Add(dirtyRect);

        if (_updatedPixels.Count == 1)
            _updatedBounds = dirtyRect;
        else
            _updatedBounds = Int32RectExtensions.Union(_updatedBounds, dirtyRect);
    }

    public WriteableBitmap Source => _source;

    public event EventHandler? Changing;

    public event EventHandler? Changed;

    public void RaiseChanged()
    {
        OnChanged();
    }

    private void OnChanged()
    {
        if (Changed is null)
            return;
            
        Changed(this, EventArgs.Empty);
    }

    private void RaiseChanging()
    {
        if (Changing is null)
            return;
            
        Changing(this, EventArgs.Empty);
    }

    public DoubleBufferedSourceData Clone()
    {
        return new DoubleBufferedSourceData(this);
    }

    public void WritePixels(Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
    {
        _source.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
        // The Lock and Unlock pair records the destination region and, when no outer lock is held,
        // raises the events.
        Lock();
        {
            // The dirty region keeps the source rectangle's size but sits at the destination
            // offset.
            var realDestinationRect = sourceRect;
            realDestinationRect.X = destinationX;
            realDestinationRect.Y = destinationY;
            AddDirtyRect(realDestinationRect);
        }
        Unlock();
    }

    public void WritePixels(Int32Rect sourceRect, WriteableBitmap writeableBitmap, int destinationX, int destinationY)
    {
        // Locks the source bitmap so its back buffer can be read directly during the copy.
        writeableBitmap.Lock();
        WritePixels(sourceRect, writeableBitmap.BackBuffer, writeableBitmap.BackBufferStride * writeableBitmap.PixelHeight, writeableBitmap.BackBufferStride,
            destinationX, destinationY);
        writeableBitmap.Unlock();
    }

    public void WritePixels(Int32Rect sourceRect, BitmapSource bitmapSource, int destinationX, int destinationY)
    {
        // Any BitmapSource that is not already a WriteableBitmap is first copied into a new one.
        var writeableBitmap = bitmapSource as WriteableBitmap ?? new WriteableBitmap(bitmapSource);
        WritePixels(sourceRect, writeableBitmap, destinationX, destinationY);
    }

    public ImageData GetImageData(Int32Rect sourceRect, PixelFormat pixelFormat)
    {
        return _source.GetImageData(sourceRect, pixelFormat);
    }

    public void SetImageData(Int32Rect sourceRect, ImageData imageData, int destinationX, int destinationY)
    {
        // On a format mismatch the data is converted into a temporary that is disposed afterwards;
        // the recursive call then takes the direct-write branch.
        if (imageData.Format != _source.Format)
        {
            using (var temporary = imageData.Convert(_source.Format))
                SetImageData(sourceRect, temporary, destinationX, destinationY);
        }
        else
        {
            WritePixels(sourceRect, imageData.Buffer, imageData.BufferSize, imageData.Stride, destinationX, destinationY);
        }
    }

    public Int32Rect Bounds { get { return new Int32Rect(0, 0, PixelWidth, PixelHeight); } }

}
