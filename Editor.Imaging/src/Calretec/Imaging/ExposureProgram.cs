/*
 * Constants numbered zero through eight in declared order, with ulong as the underlying type. Each
 * one has the same number as the member in the same position of ExifExposureProgram.
 */
namespace Calretec.Imaging;

/// <summary>
/// Possible PHOTO_EXPOSUREPROGRAM constants.
/// </summary>
public enum ExposureProgram : ulong
{
    PHOTO_EXPOSUREPROGRAM_UNKNOWN,
    PHOTO_EXPOSUREPROGRAM_MANUAL,
    PHOTO_EXPOSUREPROGRAM_NORMAL,
    PHOTO_EXPOSUREPROGRAM_APERTURE,
    PHOTO_EXPOSUREPROGRAM_SHUTTER,
    PHOTO_EXPOSUREPROGRAM_CREATIVE,
    PHOTO_EXPOSUREPROGRAM_ACTION,
    PHOTO_EXPOSUREPROGRAM_PORTRAIT,
    PHOTO_EXPOSUREPROGRAM_LANDSCAPE
}
