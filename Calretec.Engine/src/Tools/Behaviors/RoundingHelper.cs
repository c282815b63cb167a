namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// Rounds transform values before they are stored on an element, so that a drag does not leave
    /// floating-point noise in the settings.
    /// </summary>
    public static class RoundingHelper
    {
        public static double RoundAngle(double angle)
        {
            return Math.Round(angle, 3);
        }

        public static double RoundLength(double length)
        {
            return Math.Round(length, 6);
        }

        public static double RoundScale(double scale)
        {
            return Math.Round(scale, 6);
        }
    }
}
