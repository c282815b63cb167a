/*
 * Picture attributes a smart album rule can test; None is 0 and the rest count up, so member order
 * fixes each stored value.
 */
namespace uStorage.Data;

public enum SAAttribute
{
    None = 0,
    Album,
    AnyText,
    Description,
    Date,
    DateAdded,
    Event,
    Filename,
    Face,
    Keyword,
    Rating,
    Photo,
    Title,
    CameraModel,
    FileFormat,
    MediaType,
    SharedIn,
    FilePath,

    //MetadataArray
    Aperture,
    Flash,
    FocalLength,
    ISO,
    Lens,
    ShutterSpeed,

    //GPS
    Place
}
