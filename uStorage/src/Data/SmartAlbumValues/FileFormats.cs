/*
 * File format values, Jpeg = 0 through Affinity = 6, numbered by declaration order.
 */
namespace uStorage.Data.SmartAlbumValues;

public enum FileFormats
{
    Jpeg = 0,
    Bmp,
    Gif,
    Png,
    RAW,
    Movie,
    Affinity
}
