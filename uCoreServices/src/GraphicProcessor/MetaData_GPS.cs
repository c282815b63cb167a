using System.Runtime.Serialization;

namespace GraphicProcessor
{
    /// <summary>
    /// GPS position as EXIF stores it: unsigned degrees/minutes/seconds and a hemisphere reference
    /// ("N"/"S", "E"/"W").
    /// </summary>
    [DataContract]
    public class MetaData_GPS
    {
        [DataMember(Order = 1)] public GPSCoordinate Latitude;

        [DataMember(Order = 2)] public GPSCoordinate Longitude;

        [DataMember(Order = 3)] public string LatitudeRef;

        [DataMember(Order = 4)] public string LongitudeRef;

        /// <summary>
        /// Signed decimal degrees (south and west negative), rounded to 6 places (about 0.1 m) so
        /// that the rounding of stored seconds does not show.
        /// </summary>
        public GPSDecimal ToDecimal() => new GPSDecimal
        {
            Latitude = Signed(Latitude, LatitudeRef, "S"),
            Longitude = Signed(Longitude, LongitudeRef, "W")
        };

        /// <summary>
        /// Signed decimal degrees cut (not rounded) to 4 places (about 11 m), so that
        /// readings a few metres apart give the same place.
        /// </summary>
        public GPSDecimal ToDecimalTruncated()
        {
            GPSDecimal d = ToDecimal();
            return new GPSDecimal { Latitude = GPSDecimal.Truncate(d.Latitude), Longitude = GPSDecimal.Truncate(d.Longitude) };
        }

        private static decimal Signed(GPSCoordinate c, string reference, string negative)
        {
            decimal value = c == null ? 0m : Math.Round((decimal)c.ToDouble(), 6);
            return string.Equals(reference, negative, StringComparison.OrdinalIgnoreCase) ? -value : value;
        }
    }

    /// <summary>
    /// One unsigned GPS coordinate in degrees, minutes and seconds.
    /// </summary>
    [DataContract]
    public class GPSCoordinate
    {
        [DataMember(Order = 1)] public double Degrees;

        [DataMember(Order = 2)] public double Minutes;

        [DataMember(Order = 3)] public double Seconds;

        public double ToDouble() => Degrees + Minutes / 60d + Seconds / 3600d;
    }

    /// <summary>
    /// A position in signed decimal degrees. Equal when both coordinates are equal.
    /// </summary>
    [DataContract]
    public class GPSDecimal
    {
        [DataMember(Order = 1)] public decimal Latitude;

        [DataMember(Order = 2)] public decimal Longitude;

        /// <summary>The position lies outside the world's coordinates (no point on a map).</summary>
        public bool IsOverTheWorld => Math.Abs(Latitude) > 90m || Math.Abs(Longitude) > 180m;

        internal static decimal Truncate(decimal value) => decimal.Truncate(value * 10000m) / 10000m;

        public override bool Equals(object obj) => obj is GPSDecimal o && Latitude == o.Latitude && Longitude == o.Longitude;

        public override int GetHashCode() => HashCode.Combine(Latitude, Longitude);

        public static bool operator ==(GPSDecimal a, GPSDecimal b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(GPSDecimal a, GPSDecimal b) => !(a == b);

        /// <summary>
        /// A stored (truncated) position against a file's raw position: the raw one is truncated
        /// first, the way stored positions were made.
        /// </summary>
        public static bool operator ==(GPSDecimal a, MetaData_GPS b) => a == b?.ToDecimalTruncated();

        public static bool operator !=(GPSDecimal a, MetaData_GPS b) => !(a == b);
    }
}
