/*
 * Flash state bits combined with OR. FlashDidNotFire is zero, so HasFlag on it is always true.
 */
using System;

namespace Calretec.Imaging;

[Flags]
public enum ExifFlashMode
{
    FlashDidNotFire = 0,
    FlashFired = 1,
    StrobeReturnLightDetected = 2,
    StrobeReturnLightNotDetected = 4,
    CompulsoryFlashMode = 8,
    AutoMode = 0x10,
    NoFlashFunction = 0x20,
    RedEyeReductionMode = 0x40,
}
