/*
 * Flickr upload size choices: Small = 0, Medium = 1, Original = 2.
 */
namespace uStorage.Data;

public enum FlickrUploadResize
{
    Small,
    Medium,
    Original,
}
