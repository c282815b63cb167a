/*
 * Extension helpers that append a single open line segment, or a closed four-sided rectangle
 * figure, to a StreamGeometryContext.
 */
using System.Windows.Media;
using System.Windows;

namespace Calretec.Engine.Adorners
{
    public static class StreamGeometryContextExtensions
    {
        public static void AddLine(this StreamGeometryContext ctx, Point lineStart, Point lineEnd)
        {
            // The figure is open and unfilled, so only the one stroked segment shows.
            ctx.BeginFigure(lineStart, isFilled: false, isClosed: false);
            ctx.LineTo(lineEnd, isStroked: true, isSmoothJoin: false);
        }
        public static void AddRectangle(this StreamGeometryContext ctx, Rect rect, bool isFilled)
        {
            // isClosed draws the fourth side back to TopLeft, which is why only three LineTo calls
            // follow.
            ctx.BeginFigure(rect.TopLeft, isFilled, isClosed: true);

            ctx.LineTo(rect.TopRight, isStroked: true, isSmoothJoin: true);
            ctx.LineTo(rect.BottomRight, isStroked: true, isSmoothJoin: true);
            ctx.LineTo(rect.BottomLeft, isStroked: true, isSmoothJoin: true);
        }
    }

}
