using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;
/// <summary>
///   Stellt eine <see cref="T:System.Windows.Media.Imaging.WriteableBitmap" />-gestützte Implementierung der Schnittstelle <see cref="T:Calretec.Imaging.BitmapSources.IBitmapTileFactory`1" /> dar.</summary>
public class WriteableBitmapTileFactory : IBitmapTileFactory<WriteableBitmapTile>
{
    /// <summary>
    ///   Initialisiert eine neue Instanz der <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTileFactory" />-Klasse.
    /// </summary>
    public WriteableBitmapTileFactory()
    {
    }

    /// <summary>
    ///   Erstellt eine neue Instanz der <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-Klasse.</summary>
    /// <returns>
    ///   Eine <see cref="T:Calretec.Imaging.BitmapSources.WriteableBitmapTile" />-Instanz für das angegebene Rechteck.</returns>
    public WriteableBitmapTile Create(Int32Rect rect, PixelFormat pixelFormat, BitmapPalette palette)
    {
        // The caller has to call Load before the tile's buffer can be used.
        return new WriteableBitmapTile(rect, pixelFormat, palette);
    }
}
