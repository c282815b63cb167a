/*
 * Sharing channels: None = 0, then Email, GooglePhotos and Flickr numbered 1 to 3.
 */
namespace uStorage;

public enum SharedEvent_Type
{
    None = 0,
    Email,
    GooglePhotos,
    Flickr,
}
