namespace uStorage;

// These enumerations are for type of the link (PictureFile + PictureFileFirstPath tables) + their naming prefixes are unique, so we can easly sort them or filter them + "Picture_To_Parent" type may be assigned also to virtual tables (LAST12MONTHS + LastImport !)
public enum LinkType
{
    /// <summary>
    /// Value 2 and value 6 are not used; the numbers may be stored, so existing values must not be
    /// renumbered.
    /// </summary>
    PictureFile_To_Parent = 1, // now virtual tables only + i wont add virtual tables to Parent (nestedFolder) for scanning performance. Virtual tag depends on record Picture/Folder table (only albums are virual at the folder tables)

    // folder sets album to folders //
    Album_To_Folder = 3,

    // folder sets folder to folders so we will have hierarchyFolders on the level as records too or we can send "last modified" additional parameter to the folder level tables //
    FolderA_Inside_FolderB = 4,

    // uPhoto DB -> dbSafe -> storage anonymous ID -> virtual address //
    Safe_To_DbBase = 5,

    // Info (TimeLine == bool) if the event is excluded from TimeLine //
    Event_Is_ExcludedFromTimeline = 7,

    // Event To Folder-EventSet + "set range" (EventRange + SetObjId > 0) !!!!! // !!! //
    Event_To_EventSet = 8,

    // Faces //
    Person_To_FaceCluster = 9, // Person kmen (více fotek stejná osoba)
    /// <summary>
    /// Face_To_Picture links a face to the picture it was found in, and Person_To_FaceCluster links
    /// a person to a face cluster.
    /// </summary>
    Face_To_Picture = 10
}
