/*
 * Value input styles with explicit numbers 0 to 7; None is the last one, at 7, not 0.
 */
namespace uStorage.SmartAlbums;

public enum ValueStyle
{
    Text = 0,
    Combo = 1,
    ComboText = 2,
    Date = 3,
    DateRange = 4,
    DateInTheLast = 5,
    GPSPoint = 6,
    None = 7
}
