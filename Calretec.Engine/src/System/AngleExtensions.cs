namespace System
{
    public static class AngleExtensions
    {
        /// <summary>
        /// The angle rounded to the nearest multiple of step (in degrees), e.g. 37 with step 15
        /// gives 30.
        /// </summary>
        public static double SnapToAngle(this double angle, double step)
        {
            return Math.Round(angle / step) * step;
        }
    }
}
