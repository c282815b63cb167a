/*
 * Extends Rect with tolerance comparison, conversion to integer rectangles under several rounding
 * rules, named anchor points, per-side inflation, aspect constraining, quarter-turn rotation
 * within a canvas, and Stretch-based fitting. Every fitting method goes through
 * GetStretchedDimensions with a zero stroke. The methods differ in which rectangle supplies the
 * available size, which supplies the bounds, and where the result is placed. Constrain uses
 * SizeExtensions.Constrain and keeps the rectangle's center fixed.
 */
using System.Windows.Media;

namespace System.Windows
{
    public static class RectExtensions
    {
        public static bool IsClose (this Rect rect1, Rect rect2) => 
            rect1.X.IsClose (rect2.X) &&
            rect1.Y.IsClose (rect2.Y) &&
            rect1.Width.IsClose (rect2.Width) &&
            rect1.Height.IsClose (rect2.Height);

        /// <summary>
        /// Builds the integer rect from its corners rather than from width and height: the top-left
        /// goes through AsInt32PointTruncate and the bottom-right through AsInt32PointCeiling, and
        /// the size is the difference between them.
        /// </summary>
        public static Int32Rect AsInt32Rect(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;

            Int32Point tl = rect.TopLeft.AsInt32PointTruncate();
            Int32Point br = rect.BottomRight.AsInt32PointCeiling();

            return new Int32Rect (tl.X, tl.Y, br.X - tl.X, br.Y - tl.Y);
        }

        /// <summary>
        /// Floors position and size separately, so the right edge is not recomputed: (0.6, 0.6,
        /// 2.6, 2.6) gives (0, 0, 2, 2), which ends at 2 although the source ends at 3.2. Because
        /// this is Floor, a negative X of −0.5 becomes −1.
        /// </summary>
        public static Int32Rect AsInt32RectTruncate(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;

            return new Int32Rect
            (
                (int)Math.Floor(rect.X), (int)Math.Floor(rect.Y),
                (int)Math.Floor(rect.Width), (int)Math.Floor(rect.Height)
            );
        }

        /// <summary>
        /// Math.Round uses its default midpoint-to-even rule here, so 2.5 becomes 2 and 3.5 becomes
        /// 4, with each field rounded on its own.
        /// </summary>
        public static Int32Rect AsInt32RectRound(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;

            return new Int32Rect
            (
                 (int)Math.Round(rect.X), (int)Math.Round(rect.Y),
                 (int)Math.Round(rect.Width), (int)Math.Round(rect.Height)
            );
        }

        public static Int32Rect AsInt32RectCeiling(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;

            return new Int32Rect
            (
                 (int)Math.Ceiling(rect.X), (int)Math.Ceiling(rect.Y),
                 (int)Math.Ceiling(rect.Width), (int)Math.Ceiling(rect.Height)
            );
        }

        /// <summary>
        /// Mirrors AsInt32Rect: the top-left goes through AsInt32PointCeiling and the bottom-right
        /// through AsInt32PointTruncate.
        /// </summary>
        public static Int32Rect AsInt32RectRoundIn(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;

            Int32Point tl = rect.TopLeft.AsInt32PointCeiling();
            Int32Point br = rect.BottomRight.AsInt32PointTruncate();

            return new Int32Rect (tl.X, tl.Y, br.X - tl.X, br.Y - tl.Y);
        }

        public static Int32Rect AsInt32RectRoundOut(this Rect rect) => 
            rect.IsEmpty ? Int32Rect.Empty : rect.AsInt32Rect();

        public static Point Center(this Rect rect) => new(rect.X + rect.Width * 0.5, rect.Y + rect.Height * 0.5);

        /// <summary>
        /// origin is a fraction of the size, not an absolute point: (0.5, 0.5) gives the same point
        /// as Center(), and (1, 1) gives the bottom-right.
        /// </summary>
        public static Point Center(this Rect rect, Point origin) => new(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);

        /// <summary>
        /// A zero height gives infinity, or NaN when the width is also zero, by plain
        /// floating-point division.
        /// </summary>
        public static double Aspect(this Rect rect) => rect.Width / rect.Height;

        public static Point RelativePoint(this Rect rect, Point origin) => new(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);

        public static Point RelativePoint(this Rect rect, double x, double y) => new(rect.X + rect.Width * x, rect.Y + rect.Height * y);

        public static Point TopLeft(this Rect rect) => new(rect.X, rect.Y);

        public static Point TopRight(this Rect rect) => new(rect.X + rect.Width, rect.Y);

        public static Point BottomLeft(this Rect rect) => new(rect.X, rect.Y + rect.Height);

        public static Point BottomRight(this Rect rect) => new(rect.X + rect.Width, rect.Y + rect.Height);

        public static Point TopCenter(this Rect rect) => new(rect.X + rect.Width * 0.5, rect.Y);

        public static Point BottomCenter(this Rect rect) => new(rect.X + rect.Width * 0.5, rect.Y + rect.Height);

        public static Point MiddleLeft(this Rect rect) => new(rect.X, rect.Y + rect.Height * 0.5);

        public static Point MiddleRight(this Rect rect) => new(rect.X + rect.Width, rect.Y + rect.Height * 0.5);

        /// <summary>
        /// Math.Truncate rounds toward zero, so (−1.7, 2.7) becomes (−1, 2).
        /// </summary>
        public static Point SnapToPixels(this Point point) => new(Math.Truncate(point.X), Math.Truncate(point.Y));

        public static Rect Inflate(this Rect rect, Thickness thickness) =>
            rect.Inflate (thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);

        /// <summary>
        /// Each argument moves its own edge outward, and negative values move it inward. Example:
        /// (10, 10, 20, 20) with left 2, top 3, right 4, bottom 5 becomes (8, 7, 26, 28). An empty
        /// input throws.
        /// </summary>
        public static Rect Inflate(this Rect r, double left, double top, double right, double bottom)
        {
            Rect result = r;

            if (result.IsEmpty)
                throw new InvalidOperationException("Cannot call Inflate on a rectangle that isEmpty.");

            result.X -= left;
            result.Y -= top;
            result.Width  += left;
            result.Width  += right;
            result.Height += top;
            result.Height += bottom;

            // We also don't allow negative width or height.  If a deflate caused
            // the width or height to go negative, the rect becomes empty.
            if (result.Width < 0 || result.Height < 0)
                result = Rect.Empty;

            return result;
        }

        /// <summary>
        /// For a non-empty rect, the shift is minus rect's top-left, which cancels rect.X and
        /// rect.Y, so the result starts at targetRect's corner instead of being centered. Example:
        /// rect (5, 5, 10, 20) into target (0, 0, 40, 40) with Uniform scales by min(4, 2) = 2 and
        /// gives (0, 0, 20, 40).
        /// </summary>
        public static Rect GetStretchedRect (this Rect rect, Rect targetRect, Stretch mode)
        {
            GetStretchedDimensions (mode, 0, targetRect.Size, rect, out _, out _,
                out double shiftX, out double shiftY, out Size destSize);
            return new Rect (targetRect.X + rect.X + shiftX, targetRect.Y + rect.Y + shiftY, destSize.Width, destSize.Height);
        }

        /// <summary>
        /// Here rect is the available area and bounds is the content, and the stretched size is
        /// centered in rect. Example: rect (0, 0, 40, 40) with 10 × 20 bounds under Uniform yields
        /// 20 × 40 placed at (10, 0).
        /// </summary>
        public static Rect GetStretchedBounds (this Rect rect, Rect bounds, Stretch mode)
        {
            GetStretchedDimensions (mode, 0, rect.Size, bounds, out _, out _,
                out _, out _, out Size destSize);
            return new Rect (rect.X + (rect.Width - destSize.Width) * 0.5,
                rect.Y + (rect.Height - destSize.Height) * 0.5, destSize.Width, destSize.Height);
        }

        /// <summary>
        /// Scaling about rect's top-left keeps that corner fixed, and the later translation moves
        /// it onto targetRect's corner, so the matrix maps rect onto the returned rectangle. If
        /// ScaleAt came after Translate, it would also scale the translation.
        /// </summary>
        public static Rect GetStretchedRectAndMatrix (this Rect rect, Rect targetRect, Stretch mode,
            out Matrix matrix)
        {
            GetStretchedDimensions (mode, 0, targetRect.Size, rect, out double scaleX, out double scaleY,
                out double shiftX, out double shiftY, out Size destSize);
            matrix = Matrix.Identity;
            matrix.ScaleAt (scaleX, scaleY, rect.Location.X, rect.Location.Y);
            matrix.Translate (targetRect.X + shiftX, targetRect.Y + shiftY);
            return new Rect (targetRect.X + rect.X + shiftX, targetRect.Y + rect.Y + shiftY,
                destSize.Width, destSize.Height);
        }

        public static Rect Constrain (this Rect rect, Rect otherRect, bool canRotate = true) =>
            rect.Constrain (Aspect (otherRect), canRotate);

        public static Rect Constrain (this Rect rect, Size size, bool canRotate = true) =>
            rect.Constrain (size.Aspect(), canRotate);

        /// <summary>
        /// Shrinks the size to the aspect, letting canRotate decide the orientation and not zooming
        /// to fill, then re-centers it on the original center so the result lies inside rect.
        /// </summary>
        public static Rect Constrain (this Rect rect, double aspect, bool canRotate = true)
        {
            Size constrainedSize = rect.Size.Constrain (aspect, canRotate);
            Point center = rect.Center();

            return new Rect (center.X - constrainedSize.Width * 0.5,
                center.Y - constrainedSize.Height * 0.5, constrainedSize.Width, constrainedSize.Height);
        }

        /// <summary>
        /// Maps a rect from the unrotated canvas into the canvas turned by the given angle,
        /// swapping width and height for 90 and 270. Example: canvas 100 × 50 with rect (10, 5, 20,
        /// 10) gives (35, 10, 10, 20) for 90, (70, 35, 20, 10) for 180 and (5, 70, 10, 20) for 270.
        /// Any other angle, such as −90 or 360, throws.
        /// </summary>
        public static Rect Rotate(this Rect sourceRect, int angle, int unrotatedCanvasWidth,
            int unrotatedCanvasHeight)
        {
            switch (angle)
            {
                case 90:
                    return new Rect(unrotatedCanvasHeight - sourceRect.Bottom, sourceRect.X, sourceRect.Height, sourceRect.Width);
                case 180:
                    return new Rect(unrotatedCanvasWidth - sourceRect.Right, unrotatedCanvasHeight - sourceRect.Bottom,
                        sourceRect.Width, sourceRect.Height);
                case 270:
                    return new Rect(sourceRect.Y, unrotatedCanvasWidth - sourceRect.Right, sourceRect.Height, sourceRect.Width);
                case 0:
                    return sourceRect;
                default:
                    throw new InvalidOperationException("Angle should be one of the following values: 0, 90, 180, or 270.");
            }
        }

        public static Rect GetStretchedRect (this Rect rect, Size availableSize, Stretch mode) =>
            rect.GetStretchedRect (new Rect (0, 0, availableSize.Width, availableSize.Height), mode);

        /// <summary>
        /// Finds per-axis scales that fit bounds into availableSize minus the stroke, and the shift
        /// that moves bounds' top-left to half the stroke. Empty bounds give unit scale, no shift
        /// and a zero size.
        /// </summary>
        internal static void GetStretchedDimensions (Stretch mode, double strokeThickness, Size availableSize,
            Rect bounds, out double scaleX, out double scaleY, out double shiftX, out double shiftY,
            out Size stretchedSize)
        {
            if (bounds.IsEmpty)
            {
                scaleX = scaleY = 1.0;
                shiftX = shiftY = 0.0;
                stretchedSize = new Size (0.0, 0.0);
                return;
            }

            double halfStroke = strokeThickness / 2.0;
            bool hasZeroDimension = false;

            scaleX = Math.Max (availableSize.Width - strokeThickness, 0.0);
            scaleY = Math.Max (availableSize.Height - strokeThickness, 0.0);
            shiftX = halfStroke - bounds.Left;
            shiftY = halfStroke - bounds.Top;

            // A width no larger than scaleX × double.Epsilon counts as degenerate, so that axis
            // keeps scale 1 instead of dividing. Only an exactly zero width sets hasZeroDimension.
            if (bounds.Width > scaleX * double.Epsilon)
                scaleX /= bounds.Width;
            else
            {
                scaleX = 1.0;

                if (bounds.Width == 0)
                    hasZeroDimension = true;
            }

            if (bounds.Height > scaleY * double.Epsilon)
                scaleY /= bounds.Height;
            else
            {
                scaleY = 1.0;

                if (bounds.Height == 0)
                    hasZeroDimension = true;
            }

            // Uniform takes the smaller scale so that all of bounds fits, and the other non-Fill
            // modes take the larger one. A zero dimension skips this step and leaves each axis
            // scaled on its own.
            if (mode != Stretch.Fill && !hasZeroDimension)
            {
                if (mode == Stretch.Uniform)
                    scaleX = scaleY = Math.Min (scaleX, scaleY);
                else
                    scaleX = scaleY = Math.Max (scaleX, scaleY);
            }

            // The stroke is added back after scaling, so it is never scaled itself.
            stretchedSize = new Size (bounds.Width * scaleX + strokeThickness,
                bounds.Height * scaleY + strokeThickness);
        }
    }
}
