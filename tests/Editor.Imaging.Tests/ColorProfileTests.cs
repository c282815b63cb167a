using System.Colorimetry;
using Calretec.Imaging;
using Xunit;

namespace Editor.Imaging.Tests;

public class ColorProfileTests
{
    /// <summary>
    /// The engine lists this profile for every picture without an embedded one
    /// (new ICCProfile(dng_space_sRGB.Instance.ICCProfileBytes)): a display RGB profile of sRGB.
    /// </summary>
    [Fact]
    public void SrgbSpaceGivesItsDisplayProfile()
    {
        var profile = new ICCProfile(dng_space_sRGB.Instance.ICCProfileBytes);

        Assert.Equal(DeviceClassEnum.DisplayDevice, profile.DeviceClass);
        Assert.Equal(ColorSpaceSignature.rgbData, profile.ColorSpace);
        Assert.Equal("sRGB IEC61966-2.1", profile.Description);
        Assert.Equal(0.9642, profile.Illuminant.X, 0.0005);
        Assert.Equal(0.2225, profile.RedPrimary.Y, 0.0005);
        Assert.Equal(0.7169, profile.GreenPrimary.Y, 0.0005);
        float[] curve = profile.RedTRC;
        Assert.Equal(0.214, curve[curve.Length / 2], 0.001);
    }
}
