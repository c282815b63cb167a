/*
 * Exposure program codes, from NotDefined at zero through LandscapeMode at eight.
 */
namespace Calretec.Imaging;

public enum ExifExposureProgram
{
    NotDefined,
    Manual,
    NormalProgram,
    AperturePriority,
    ShutterPriority,
    CreativeProgram,
    ActionProgram,
    PortraitMode,
    LandscapeMode,
}
