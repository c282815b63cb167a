/*
 * Holds a date and time as eight 16-bit unsigned fields, each marshalled as an unmanaged U2 in
 * declaration order, and Zero resets every one of them.
 */
using System;
using System.Runtime.InteropServices;

namespace AlreRa
{
    public struct SYSTEMTIME
    {
        [MarshalAs(UnmanagedType.U2)]
        public ushort Year;
        [MarshalAs(UnmanagedType.U2)]
        public ushort Month;
        [MarshalAs(UnmanagedType.U2)]
        public ushort DayOfWeek;
        [MarshalAs(UnmanagedType.U2)]
        public ushort Day;
        [MarshalAs(UnmanagedType.U2)]
        public ushort Hour;
        [MarshalAs(UnmanagedType.U2)]
        public ushort Minute;
        [MarshalAs(UnmanagedType.U2)]
        public ushort Second;
        [MarshalAs(UnmanagedType.U2)]
        public ushort Milliseconds;

        public void Zero()
        {
            // Chained assignment sets all eight fields, including DayOfWeek and Milliseconds, to
            // 0.
            Year = Month = DayOfWeek = Day = Hour = Minute = Second = Milliseconds = 0;
        }
    }
}
