using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources;
/// <summary>Represents a <see cref="T:System.Windows.Media.Imaging.WriteableBitmap" />-based <see cref="T:Calretec.Imaging.BitmapSources.IBitmapTile" />.</summary>
public class WriteableBitmapTile : IBitmapTile
{
    private WriteableBitmap bitmap;
    private Int32Rect sourceRect;
    private Int32Rect sourceRectWithOverlap;
    private PixelFormat pixelFormat;
    private BitmapPalette palette;
    private int overlapX;
    private int overlapY;

    /// <summary>
    ///   Initializes a new instance of the <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" /> class.</summary>
    public WriteableBitmapTile(Int32Rect sourceRect, PixelFormat pixelFormat, BitmapPalette palette)
    {
        this.palette = palette;
        this.sourceRect = sourceRect;
        sourceRectWithOverlap = sourceRect;
        this.pixelFormat = pixelFormat;
        // Without an overlap rectangle, both rectangles are the same and there is no margin.
        overlapX = overlapY = 0;
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" /> class.</summary>
    public WriteableBitmapTile(Int32Rect sourceRect, Int32Rect sourceRectWithOverlap, PixelFormat pixelFormat, BitmapPalette palette)
    {
        this.palette = palette;
        this.sourceRect = sourceRect;
        this.sourceRectWithOverlap = sourceRectWithOverlap;
        this.pixelFormat = pixelFormat;
        // The margin is measured only on the top and left sides; sourceRectWithOverlap is expected
        // to contain sourceRect.
        overlapX = sourceRect.X - sourceRectWithOverlap.X;
        overlapY = sourceRect.Y - sourceRectWithOverlap.Y;
    }

    /// <summary>
    ///   Ruft das Rechteck der Kachel ab.</summary>
    /// <value>
    ///   Das auf <see cref="T:System.Windows.Media.Imaging.BitmapSource" />-<see langword="origin" /> bezogene Kachelrechteck.</value>
    public Int32Rect SourceRect => sourceRect;

    /// <summary>
    ///   Ruft der Quell-<see cref="T:System.Windows.Media.Imaging.WriteableBitmap" /> ab.</summary>
    /// <value>
    ///   Der Quell-<see cref="T:System.Windows.Media.Imaging.WriteableBitmap" />.</value>
    public WriteableBitmap Source => bitmap;

    /// <summary>
    ///   Gets the source <see cref="T:System.Windows.Int32Rect" /> of the tile with overlapping.</summary>
    public Int32Rect SourceRectWithOverlap => sourceRectWithOverlap;

    /// <summary>
    ///   Ruft den Zeiger auf den Puffer des <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-s ab.</summary>
    /// <value>
    ///   Eine <see cref="T:System.IntPtr" />, die auf den <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-Puffer verweist.</value>
    public nint Buffer => bitmap.BackBuffer;

    /// <summary>
    ///   Ruft den Abstand des <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-Puffers ab.</summary>
    /// <value>
    ///   Der Abstand des <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-Puffers in Bytes.</value>
    /// <remarks>
    ///   Der Abstand gibt die Anzahl von Pixeln in Byte an, die die einzelnen Zeilen in einem Puffer überspannen.</remarks>
    public int BufferStride => bitmap.BackBufferStride;

    /// <summary>
    ///   Ruft den Puffer-Größe des <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-s ab.</summary>
    /// <value>
    ///   Die Puffer-Größe des <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-s in Bytes.</value>
    public int BufferSize => bitmap.BackBufferStride * bitmap.PixelHeight;

    /// <summary>
    ///   Ruft einen Wert ab, der angibt, ob dieses <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" /> geladen wurde.</summary>
    /// <value>
    ///   <see langword="true" />, wenn dieses <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" /> geladen wurde; andernfalls <see langword="false" />.</value>
    public bool IsLoaded => bitmap != null;

    /// <summary>
    ///   Lädt dieses <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />.</summary>
    /// <exception cref="T:System.InvalidOperationException">Diese <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-Instanz ist bereits geladen.</exception>
    public void Load(bool init = false)
    {
        // A second Load would quietly replace the existing pixels, so it is refused.
        if (bitmap != null)
            throw new InvalidOperationException(Class.Runtime.GetString(1699773711));
        // The bitmap covers the overlap rectangle, so pixel coordinates are relative to
        // sourceRectWithOverlap, not to sourceRect.
        bitmap = new WriteableBitmap(sourceRectWithOverlap.Width, sourceRectWithOverlap.Height, 96.0, 96.0, pixelFormat, palette);
        if (!init)
            return;
        // With init set, the back buffer is zeroed under Lock and marked dirty so WPF shows the
        // cleared contents.
        bitmap.Lock();
        MemoryUtil.ZeroMemory(bitmap.BackBuffer, bitmap.BackBufferStride * bitmap.PixelHeight);
        bitmap.AddDirtyRect(bitmap.Bounds());
        bitmap.Unlock();
    }

    /// <summary>Gibt den Quell-<see cref="T:System.Windows.Media.Imaging.WriteableBitmap" /> frei.</summary>
    /// <exception cref="T:System.InvalidOperationException">Die <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-Instanz ist nicht geladen.</exception>
    public void Unload()
    {
        if (bitmap == null)
            throw new InvalidOperationException(Class.Runtime.GetString(1699773733));
        // Drops the reference only; the WriteableBitmap is reclaimed by the garbage collector.
        bitmap = null;
    }

    /// <summary>
    ///   Kopiert Pixeldaten aus dem dargestellten Bereich des <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />s an einen bestimmten Pufferzeiger. Es ist die Aufgabe des Aufrufers, die ausreichende Zuweisung des Puffers und deren anschließende Freigabe zu gewährleisten.</summary>
    /// <param name="sourceRect">Bestimmt einen Bereich der Pixel, die in den Puffer kopiert werden.</param>
    /// <param name="buffer">Gibt den zu verwendenden Zielpufferzeiger an.</param>
    /// <param name="bufferSize">Die Größe des Zielpuffer-Bits.</param>
    /// <param name="stride">Die Anzahl der Bytes pro Pixelzeile.</param>
    public void CopyPixels(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        // If the tile is unloaded this returns without writing, so the caller's buffer keeps
        // whatever was in it.
        if (!IsLoaded)
            return;
        bitmap.CopyPixels(sourceRect, buffer, bufferSize, stride);
    }

    /// <summary>
    ///   Schreibt Pixel in einen Bereich des Quell-<see cref="T:System.Windows.Media.Imaging.WriteableBitmap" />s.</summary>
    /// <param name="sourceRect">Gibt den Bereich der Pixel an, der kopiert wird.</param>
    /// <param name="source">Der Quell-Buffer.</param>
    /// <param name="destinationX">Die x-Koordinate, bei der mit dem Schreiben begonnen wird.</param>
    /// <param name="destinationY">Die y-Koordinate, bei der mit dem Schreiben begonnen wird.</param>
    public void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY)
    {
        // The WritePixels overloads do not check IsLoaded; calling them before Load throws a
        // NullReferenceException.
        bitmap.WritePixels(sourceRect, source, destinationX, destinationY);
    }

    /// <summary>
    ///   Schreibt Pixel in einen Bereich des Quell-<see cref="T:System.Windows.Media.Imaging.WriteableBitmap" />s.</summary>
    /// <param name="sourceRect">Gibt den Bereich der Pixel an, der kopiert wird.</param>
    /// <param name="source">Der Quell-Buffer.</param>
    /// <param name="destinationX">Die x-Koordinate, bei der mit dem Schreiben begonnen wird.</param>
    /// <param name="destinationY">Die y-Koordinate, bei der mit dem Schreiben begonnen wird.</param>
    public void WritePixels(Int32Rect sourceRect, IBitmapTile source, int destinationX, int destinationY)
    {
        // Reads the other tile's whole back buffer, so that tile has to be loaded.
        bitmap.WritePixels(sourceRect, source.Buffer, source.BufferSize, source.BufferStride, destinationX, destinationY);
    }

    /// <summary>
    ///   Schreibt Pixel in einen Bereich des Quell-<see cref="T:System.Windows.Media.Imaging.WriteableBitmap" />s.</summary>
    /// <param name="sourceRect">Gibt den Bereich der Pixel an, der kopiert wird.</param>
    /// <param name="sourceBuffer">Der Quell-Buffer.</param>
    /// <param name="sourceBufferSize">Die Größe des Quell-Buffers.</param>
    /// <param name="sourceBufferStride">Der Abstand des Quell-Buffers in Bytes.</param>
    /// <param name="destinationX">Die x-Koordinate, bei der mit dem Schreiben begonnen wird.</param>
    /// <param name="destinationY">Die y-Koordinate, bei der mit dem Schreiben begonnen wird.</param>
    public void WritePixels(Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
    {
        bitmap.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
    }
}
