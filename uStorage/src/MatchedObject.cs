namespace uStorage;

/// <summary>
/// Says what kind of object a search hit refers to.
/// </summary>
public enum MatchedObject
{
    None,
    Person,
    Location,
    PictureParent, // .NET File object type is object + "name" + other info as well
    Folder,
    // Kinds of text matches the search box offers.
    Faces,
    Comments,
    Titles,
    DateTaken,
    DateAdded,
    FullText
}
