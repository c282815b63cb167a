/*
 * Distance units, Miles = 0 or Kilometers = 1, numbered by declaration order.
 */
namespace uStorage.Data.SmartAlbumValues;

public enum DistanceMeasure
{
    Miles = 0,
    Kilometers
}
