/*
 * Lists album kinds; values count up from Folder = 0, so inserting or reordering members renumbers
 * the later ones.
 */
namespace uStorage.Data.Albums;

public enum AlbumType
{
    Folder = 0,
    Event,

    Last12Months,
    LastImport,
    Tagged,
    Trash,
    Camera,

    RSSFeed,

    StreamBinary,

    GoogleAlbumsSet,
    FlickrAlbumsSet,

    Section,
    Favorites,

    SmugMugAlbumsSet,

    CalendarYear,
    CalendarMonth,

    Holiday
}
