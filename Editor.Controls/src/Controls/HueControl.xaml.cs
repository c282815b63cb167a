/*
 * Defines HSV, a value type with three doubles set together by its constructor.
 */
using System.Windows;

namespace Calretec.Controls
{
    public struct HSV
    {
        public double H, S, V;

        public HSV(double h, double s, double v)
        {
            H = h; S = s; V = v;
        }

    }
}
