/*
 * Checks colour maths of Calretec.Imaging: that the sRGB and ProPhoto matrices keep white, XYZ to
 * Lab conversion against a D65 white, and RGB to HSB conversion. Each check compares known values
 * or round trips within a few decimal places.
 */
using System;
using System.Windows.Media;
using Calretec.Imaging;
using Xunit;

namespace Editor.Imaging.Tests;

public class ColorSpaceTests
{
    [Fact]
    public void SrgbWhiteMapsToThePcsWhite()
    {
        dng_matrix toPcs = dng_space_sRGB.Instance.MatrixToPCS;
        var white = new dng_vector_3(1, 1, 1);
        // Mapping sRGB white (1, 1, 1) through the matrix must land on the PCS white point, to six
        // places.
        dng_vector pcs = toPcs * (dng_vector)white;
        dng_vector_3 expected = dng_xy_coord.PCStoXYZ;
        for (int i = 0; i < 3; i++)
            Assert.Equal(expected[i], pcs[i], 6);
    }

    [Fact]
    public void ProPhotoToSrgbKeepsWhite()
    {
        dng_matrix m = dng_matrices.ProPhotoRGBToSRGB;
        for (int row = 0; row < 3; row++)
            Assert.Equal(1.0, m[row][0] + m[row][1] + m[row][2], 6);
    }

    [Fact]
    public void WhiteIsLightnessHundredAndRoundTrips()
    {
        XYZ white = Illuminant.D65.GetRefWhite();
        Lab lab = default;
        ColorUtility.XYZ2Lab(white, ref lab, white);
        Assert.Equal(100f, lab.L, 3);
        Assert.Equal(0f, lab.a, 3);

        var grey = new XYZ(0.2f, 0.21f, 0.23f);
        ColorUtility.XYZ2Lab(grey, ref lab, white);
        XYZ back = default;
        ColorUtility.Lab2XYZ(lab, ref back, white);
        Assert.Equal(grey.X, back.X, 4);
        Assert.Equal(grey.Z, back.Z, 4);
    }

    [Fact]
    public void HsbRoundTripsThroughRgb()
    {
        var rgb = new RGB(0.8f, 0.3f, 0.1f);
        HSB hsb = default;
        ColorUtility.RgbToHsb(rgb, ref hsb);
        RGB back = default;
        ColorUtility.HsbToRgb(hsb, ref back);
        Assert.Equal(rgb.Red, back.Red, 4);
        Assert.Equal(rgb.Green, back.Green, 4);
        Assert.Equal(rgb.Blue, back.Blue, 4);
        // Equal components have no hue, so a grey gives null rather than 0.
        Assert.Null(ColorUtility.sRgbToHue(0.5f, 0.5f, 0.5f));
    }
}
