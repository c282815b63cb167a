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
    Folder
}
