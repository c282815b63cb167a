/*
 * Sharing services, numbered by declaration order: Flickr = 0, Google = 1, SmugMug = 2.
 */
namespace uStorage.Data.SmartAlbumValues;

public enum ShareTargets
{
    Flickr = 0,
    Google,
    SmugMug
}
