/*
 * Builds a minimal ICC profile byte by byte and checks that ICCProfile reads its header, its tag
 * table and two of its tags. A second test checks that a tag count too large for the data is
 * refused with InvalidDataException.
 */
using System;
using System.Colorimetry;
using Xunit;

namespace Editor.Imaging.Tests;

public class IccProfileTests
{
    /// <summary>
    /// Writes the value big-endian, most significant byte first, which is how ICC profiles store
    /// numbers.
    /// </summary>
    private static void PutUInt32(byte[] b, int offset, uint value)
    {
        b[offset] = (byte)(value >> 24);
        b[offset + 1] = (byte)(value >> 16);
        b[offset + 2] = (byte)(value >> 8);
        b[offset + 3] = (byte)value;
    }

    /// <summary>
    /// s15Fixed16 keeps 16 fraction bits, so 0.9642 × 65536 = 63190.3 is stored as 63190. The cast
    /// through int keeps negative values in two's complement.
    /// </summary>
    private static void PutS15Fixed16(byte[] b, int offset, double value) => PutUInt32(b, offset, (uint)(int)Math.Round(value * 65536));

    /// <summary>
    /// A display profile with a gamma 2.2 red curve and a red colorant tag.
    /// </summary>
    private static byte[] BuildProfile()
    {
        // The layout is a 128-byte header, a 4-byte tag count, two 12-byte tag entries, a 16-byte
        // curv tag and a 20-byte XYZ tag: 192 bytes, with the curve at offset 156 and the XYZ tag
        // at 172.
        var b = new byte[128 + 4 + 2 * 12 + 16 + 20];
        PutUInt32(b, 0, (uint)b.Length);
        PutUInt32(b, 12, 0x6D6E7472); // 'mntr'
        PutUInt32(b, 16, 0x52474220); // 'RGB '
        PutUInt32(b, 20, 0x58595A20); // 'XYZ '
        PutUInt32(b, 36, 0x61637370); // 'acsp'
        PutS15Fixed16(b, 68, 0.9642);
        PutS15Fixed16(b, 72, 1.0);
        PutS15Fixed16(b, 76, 0.8249);
        // Each tag entry that follows holds a signature, the tag's offset and its size, in that
        // order.
        PutUInt32(b, 128, 2);
        int curve = 128 + 4 + 24;
        int xyz = curve + 16;
        PutUInt32(b, 132, 0x72545243); // 'rTRC'
        PutUInt32(b, 136, (uint)curve);
        PutUInt32(b, 140, 14);
        PutUInt32(b, 144, 0x7258595A); // 'rXYZ'
        PutUInt32(b, 148, (uint)xyz);
        PutUInt32(b, 152, 20);
        PutUInt32(b, curve, 0x63757276); // 'curv'
        // A count of one means the value after it is a single gamma rather than a table of points.
        PutUInt32(b, curve + 8, 1);
        b[curve + 12] = 0x02;           // u8Fixed8 2.2 = 0x0233
        b[curve + 13] = 0x33;
        PutUInt32(b, xyz, 0x58595A20);  // 'XYZ '
        PutS15Fixed16(b, xyz + 8, 0.4361);
        PutS15Fixed16(b, xyz + 12, 0.2225);
        PutS15Fixed16(b, xyz + 16, 0.0139);
        return b;
    }

    [Fact]
    public void HeaderAndTagsAreParsed()
    {
        var profile = new ICCProfile(BuildProfile());

        Assert.Equal(DeviceClassEnum.DisplayDevice, profile.DeviceClass);
        Assert.Equal(ColorSpaceSignature.rgbData, profile.ColorSpace);
        Assert.Equal(1.0f, profile.Illuminant.Y, 3);
        Assert.Equal(0.4361f, profile.RedPrimary.X, 3);
        Assert.False(profile.IsRedTRCParametricCurve);
        float[] trc = profile.RedTRC;
        Assert.Single(trc);
        // 0x0233 is 2 + 51/256 = 2.199, which is why that value is expected rather than 2.2.
        Assert.Equal(2.199f, trc[0], 2);
    }

    [Fact]
    public void TooManyTagsAreRejected()
    {
        byte[] bytes = BuildProfile();
        // A count of 1000 needs a 12,000-byte tag table, far beyond the 192 bytes built.
        PutUInt32(bytes, 128, 1000);
        Assert.Throws<System.IO.InvalidDataException>(() => new ICCProfile(bytes));
    }
}
