/*
 * Inpaints a square hole in a 32 × 32 image whose left half is red and right half blue. It then
 * checks that the hole is filled with red-like pixels, that its mask is cleared, and that pixels
 * outside the hole are unchanged.
 */
using Calretec.Imaging.ContentAware;
using Calretec.Imaging.Utils;
using Xunit;

namespace Editor.Imaging.Tests;

public class InpaintTests
{
    private static MaskedImage TwoColourImageWithHole()
    {
        var image = new Bgra8[32, 32];
        var mask = new bool[32, 32];
        for (int x = 0; x < 32; x++)
        {
            for (int y = 0; y < 32; y++)
            {
                // Arrays are indexed [x, y], so columns 0 to 15 are red (R 200) and columns 16 to
                // 31 are blue (B 200).
                image[x, y] = x < 16 ? new Bgra8 { R = 200, G = 10, B = 10, A = 255 } : new Bgra8 { R = 10, G = 10, B = 200, A = 255 };
            }
        }
        // A hole inside the red half, its pixels set to black.
        for (int x = 4; x < 8; x++)
        {
            for (int y = 12; y < 16; y++)
            {
                image[x, y] = new Bgra8 { A = 255 };
                mask[x, y] = true;
            }
        }
        return new MaskedImage(image, mask);
    }

    [Fact]
    public void FillsTheHoleFromItsSurroundingsAndKeepsKnownPixels()
    {
        var inpaint = new Inpaint();
        inpaint.DoInpaint(TwoColourImageWithHole(), 3);

        MaskedImage result = inpaint.Target;
        Assert.Equal(32, result.Width);
        Assert.Equal(32, result.Height);
        for (int x = 4; x < 8; x++)
        {
            for (int y = 12; y < 16; y++)
            {
                // The hole lies wholly inside the red half, so a fill taken from its neighbourhood
                // must be high in red and low in blue.
                Assert.InRange(result.Image[x, y].R, 180, 255);
                Assert.InRange(result.Image[x, y].B, 0, 30);
                Assert.False(result.Mask[x, y]);
            }
        }
        // (20, 20) lies in the blue half and (0, 0) in the red, both outside the hole.
        Assert.Equal(200, result.Image[20, 20].B);
        Assert.Equal(200, result.Image[0, 0].R);
    }
}
