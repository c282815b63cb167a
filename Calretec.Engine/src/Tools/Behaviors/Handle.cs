/*
 * Abstract base for hit-testable handles with an integer Identifier; subclasses must implement the
 * matrix-based HitTest, and the zoom-only overload returns false unless overridden.
 */
using System.Windows;

namespace Calretec.Engine.Tools.Behaviors
{
    public abstract class Handle
    {
        public abstract bool HitTest(Point hitPoint, Rect bounds, System.Windows.Media.Matrix matrix, double zoom);

        public int Identifier { get; set; }

        public virtual bool HitTest(Point hitPoint, Rect elementRect, double viewZoom)
        {
            return false;
        }
    }
}
