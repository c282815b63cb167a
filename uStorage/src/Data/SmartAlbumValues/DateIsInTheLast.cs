/*
 * Time units for an in-the-last date choice, Day = 0 through Year = 3.
 */
namespace uStorage.Data.SmartAlbumValues;

public enum DateIsInTheLast
{
    Day = 0,
    Week,
    Month,
    Year
}
