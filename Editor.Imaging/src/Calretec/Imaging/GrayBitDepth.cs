/*
 * Depth values are 1, 2 and 4, and Bit8 and Bit16 are aliases.
 */
namespace Calretec.Imaging;

public enum GrayBitDepth
{
    EightBit = 1,
    SixteenBit = 2,
    ThirtyTwoBit = 4,
    Bit8 = EightBit,
    Bit16 = SixteenBit
}
