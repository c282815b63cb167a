namespace uCoreServices.Enumerations
{
    /// <summary>
    /// How a thumbnail is drawn: the plain picture or one of the album, folder, person and safe
    /// frames.
    /// </summary>
    public enum SpecialEffect
    {
        Normal,
        Image,
        File,
        Folder,
        SmartAlbum,
        FlickrAlbum,
        CalendarMonth,
        CalendarYear,
        Person,
        PersonName,
        Safe,
        Shine,
        Orange
    }
}
