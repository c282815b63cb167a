/*
 * Plain flash codes. Both 5 and 7 contain the bit with value 1.
 */
namespace Calretec.Imaging;

public enum FlashMode
{
    PHOTO_FLASH_NONE = 0,
    PHOTO_FLASH_FLASH = 1,
    PHOTO_FLASH_WITHOUTSTROBE = 5,
    PHOTO_FLASH_WITHSTROBE = 7,
}
