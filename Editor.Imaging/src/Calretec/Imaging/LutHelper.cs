/*
 * Builds lookup tables that map evenly spaced inputs in 0..1 through a curve given as points, by
 * piecewise linear interpolation in a gamma-warped space. Each input position is raised to
 * 1/gamma, looked up on the curve and the result raised back to gamma. One method rounds into
 * ushort and the other keeps floats. The points must be sorted by ascending X, because the segment
 * index only ever moves forward.
 */
using System.Windows;
namespace Calretec.Imaging;
public class LutHelper
{
    public static ushort[] UShortLutFromPoints(IList<Point> points, int inputCount, double gamma)
    {
        var tmpIndex = 0;
        var maxPoint = points[points.Count - 1];
        var output = new ushort[inputCount];
        // Step between entries, so the last entry lands on position 1.0; for 3 entries the
        // positions are 0, 0.5 and 1.
        var dx = (double)(1.0 / (inputCount - 1));
        var position = 0.0;
        for (var i = 0; i < inputCount; i++)
        {
            var x = Math.Pow(position, 1.0 / gamma);
            double y;
            if (x <= points[0].X)
            {
                y = points[0].Y;
            }
            else if (x >= maxPoint.X)
            {
                y = maxPoint.Y;
            }
            else
            {
                // x grows with position for positive gamma, so the search resumes from the last
                // segment instead of starting over.
                while (tmpIndex < points.Count && x > points[tmpIndex + 1].X)
                {
                    tmpIndex++;
                }
                var tmpIndex2 = tmpIndex + 1;
                var d = (x - points[tmpIndex].X) / (points[tmpIndex2].X - points[tmpIndex].X);
                y = points[tmpIndex].Y + d * (points[tmpIndex2].Y - points[tmpIndex].Y);
            }
            // Adding 0.5 before the truncating cast rounds to nearest: with gamma 1 and points
            // (0,0),(1,65535), the middle of 3 entries gives 32767.5, stored as 32768.
            output[i] = (ushort)(Math.Pow(y, gamma) + 0.5);
            position += dx;
        }
        return output;
    }
    public static float[] FloatLutFromPoints(IList<Point> points, int inputCount, double gamma)
    {
        var tmpIndex = 0;
        var maxPoint = points[points.Count - 1];
        var output = new float[inputCount];
        var dx = (double)(1.0 / (inputCount - 1));
        var position = 0.0;
        for (var i = 0; i < inputCount; i++)
        {
            var x = Math.Pow(position, 1.0 / gamma);
            double y;
            if (x <= points[0].X)
            {
                y = points[0].Y;
            }
            else if (x >= maxPoint.X)
            {
                y = maxPoint.Y;
            }
            else
            {
                while (tmpIndex < points.Count && x > points[tmpIndex + 1].X)
                    tmpIndex++;
                var tmpIndex2 = tmpIndex + 1;
                var d = (x - points[tmpIndex].X) / (points[tmpIndex2].X - points[tmpIndex].X);
                y = points[tmpIndex].Y + d * (points[tmpIndex2].Y - points[tmpIndex].Y);
            }
            // Same mapping as the ushort table but without rounding, so fractional values are
            // kept.
            output[i] = (float)Math.Pow(y, gamma);
            position += dx;
        }
        return output;
    }
}
