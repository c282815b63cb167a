/*
 * Overlays a double and a ulong on the same eight bytes, sharing their bits.
 */
using System.Runtime.InteropServices;

static class FloatingPoint
{
    [StructLayout(LayoutKind.Explicit)]
    private struct DoubleAnonymousUnion
    {
        [FieldOffset(0)]
        internal double f64;

        [FieldOffset(0)]
        internal ulong u64;
    }
}
