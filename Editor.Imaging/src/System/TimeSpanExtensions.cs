/*
 * Extension methods that interpolate, clamp, scale and snap TimeSpan values; all but Clamp compute
 * in double seconds and convert back through TimeSpan.FromSeconds.
 */
using System.Windows;

namespace System
{
    public static class TimeSpanExtensions
    {
        public static TimeSpan Lerp(this TimeSpan a, TimeSpan b, double s)
        {
            return TimeSpan.FromSeconds(a.TotalSeconds + ((b - a).TotalSeconds * s));
        }

        public static TimeSpan Clamp(this TimeSpan t, TimeSpan min, TimeSpan max)
        {
            return t < min ? min : (t > max) ? max : t;
        }

        public static TimeSpan Scale(this TimeSpan t, double s)
        {
            return TimeSpan.FromSeconds(t.TotalSeconds * s);
        }

        /// <summary>
        /// Rounds to the nearest multiple of rate seconds: 1.26 s at rate 0.5 gives 3 steps, so 1.5
        /// s.
        /// </summary>
        public static TimeSpan Snap(this TimeSpan t, double rate)
        {
            return TimeSpan.FromSeconds(((long)(t.TotalSeconds / rate + 0.5)) * rate);
        }
    }
}
