/*
 * Folder tracking choice: DoNotTrack = 0, Track = 1, SystemDecide = 2.
 */
namespace uStorage;

public enum TrackingFolder_Option
{
    DoNotTrack,
    Track,
    SystemDecide //Default
}
