/*
 * Mirrors native color value layouts. It has one 64-byte union whose members all start at offset
 * zero, plus one struct per color model built from 16-bit channels.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal static partial class ColorStructs
{
    /// <summary>
    /// Every member overlays the same bytes, so writing Rgb changes what Gray, Cmyk and the others
    /// read. Size = 64 fixes the struct at 64 bytes, even though the largest view declared here is
    /// 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 64)]
    public struct Color
    {
        [FieldOffset(0)]
        public GrayColor Gray;

        [FieldOffset(0)]
        public RgbColor Rgb;

        [FieldOffset(0)]
        public CmykColor Cmyk;

        [FieldOffset(0)]
        public XyzColor Xyz;

        [FieldOffset(0)]
        public YxyColor Yxy;

        [FieldOffset(0)]
        public LabColor Lab;

        [FieldOffset(0)]
        public Generic3Channel Gen3Channel;

        [FieldOffset(0)]
        public NamedColor Named;

        [FieldOffset(0)]
        public HiFiColor HiFi;
    }

    public struct NamedColor
    {
        public ushort Index;
    }

    public struct GrayColor
    {
        public ushort Gray;
    }

    public struct XyzColor
    {
        public ushort X;

        public ushort Y;

        public ushort Z;
    }

    public struct CmykColor
    {
        public ushort Cyan;

        public ushort Magenta;

        public ushort Yellow;

        public ushort Black;
    }

    public struct LabColor
    {
        public ushort L;

        public ushort A;

        public ushort B;
    }

    public struct Generic3Channel
    {
        public ushort Channel1;

        public ushort Channel2;

        public ushort Channel3;
    }

    public struct YxyColor
    {
        public ushort Y;

        public ushort SmallX;

        public ushort SmallY;
    }

    public struct HiFiColor
    {
        public ChannelBuffer Channels;

        /// <summary>
        /// Reserves eight bytes but names only one, so only the first channel byte can be reached
        /// by name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        [UnsafeValueType]
        public struct ChannelBuffer
        {
            public byte Value;
        }
    }

    public struct RgbColor
    {
        public ushort Red;

        public ushort Green;

        public ushort Blue;
    }
}
