/*
 * Checks two position helpers. A GPS position truncated for storage must still equal a raw
 * position close to it, but not one in the other hemisphere. A face rectangle turned by a quarter
 * and back must return to its origin.
 */
using System.Drawing;
using Xunit;

namespace GraphicProcessor.Tests;

public sealed class PositionTests
{
	[Fact]
	public void A_stored_place_matches_a_raw_position_within_the_truncation()
	{
		var stored = new MetaData_GPS { Latitude = new GPSCoordinate { Degrees = 48.85831 }, LatitudeRef = "N", Longitude = new GPSCoordinate { Degrees = 2.29452 }, LongitudeRef = "W" }.ToDecimalTruncated();
		var near = new MetaData_GPS { Latitude = new GPSCoordinate { Degrees = 48.85839 }, LatitudeRef = "N", Longitude = new GPSCoordinate { Degrees = 2.29458 }, LongitudeRef = "W" };
		var south = new MetaData_GPS { Latitude = new GPSCoordinate { Degrees = 48.85839 }, LatitudeRef = "S", Longitude = new GPSCoordinate { Degrees = 2.29458 }, LongitudeRef = "W" };

		// The raw and stored values differ only in the fifth decimal place, so == is expected to
		// ignore that; the S reference alone makes the second comparison fail.
		Assert.True(stored == near);
		Assert.False(stored == south);
	}

	[Fact]
	public void Face_rectangles_turn_with_the_picture()
	{
		var face = new RectangleF(0.1f, 0.2f, 0.3f, 0.4f);
		var unit = new RectangleF(0, 0, 1, 1);

		RectangleF quarterClockwise = Geometry.RotateRectangle(face, unit, Rotation.Rotate270);
		RectangleF back = Geometry.RotateRectangle(quarterClockwise, unit, Rotation.Rotate90);

		// The expected values fit a clockwise quarter turn of the unit square: X = 1 − (0.2 + 0.4)
		// = 0.4 and Y = old X = 0.1. The last argument is the number of decimal places compared.
		Assert.Equal(0.4f, quarterClockwise.X, 5);
		Assert.Equal(0.1f, quarterClockwise.Y, 5);
		Assert.Equal(face.X, back.X, 5);
		Assert.Equal(face.Y, back.Y, 5);
	}
}
