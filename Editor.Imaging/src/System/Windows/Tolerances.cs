/*
 * Holds a distance tolerance and its square, for comparing squared lengths without square roots.
 */
namespace System.Windows
{
    public static class Tolerances
    {
        public readonly static double DistanceTolerance = 1e-10;
        public readonly static double SquaredDistanceTolerance = DistanceTolerance * DistanceTolerance;
    }
}
