namespace System;

/// <summary>
///     32-bit integer helper extension methods.
/// </summary>
public static class IntHelper
{
    /// <summary>
    /// Rounds up to even, does not check for overflow.
    /// </summary>
    public static uint RoundUp2(this uint x) => (x + 1u) & ~1u;

    /// <summary>
    /// Rounds up to 4 bytes, does not check for overflow.
    /// </summary>
    public static uint RoundUp4(uint x) => (x + 3u) & ~3u;

    /// <summary>
    /// Rounds up to 8 bytes, does not check for overflow.
    /// </summary>
    public static uint RoundUp8(this uint x) => (x + 7u) & ~7u;

    /// <summary>
    /// Rounds up to 16 bytes, does not check for overflow.
    /// </summary>
    public static uint RoundUp16(this uint x) => (x + 15u) & ~15u;

    /// <summary>
    /// Rounds up to 32 bytes, does not check for overflow.
    /// </summary>
    public static uint RoundUp32(this uint x) => (x + 31u) & ~31u;

    /// <summary>
    /// Rounds up to 64 bytes, does not check for overflow.
    /// </summary>
    public static uint RoundUp64(this uint x) => (x + 63u) & ~63u;

    /// <summary>
    /// Rounds up to 128 bytes, does not check for overflow.
    /// </summary>
    public static uint RoundUp128(this uint x) => (x + 127u) & ~127u;

    /// <summary>
    /// Rounds up to 4096 bytes, does not check for overflow.
    /// </summary>
    public static uint RoundUp4096(this uint x) => (x + 4095u) & ~4095u;

    /// <summary>
    /// Rounds down to even.
    /// </summary>
    public static uint RoundDown2(this uint x) => x & ~1u;

    /// <summary>
    /// Rounds down to 4 bytes.
    /// </summary>
    public static uint RoundDown4(this uint x) => x & ~3u;

    /// <summary>
    /// Rounds down to 8 bytes.
    /// </summary>
    public static uint RoundDown8(this uint x) => x & ~7u;

    /// <summary>
    /// Rounds down to 16 bytes.
    /// </summary>
    public static uint RoundDown16(this uint x) => x & ~15u;

    /// <summary>
    /// Rounds down to 32 bytes.
    /// </summary>
    public static uint RoundDown32(this uint x) => x & ~31u;

    /// <summary>
    /// Rounds down to 64 bytes.
    /// </summary>
    public static uint RoundDown64(this uint x) => x & ~63u;

    /// <summary>
    /// Rounds down to 128 bytes.
    /// </summary>
    public static uint RoundDown128(this uint x) => x & ~127u;

    /// <summary>
    /// Returns true if the int is completely aligned by the specified power.
    /// </summary>
    public static bool IsAligned(this int p, int bytes)
    {
        // A power-of-two bytes makes bytes - 1 a mask of the low bits, so the remainder must be
        // zero. Zero bytes gives an all-ones mask, true only for zero.
        p &= bytes - 1;
        return p == 0;
    }

    /// <summary>
    /// Returns true if the uint is completely aligned by the specified power.
    /// </summary>
    public static bool IsAligned(this uint p, int bytes)
    {
        // Same mask rule as the int overload, cast to uint so the high bit of the mask is kept.
        p &= (uint)(bytes - 1);
        return p == 0;
    }

    /// <summary>
    /// Returns true if the long is completely aligned by the specified power.
    /// </summary>
    public static bool IsAligned(this long p, int bytes)
    {
        // The int mask widens to long with sign extension, so for a power-of-two bytes only the
        // low bits are tested.
        p &= bytes - 1;
        return p == 0;
    }

    /// <summary>
    /// Returns the absolute value of the 32-bit signed integer.
    /// </summary>
    public static int Abs(this int value)
    {
        if (value >= 0)
        {
            return value;
        }

        // For int.MinValue the negation overflows and wraps back to int.MinValue unless checked
        // arithmetic is on.
        return -value;
    }

    /// <summary>
    /// Returns true when the value has more than its lowest set bit set.
    /// </summary>
    public static bool IsPowerOfTwo(this int v) => (v & ((v) - 1)) != 0;

    /// <summary>
    /// Returns this number unless it is already a power of two, in which case it returns the next power of two.
    /// </summary>
    public static int NextPowerOfTwo(this int v)
    {
        // IsPowerOfTwo is true when more than one bit is set, so this branch runs for zero and for
        // single-bit values. Example: 8 gives 16, 12 gives 12, 0 gives 0.
        if (!v.IsPowerOfTwo())
        {
            return v << 1;
        }

        return v;
    }

    /// <summary>
    /// Clamps the value between min and max.
    /// </summary>
    public static int Clamp(this int value, int min, int max)
    {
        // When min is greater than max, values below min still return min.
        if (value < min)
        {
            return min;
        }

        if (value > max)
        {
            return max;
        }

        return value;
    }

    /// <summary>
    /// Returns the smaller of the two values.
    /// </summary>
    public static int Min(this int value, int value2)
    {
        // Equal values return value2, which is the same number.
        if (value < value2)
        {
            return value;
        }

        return value2;
    }

    /// <summary>
    /// Returns the larger of the two values.
    /// </summary>
    public static int Max(this int value, int value2)
    {
        if (value > value2)
        {
            return value;
        }

        return value2;
    }
}
