/*
 * Declares kernel32 memory routines used by the map's constructors: RtlZeroMemory clears a newly
 * allocated delta table and RtlMoveMemory copies another map's table into it.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using global::Calretec.Imaging;

namespace Calretec.Imaging
{
    partial class dng_hue_sat_map
    {

        [DllImport("kernel32", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        static extern void RtlZeroMemory(IntPtr destination, UIntPtr size);

        [DllImport("kernel32", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        static extern void RtlMoveMemory(IntPtr Destination, IntPtr Source, UIntPtr Length);
    }
}
