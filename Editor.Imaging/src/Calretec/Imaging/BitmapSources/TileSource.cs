/*
 * Declares an empty public class in the BitmapSources namespace.
 */
namespace Calretec.Imaging.BitmapSources;

public class TileSource
{
    
}
