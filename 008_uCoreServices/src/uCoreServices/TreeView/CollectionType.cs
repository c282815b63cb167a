namespace uCoreServices.TreeView
{
    /// <summary>
    /// Kind of collection a tree node stands for. None is zero, so a default value means no
    /// collection. Values after it count up by one in declared order, so inserting or reordering
    /// members changes the numbers of those that follow.
    /// </summary>
    public enum CollectionType
    {
        None=0,
        Events,
        Photos,
        Faces,
        Places,
        LastEvent,
        LastYear,
        LastImport,
        Flagged,
        Trash,
        Device,
        Folder,
        Album,
        SmartAlbum,
        SmartAlbumBlue,
        FlickrAlbum,
        GoogleAlbum,
        Duplicates,
        Timeline,
        Protected,
        Calendar,
        LiveAlbum,
        iPad,
        iPhone,
        Camera,
        Phone,
        VirtualFolder,
        VirtualFolderNAS,
        VirtualFolderDrive,
        HDR,
        Panoramas,
        Portrait,
        Videos,
        Selfies,
        Screenshots,
        LongExposure,
        Instagram,
        Favorites,
        SmugMugAlbum,
        OpenedFolder,
        Albums,
        Editor,
        RAW,
    }
}
