/*
 * Builds the EXIF block as a little-endian TIFF with three directories laid out back to back:
 * IFD0, then Exif, then GPS, each followed by its out-of-line values. It wraps the block in an
 * APP1 segment after the start marker, adds two fixed segments and filler, and writes the bytes to
 * the folder. All offsets are computed with Size before anything is serialized, so Ifd must lay
 * bytes out exactly as Size counts them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GraphicProcessor.Tests;

/// <summary>
/// Writes a small JPEG whose EXIF block (little-endian TIFF) has camera, orientation, software,
/// date taken, CustomRendered and a GPS position; the scan data is filler (metadata readers and
/// writers do not decode it).
/// </summary>
internal static class TestJpeg
{
	/// <summary>
	/// Count is the number of values of Type, not a byte count: ASCII counts characters including
	/// the NUL, and rationals count pairs. Value holds the bytes as stored.
	/// </summary>
	private sealed record Entry(ushort Tag, ushort Type, uint Count, byte[] Value);

	public static string Write(string folder, string name = "photo.jpg")
	{
		var gps = new List<Entry>
		{
			Ascii(0x0001, "N"), Rationals(0x0002, (48, 1), (51, 1), (2994, 100)),
			Ascii(0x0003, "W"), Rationals(0x0004, (2, 1), (17, 1), (4020, 100))
		};
		var exif = new List<Entry> { Ascii(0x9003, "2021:06:15 14:30:00"), Short(0xA401, 8) };
		var ifd0 = new List<Entry>
		{
			Ascii(0x010F, "TestMake"), Ascii(0x0110, "TestCam 100"), Short(0x0112, 6), Ascii(0x0131, "Firmware 1.0"),
			Long(0x8769, 0), Long(0x8825, 0)
		};
		// Offsets count from the first byte of the TIFF header: 8 header bytes, then IFD0, with
		// each later directory starting where the previous one's Size ends.
		uint exifAt = 8 + Size(ifd0), gpsAt = exifAt + Size(exif);
		// The pointer entries start as 0 because the offsets depend on IFD0's size. A 4-byte Long
		// sits inline, so replacing its value leaves that size unchanged.
		ifd0[4] = Long(0x8769, exifAt);
		ifd0[5] = Long(0x8825, gpsAt);
		// The byte order mark II, the magic 42, and the offset 8 of the first directory, which
		// sits right after this header.
		var tiff = new List<byte> { (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0 };
		tiff.AddRange(Ifd(ifd0, 8));
		tiff.AddRange(Ifd(exif, exifAt));
		tiff.AddRange(Ifd(gps, gpsAt));

		var jpeg = new List<byte> { 0xFF, 0xD8 };
		// The six-byte Exif prefix comes before the TIFF, so every offset above stays relative to
		// the TIFF header rather than to the file.
		byte[] app1 = Encoding.ASCII.GetBytes("Exif\0\0").Concat(tiff).ToArray();
		Segment(jpeg, 0xE1, app1);
		Segment(jpeg, 0xC0, new byte[] { 8, 0, 24, 0, 32, 1, 1, 0x11, 0 });
		Segment(jpeg, 0xDA, new byte[] { 1, 1, 0, 0, 63, 0 });
		// Filler scan bytes, then the end-of-image marker.
		jpeg.AddRange(new byte[] { 0x12, 0x34, 0x56, 0x78, 0xFF, 0xD9 });
		string path = Path.Combine(folder, name);
		File.WriteAllBytes(path, jpeg.ToArray());
		return path;
	}

	private static void Segment(List<byte> jpeg, byte marker, byte[] body)
	{
		// The big-endian length counts its own two bytes but not the marker: a 9-byte body gives
		// 11, written as 0x00 0x0B.
		int length = body.Length + 2;
		jpeg.AddRange(new byte[] { 0xFF, marker, (byte)(length >> 8), (byte)length });
		jpeg.AddRange(body);
	}

	private static Entry Ascii(ushort tag, string text)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(text + "\0");
		return new Entry(tag, 2, (uint)bytes.Length, bytes);
	}

	private static Entry Short(ushort tag, ushort value) => new(tag, 3, 1, BitConverter.GetBytes(value));

	private static Entry Long(ushort tag, uint value) => new(tag, 4, 1, BitConverter.GetBytes(value));

	/// <summary>
	/// Each rational is 8 bytes, numerator then denominator, so three of them make 24 bytes, too
	/// many to sit inline.
	/// </summary>
	private static Entry Rationals(ushort tag, params (uint num, uint den)[] values) =>
		new(tag, 5, (uint)values.Length, values.SelectMany(v => BitConverter.GetBytes(v.num).Concat(BitConverter.GetBytes(v.den))).ToArray());

	/// <summary>
	/// Odd lengths gain one byte so the next out-of-line value starts at an even offset: 9 bytes
	/// count as 10.
	/// </summary>
	private static int Padded(byte[] value) => value.Length + (value.Length & 1);

	/// <summary>
	/// A directory takes 2 count bytes, 12 bytes per entry and 4 next-offset bytes, plus the padded
	/// values longer than 4 bytes. The Exif list, with its one 20-byte text, is 6 + 24 + 20 = 50.
	/// </summary>
	private static uint Size(List<Entry> entries) => (uint)(6 + 12 * entries.Count + entries.Where(e => e.Value.Length > 4).Sum(e => Padded(e.Value)));

	private static byte[] Ifd(List<Entry> entries, uint at)
	{
		var head = new List<byte>(BitConverter.GetBytes((ushort)entries.Count));
		var data = new List<byte>();
		// Out-of-line values start right after the entry table and the 4-byte next-directory
		// offset, matching Size.
		uint dataAt = at + 6 + 12 * (uint)entries.Count;
		foreach (Entry e in entries)
		{
			head.AddRange(BitConverter.GetBytes(e.Tag));
			head.AddRange(BitConverter.GetBytes(e.Type));
			head.AddRange(BitConverter.GetBytes(e.Count));
			// Values of up to 4 bytes are stored inline, zero-filled to 4; longer ones get an
			// offset into the data area.
			if (e.Value.Length <= 4)
				head.AddRange(e.Value.Concat(new byte[4 - e.Value.Length]));
			else
			{
				head.AddRange(BitConverter.GetBytes(dataAt + (uint)data.Count));
				data.AddRange(e.Value);
				if ((e.Value.Length & 1) == 1)
					data.Add(0);
			}
		}
		// A zero next-directory offset ends the chain; the data area follows it.
		head.AddRange(new byte[4]);
		return head.Concat(data).ToArray();
	}
}
