namespace System.Colorimetry;

/// <summary>
/// Reads the big-endian numbers of ICC profiles.
/// </summary>
public static class BitConverterBE
{
    public static ushort ToUInt16(byte[] value, int startIndex)
    {
        return (ushort)((value[startIndex] << 8) | value[startIndex + 1]);
    }

    public static uint ToUInt32(byte[] value, int startIndex)
    {
        return ((uint)value[startIndex] << 24) | ((uint)value[startIndex + 1] << 16) | ((uint)value[startIndex + 2] << 8) | value[startIndex + 3];
    }

    public static ulong ToUInt64(byte[] value, int startIndex)
    {
        return ((ulong)ToUInt32(value, startIndex) << 32) | ToUInt32(value, startIndex + 4);
    }

    /// <summary>
    /// s15Fixed16Number: a signed 32-bit value with 16 fraction bits.
    /// </summary>
    public static float ToS15Fixed16Number(byte[] value, int startIndex)
    {
        return (int)ToUInt32(value, startIndex) / 65536f;
    }

    /// <summary>
    /// u8Fixed8Number: an unsigned 16-bit value with 8 fraction bits.
    /// </summary>
    public static float ToU8Fixed8Number(byte[] value, int startIndex)
    {
        return ToUInt16(value, startIndex) / 256f;
    }

    /// <summary>
    /// dateTimeNumber: six 16-bit fields, year, month, day, hours, minutes, seconds (UTC).
    /// </summary>
    public static DateTime ToDateTimeNumber(byte[] value, int startIndex)
    {
        int year = ToUInt16(value, startIndex);
        int month = ToUInt16(value, startIndex + 2);
        int day = ToUInt16(value, startIndex + 4);
        int hour = ToUInt16(value, startIndex + 6);
        int minute = ToUInt16(value, startIndex + 8);
        int second = ToUInt16(value, startIndex + 10);
        if (year < 1 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month) || hour > 23 || minute > 59 || second > 59)
            return DateTime.MinValue;
        return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
    }

    /// <summary>
    /// The bytes as upper-case hexadecimal text, e.g. the 16-byte profile ID.
    /// </summary>
    public static string ToString(byte[] value, int startIndex, int length)
    {
        return Convert.ToHexString(value, startIndex, length);
    }
}
