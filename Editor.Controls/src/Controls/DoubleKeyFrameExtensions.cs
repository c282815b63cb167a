/*
 * Gives a double keyframe's key time as a number of seconds.
 */
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    public static class DoubleKeyFrameExtensions
    {
        public static double Time(this DoubleKeyFrame keyFrame)
        {
            return keyFrame.KeyTime.TimeSpan.TotalSeconds;
        }
    }
}
