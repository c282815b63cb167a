/*
 * Copies a region of a BitmapSource, or allocates a blank image of a given size and format, into
 * an IppImage that this bitmap owns, then serves those pixels back through CopyPixelsCore.
 * CopyPixelsCore converts them into the caller's buffer in this bitmap's format. Size, format,
 * resolution and a cloned copy of the metadata are kept in fields that the overridden properties
 * return. Cloning copies those fields and builds a new IppImage, so a clone has its own pixel
 * memory. DisposeManagedResources releases the image. Buffer, Stride and GetPtr expose the image's
 * raw memory directly.
 */
using System.Buffers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources;

public class IppMemoryBitmap : CustomBitmap
{
  private IppImage? _image;

  protected int _pixelWidth;
  protected int _pixelHeight;
  protected PixelFormat _pixelFormat;
  protected ImageMetadata? _metadata;
  protected bool _isDownloading;

  protected double _dpiX = 96;
  protected double _dpiY = 96;

  // CreateInstanceCore makes the empty instance a clone is copied into.
  protected IppMemoryBitmap()
  {
  }

  public IppMemoryBitmap(int pixelWidth, int pixelHeight, PixelFormat pixelFormat)
  {
    _image = new IppImage(pixelWidth, pixelHeight, IPP.GetIppFormat(pixelFormat), new Int32Thickness(), pixelFormat.IsRGB());
    _pixelWidth = pixelWidth;
    _pixelHeight = pixelHeight;
    _pixelFormat = pixelFormat;
  }

  public IppMemoryBitmap(BitmapSource source, Int32Rect sourceRect)
  {
    // Reading IsDownloading can throw on some sources. Any exception is swallowed, and the source
    // is then treated as fully loaded.
    bool isDownloading = false;

    try
    {
      isDownloading = source.IsDownloading;
    }
    catch (Exception)
    {
    }

    if (isDownloading)
    {
      throw new ArgumentException();
    }

    // The requested rect is clipped to the source. For example, a 100×50 source with rect
    // (90,40,20,20) yields (90,40,10,10); a rect wholly outside yields an empty size and throws
    // below.
    sourceRect = sourceRect.Intersect(source.Bounds());

    if (sourceRect.Width == 0 || sourceRect.Height == 0)
    {
      throw new ArgumentOutOfRangeException();
    }

    _pixelWidth = sourceRect.Width;
    _pixelHeight = sourceRect.Height;
    _pixelFormat = source.Format;
    _dpiX = source.DpiX;
    _dpiY = source.DpiY;

    // The Metadata getter may throw NotSupportedException, and metadata that is not BitmapMetadata
    // becomes null through the cast; either way the bitmap carries no metadata.
    try
    {
      _metadata = source.Metadata as BitmapMetadata;
    }
    catch (NotSupportedException)
    {
    }

    if (_metadata != null)
    {
      // A separate copy keeps later changes to the source's metadata from showing up here.
      _metadata = _metadata.Clone();
    }

    if (isDownloading)
    {
      RegisterDownloadEventSource(source);
    }
    else
    {
      _image = new IppImage(source, sourceRect, 0);

      // The IppImage's actual size takes precedence over the clipped rect, so PixelWidth and
      // PixelHeight describe the pixels really stored.
      if (_image.Width != _pixelWidth || _image.Height != _pixelHeight)
      {
        _pixelWidth = _image.Width;
        _pixelHeight = _image.Height;
      }
    }
  }

  public IppMemoryBitmap(BitmapSource source) : this(source, source.Bounds())
  {
  }

  public nint Buffer
  {
    get
    {
      return _image.Buffer;
    }
  }

  public int BufferSize
  {
    get
    {
      return _image.BufferSize;
    }
  }

  public int Stride
  {
    get
    {
      return _image.Stride;
    }
  }

  public override bool IsDownloading
  {
    get
    {
      return _isDownloading;
    }
  }

  public override int PixelWidth
  {
    get
    {
      return _pixelWidth;
    }
  }

  public override int PixelHeight
  {
    get
    {
      return _pixelHeight;
    }
  }

  public override double DpiX
  {
    get
    {
      return _dpiX;
    }
  }

  public override double DpiY
  {
    get
    {
      return _dpiY;
    }
  }

  public override PixelFormat Format
  {
    get
    {
      return _pixelFormat;
    }
  }

  public override BitmapPalette Palette
  {
    get
    {
      return null;
    }
  }

  public override ImageMetadata Metadata
  {
    get
    {
      return _metadata;
    }
  }

  protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
  {
    // With no image, the caller's buffer is left untouched; otherwise pixels are converted into
    // the layout that Format names.
    _image?.ConvertPixels(sourceRect, buffer, bufferSize, stride, IPP.GetIppFormat(Format), Format.IsRGB());
  }

  protected override void OnSourceDownloadCompleted(object? sender, EventArgs e)
  {
    BitmapSource source = (BitmapSource)sender;
    // The whole of the finished source is taken, not the rect the constructor was given.
    _image = new IppImage(source, source.Bounds(), 0);

    _isDownloading = false;

    base.OnSourceDownloadCompleted(sender, e);
  }

  public nint GetPtr(int x, int y)
  {
    // Address = Buffer + y·Stride + x·bytes per pixel, with no bounds check. For example, with
    // Stride 1600 and 16-byte pixels, (2,3) gives Buffer + 4800 + 32.
    return Buffer + (y * Stride) + (x * Format.BytesPerPixel());
  }


  #region Freezable

  public new IppMemoryBitmap Clone()
  {
    return (IppMemoryBitmap)base.Clone();
  }

  public new IppMemoryBitmap CloneCurrentValue()
  {
    return (IppMemoryBitmap)base.CloneCurrentValue();
  }

  protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
  {
    IppMemoryBitmap source = (IppMemoryBitmap)sourceBitmap;

    // The sizes, format and resolution are copied, the pixel image is copied into a new image,
    // and the metadata is cloned below.
    _pixelWidth = source._pixelWidth;
    _pixelHeight = source._pixelHeight;
    _pixelFormat = source._pixelFormat;
    _dpiX = source._dpiX;
    _dpiY = source._dpiY;
    _isDownloading = source._isDownloading;

    if (source._image != null)
      _image = new IppImage(source, source.Bounds(), 0);

    if (source._metadata == null)
      return;

    // Metadata is copied to match the Freezable request: current or base value, frozen or
    // modifiable.
    if (useCurrentValue)
    {
      if (willBeFrozen)
        _metadata = (ImageMetadata)source._metadata.GetCurrentValueAsFrozen();
      else
        _metadata = (ImageMetadata)source._metadata.CloneCurrentValue();
    }
    else
    {
      if (willBeFrozen)
        _metadata = (ImageMetadata)source._metadata.GetAsFrozen();
      else
        _metadata = source._metadata.Clone();
    }
  }

  protected override void DisposeManagedResources()
  {
    // After this, CopyPixelsCore writes nothing because _image is null.
    if (_image != null)
    {
      _image.Dispose();
      _image = null;
    }

    base.DisposeManagedResources();
  }

  protected override bool FreezeCore(bool isChecking)
  {
    // Only the metadata needs freezing; when only checking, its CanFreeze decides.
    if (_metadata != null)
    {
      if (isChecking)
        return _metadata.CanFreeze;
      else
        _metadata.Freeze();
    }

    return true;
  }

  #endregion
}
