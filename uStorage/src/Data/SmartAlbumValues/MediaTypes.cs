/*
 * Media kinds, Video = 0 through Portrait = 3, numbered by declaration order.
 */
namespace uStorage.Data.SmartAlbumValues;

public enum MediaTypes
{
    Video = 0,
    HDR,
    Panorama,
    Portrait
}
