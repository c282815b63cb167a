namespace System.Windows
{
    /// <summary>
    /// Extension methods on WPF's Int32Rect. Rectangles are half-open: X and Y are inside, while
    /// Right() and Bottom() are the first column and row outside.
    /// </summary>
    public static class Int32RectExtensions
    {
        /// <summary>
        /// WPF's Rect constructor throws ArgumentException for a negative width or height.
        /// </summary>
        public static Rect AsRect(this Int32Rect rect) => new(rect.X, rect.Y, rect.Width, rect.Height);

        /// <summary>
        /// Zero or negative width or height counts as no area; Union relies on this.
        /// </summary>
        public static bool HasArea(this Int32Rect rect) => rect.Width > 0 && rect.Height > 0;

        /// <summary>
        /// The product is not checked and overflows for sides such as 50000 × 50000.
        /// </summary>
        public static int Area(this Int32Rect rect) => rect.Width * rect.Height;

        /// <summary>
        /// Side length is 2·radius + 1 so the center pixel is included. Center (10,10) with radius
        /// 3 gives (7,7,7,7), covering x 7..13.
        /// </summary>
        public static Int32Rect FromCenterRadius(Int32Point center, int radius) => new(center.X - radius, center.Y - radius, (radius << 1) + 1, (radius << 1) + 1);

        public static void ValidateForDirtyRect(this Int32Rect rect, string paramName, int width, int height)
        {
            // Rejects a negative origin and a width or height larger than the given width or
            // height.
            if (rect.X < 0)
                throw new ArgumentOutOfRangeException("rect.X");

            if (rect.Y < 0)
                throw new ArgumentOutOfRangeException("rect.Y");

            if (rect.Width < 0 || rect.Width > width)
                throw new ArgumentOutOfRangeException("rect.Width");

            if (rect.Height < 0 || rect.Height > height)
                throw new ArgumentOutOfRangeException("rect.Width");
        }

        /// <summary>
        /// Each value is at least 0, and the result is false when trimming leaves no width or
        /// height. Example: rect (2,0,10,10) with sourceRect (0,0,15,5) gives left 2, top 0, right
        /// 3 and bottom 0, and is true because 15 &gt; 2 + 3 and 5 &gt; 0 + 0.
        /// </summary>
        public static bool GetClip(this Int32Rect rect, Int32Rect sourceRect, out int left, out int top, out int right, out int bottom)
        {
            left = Math.Max(0, rect.X - sourceRect.X);
            top = Math.Max(0, rect.Y - sourceRect.Y);
            right = Math.Max(0, sourceRect.X + sourceRect.Width - (rect.X + rect.Width));
            bottom = Math.Max(0, sourceRect.Y + sourceRect.Height - (rect.Y + rect.Height));
            return sourceRect.Width > left + right && sourceRect.Height > top + bottom;
        }

        #region Public Methods
        public static int Left(this Int32Rect rect) => rect.X;

        public static int Top(this Int32Rect rect) => rect.Y;

        public static int Right(this Int32Rect rect) => rect.X + rect.Width;

        public static int Bottom(this Int32Rect rect) => rect.Y + rect.Height;

        public static Int32Rect Offset(this Int32Rect rect, int offsetX, int offsetY) => new(rect.X + offsetX, rect.Y + offsetY, rect.Width, rect.Height);

        /// <summary>
        /// Return Center of Rect
        /// </summary>
        public static Int32Point Center(this Int32Rect rect) => new(rect.X + (int)(rect.Width * 0.5 + 0.5), rect.Y + (int)(rect.Height * 0.5 + 0.5));

        /// <summary>
        /// origin is an integer factor, so 0 picks the left or top edge and 1 the right or bottom
        /// edge.
        /// </summary>
        public static Int32Point Center(this Int32Rect rect, Int32Point origin) => new(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);

        public static Int32Point TopLeft(this Int32Rect rect) => new(rect.X, rect.Y);

        public static Int32Point TopRight(this Int32Rect rect) => new(rect.X + rect.Width, rect.Y);

        public static Int32Point BottomLeft(this Int32Rect rect) => new(rect.X, rect.Y + rect.Height);

        public static Int32Point BottomRight(this Int32Rect rect) => new(rect.X + rect.Width, rect.Y + rect.Height);

        /// <summary>
        /// Half-way positions round half up: width 5 gives offset 3, width 4 gives 2.
        /// </summary>
        public static Int32Point TopCenter(this Int32Rect rect) => new(rect.X + (int)(rect.Width * 0.5 + 0.5), rect.Y);

        public static Int32Point BottomCenter(this Int32Rect rect) => new(rect.X + (int)(rect.Width * 0.5 + 0.5), rect.Y + rect.Height);

        public static Int32Point MiddleLeft(this Int32Rect rect) => new(rect.X, rect.Y + (int)(rect.Height * 0.5 + 0.5));

        public static Int32Point MiddleRight(this Int32Rect rect) => new(rect.X + rect.Width, rect.Y + (int)(rect.Height * 0.5 + 0.5));

        /// <summary>
        ///     Check if the point lies inside rect.
        /// </summary>
        /// <param name="x">X coordinate of the point to check for containment.</param>
        /// <param name="y">Y coordinate of the point to check for containment.</param>
        /// <returns> Returns true if the point lies inside this rectangle </returns>
        public static bool Contains(this Int32Rect rect, int x, int y) => rect.X <= x && x < rect.X + rect.Width &&
                    rect.Y <= y && y < rect.Y + rect.Height;

        /// <summary>
        /// Half-open test: rect (0,0,10,10) contains (9,9) but not (10,10).
        /// </summary>
        public static bool Contains(this Int32Rect rect, Int32Point pt) => rect.Contains(pt.X, pt.Y);

        /// <summary>
        ///     Check if rect completely contains another Int32Rect, where completely means that all points inside
        ///     the argument Int32Rect is also inside this Int32Rect.
        /// </summary>
        /// <param name="rect2">Rectangle to check for containment.</param>
        /// <returns> Returns true of rect fits completely inside this rectangle </returns>
        public static bool Contains(this Int32Rect rect, Int32Rect rect2) => rect.X <= rect2.X && rect2.X + rect2.Width <= rect.X + rect.Width &&
                    rect.Y <= rect2.Y && rect2.Y + rect2.Height <= rect.Y + rect.Height;

        /// <summary>
        ///     Check if this Int32Rect instersects with another rectangle.
        /// </summary>
        /// <param name="rect2">Rectangle to check for intersection.</param>
        /// <returns>Returns true if any part of the argument rect lies within this rectangle.</returns>
        public static bool IntersectsWith(this Int32Rect rect1, Int32Rect rect2) => rect2.X < rect1.X + rect1.Width && rect1.X < rect2.X + rect2.Width &&
                rect2.Y < rect1.Y + rect1.Height && rect1.Y < rect2.Y + rect2.Height;

        /// <summary>
        /// Rotate this Int32Rect about the origin by angle (in degrees)
        /// while staying inside to bounding rect specified in width and height
        /// Works only at 90 degree rotations
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="unrotatedCanvasWidth"></param>
        /// <param name="unrotatedCanvasHeight"></param>
        /// <returns></returns>
        public static Int32Rect Rotate(this Int32Rect sourceRect, int angle, int unrotatedCanvasWidth, int unrotatedCanvasHeight)
        {
            // Only exactly 0, 90, 180 or 270 is accepted; -90 or 360 throws. The canvas size is
            // taken before rotation, and for 90 and 270 the result lies in a canvas with width and
            // height swapped. Example with canvas 100 × 50 and rect (10,5,20,10): 90 gives
            // (35,10,10,20), 180 gives (70,35,20,10), 270 gives (5,70,10,20).
            return angle switch
            {
                0 or 90 or 180 or 270 => angle switch
                {
                    // Rotate by a bounding box
                    90 => new Int32Rect(
                        unrotatedCanvasHeight - sourceRect.Bottom(),
                        sourceRect.X,
                        sourceRect.Height,
                        sourceRect.Width),
                    180 => new Int32Rect(
                        unrotatedCanvasWidth - sourceRect.Right(),
                        unrotatedCanvasHeight - sourceRect.Bottom(),
                        sourceRect.Width,
                        sourceRect.Height),
                    270 => new Int32Rect(
                        sourceRect.Y,
                        unrotatedCanvasWidth - sourceRect.Right(),
                        sourceRect.Height,
                        sourceRect.Width),
                    _ => sourceRect,
                },
                _ => throw new InvalidOperationException("Rotations allowed only at 90 degrees"),
            };
        }

        /// <summary>
        /// Computes the union with another Int32Rect.
        /// </summary>
        /// <param name="a">The Rect to operate on.</param>
        /// <param name="b">The Rect to union with rectangle internal rectangle.</param>   
        /// <returns> A new Rect that is the union of the two.  Does not modify the source rectangles.</returns>   
        /// <remarks> Union with a rectangle without area is defined to be identity operation</remarks>
        public static Int32Rect Union(this Int32Rect a, Int32Rect b)
        {
            // A rect without area is ignored wherever it lies; when both lack area, b is returned
            // unchanged.
            if (!a.HasArea())
            {
                return b;
            }
            else if (!b.HasArea())
            {
                return a;
            }

            Int32Rect result = a;

            int xLeft = Math.Min(result.X, b.X);
            int yTop = Math.Min(result.Y, b.Y);

            int xRight = Math.Max(result.Right(), b.Right());
            // The Max with 0 keeps width and height from going negative.
            result.Width = Math.Max(xRight - xLeft, 0);

            int yBottom = Math.Max(result.Bottom(), b.Bottom());
            result.Height = Math.Max(yBottom - yTop, 0);

            result.X = xLeft;
            result.Y = yTop;

            return result;
        }

        /// <summary>
        /// Computes the intersection of these rectangles.
        /// </summary>
        /// <param name="a">The first rectangle to intersect.</param>
        /// <param name="b">The second rectangle to intersect.</param>   
        /// <returns> The intersection of the two rectangles.  Returns Int32Rect.Empty if rectangles don't overlap </returns>   
        public static Int32Rect Intersect(this Int32Rect a, Int32Rect b)
        {
            // Edges use X + Width, so the result stays in the same half-open form as the inputs.
            int rectX = Math.Max(a.X, b.X);
            int rectRight = Math.Min(a.X + a.Width, b.X + b.Width);
            int rectY = Math.Max(a.Y, b.Y);
            int rectBottom = Math.Min(a.Y + a.Height, b.Y + b.Height);
            // The test uses >=, so rects that only touch give a zero-width or zero-height rect at
            // the shared edge, not Empty. (0,0,10,10) with (10,0,5,5) gives (10,0,0,5), while
            // IntersectsWith uses strict comparisons and returns false for that pair.
            return rectRight >= rectX && rectBottom >= rectY ? new Int32Rect(rectX, rectY, rectRight - rectX, rectBottom - rectY) : Int32Rect.Empty;
        }

        /// <summary>
        /// Inflates the <paramref name="rect" /> by a certain width and height.
        /// It actually leaves the original rect alone and returns a modified copy. Modification
        /// contains at most <paramref name="desiredBorder" /> extra pixels on each side.
        /// If the rect can't be inflated on all sides, it is inflated as much as possible while leaving the rect completely inside the bounds.
        /// </summary>
        /// <param name="rect">The original rect.</param>
        /// <param name="desiredBorder">The call attempts to expand to rect to contain this thickness.</param>
        /// <param name="bounds">The rect is inflated only up to these bounds.</param>
        /// <param name="actualBorderLeft">How much did we actually add on the left?</param>
        /// <param name="actualBorderTop">How much did we actually add on the top?</param>
        /// <param name="actualBorderRight">How much did we actually add on the right?</param>
        /// <param name="actualBorderBottom">How much did we actually add on the bottom?</param>
        /// <returns>The inflated rect.</returns>
        public static Int32Rect SafeInflate(this Int32Rect rect, int desiredBorder, Int32Rect bounds, out int actualBorderLeft, out int actualBorderTop, out int actualBorderRight, out int actualBorderBottom)
        {
            // Each side grows by the smaller of desiredBorder and the free space to bounds, never
            // below 0. Example: rect (5,5,10,10), bounds (0,0,20,18) and border 8 give left 5, top
            // 5, right 5 and bottom 3. A side already past the bounds gets 0, and a negative
            // desiredBorder gives 0 on every side.
            actualBorderLeft = Math.Max(0, Math.Min(rect.X - bounds.X, desiredBorder));
            actualBorderTop = Math.Max(0, Math.Min(rect.Y - bounds.Y, desiredBorder));
            actualBorderRight = Math.Max(0, Math.Min((bounds.X + bounds.Width) - (rect.X + rect.Width), desiredBorder));
            actualBorderBottom = Math.Max(0, Math.Min((bounds.Y + bounds.Height) - (rect.Y + rect.Height), desiredBorder));

            // Inflate throws InvalidOperationException when rect is Empty.
            return rect.Inflate(actualBorderLeft, actualBorderTop, actualBorderRight, actualBorderBottom);
        }

        /// <summary>
        /// Returns a rect at the origin with the given size.
        /// </summary>
        public static Int32Rect AsRect(this Int32Size size) => new(0, 0, size.Width, size.Height);

        /// <summary>
        /// Inflates the <paramref name="rect" /> by a certain width and height.
        /// It actually leaves the original rect alone and returns a modified copy. Modification
        /// contains at most <paramref name="desiredBorder" /> extra pixels on each side.
        /// If the rect can't be inflated on all sides, it is inflated as much as possible while leaving the rect completely inside the bounds.
        /// </summary>
        /// <param name="rect">The original rect.</param>
        /// <param name="desiredBorder">The call attempts to expand to rect to contain this thickness.</param>
        /// <param name="bounds">The rect is inflated only up to these bounds.</param>
        /// <param name="actualBorder">The actual border we managed to fit inside.</param> 
        /// <returns>The inflated rect.</returns>
        public static Int32Rect SafeInflate(this Int32Rect rect, Int32Thickness desiredBorder, Int32Rect bounds, out Int32Thickness actualBorder)
        {
            int borderLeft = Math.Max(0, Math.Min(rect.X - bounds.X, desiredBorder.Left));
            int borderTop = Math.Max(0, Math.Min(rect.Y - bounds.Y, desiredBorder.Top));
            int borderRight = Math.Max(0, Math.Min((bounds.X + bounds.Width) - (rect.X + rect.Width), desiredBorder.Right));
            int borderBottom = Math.Max(0, Math.Min((bounds.Y + bounds.Height) - (rect.Y + rect.Height), desiredBorder.Bottom));
            // Same per-side rule as the overload above, with a separate desired border for each
            // side.
            actualBorder = new Int32Thickness(borderLeft, borderTop, borderRight, borderBottom);

            return rect.Inflate(actualBorder.Left, actualBorder.Top, actualBorder.Right, actualBorder.Bottom);
        }

        /// <summary>
        /// Computes the intersection of these rectangles and distance from the rect "a" top, left, bottom and right side.
        /// </summary>
        /// <param name="a">This rectangle to intersect.</param>
        /// <param name="b">The second rectangle to intersect.</param>
        /// <param name="left">Distance from rectangles left side.</param>
        /// <param name="top">Distance from rectangles top side.</param>
        /// <param name="right">Distance from rectangles right side.</param>
        /// <param name="bottom">Distance from rectangles bottom side.</param>
        /// <returns>Returns Int32Rect.Empty if rectangles don't overlap, otherwise returns the intersection of two rectangles.</returns>
        public static Int32Rect Intersect(this Int32Rect a, Int32Rect b, out int left, out int top, out int right, out int bottom)
        {
            int rectX = Math.Max(a.X, b.X);
            int rectRight = Math.Min(a.X + a.Width, b.X + b.Width);
            int rectY = Math.Max(a.Y, b.Y);
            int rectBottom = Math.Min(a.Y + a.Height, b.Y + b.Height);
            // Distances run from a's edges to the overlap. Example: a (0,0,10,10) with b
            // (2,3,20,20) gives left 2, top 3, right 0 and bottom 0.
            left = rectX - a.X;
            right = (a.X + a.Width) - rectRight;
            top = rectY - a.Y;
            bottom = (a.Y + a.Height) - rectBottom;
            return rectRight >= rectX && rectBottom >= rectY ? new Int32Rect(rectX, rectY, rectRight - rectX, rectBottom - rectY) : Int32Rect.Empty;
        }

        /// <summary>
        /// Gets the width and height of the Int32Rect.
        /// </summary>
        public static Int32Size Size(this Int32Rect r) => new(r.Width, r.Height);

        /// <summary>
        /// Converts a rect by extending (or shrinking) it by ltrb
        /// </summary>
        /// <param name="r">This Int32Rect</param>
        /// <param name="ltrb">Value added to left, top, right, bottom</param>
        /// <returns></returns>
        public static Int32Rect Inflate(this Int32Rect r, int ltrb)
        {
            Int32Rect result = r;

            if (result.IsEmpty)
            {
                throw new InvalidOperationException("Rect_CannotModifyEmptyRect");
            }

            result.X -= ltrb;
            result.Y -= ltrb;

            // Width and height grow by ltrb on both sides, hence twice each; a negative ltrb
            // shrinks. (5,5,10,10) inflated by 2 gives (3,3,14,14).
            result.Width += ltrb;
            result.Width += ltrb;
            result.Height += ltrb;
            result.Height += ltrb;

            // check for empty here
            if (result.Width < 0 || result.Height < 0)
            {
                // Shrinking past zero yields Empty rather than a negative size.
                result = Int32Rect.Empty;
            }

            return result;
        }

        public static Int32Rect Inflate(this Int32Rect r, Int32Thickness ltrb) => r.Inflate(ltrb.Left, ltrb.Top, ltrb.Right, ltrb.Bottom);

        public static Int32Rect Inflate(this Int32Rect r, int left, int top, int right, int bottom)
        {
            Int32Rect result = r;

            if (result.IsEmpty)
            {
                throw new InvalidOperationException("Rect_CannotModifyEmptyRect");
            }

            result.X -= left;
            result.Y -= top;
            // Width and height wrap instead of throwing, and a wrap to a negative value also ends
            // as Empty. X and Y are adjusted before this block.
            unchecked
            {
                result.Width += left;
                result.Width += right;
                result.Height += top;
                result.Height += bottom;
                if (result.Width < 0 || result.Height < 0)
                {
                    result = Int32Rect.Empty;
                }
            }
            return result;
        }

        /// <summary>
        /// Double division: zero height gives infinity, or NaN when width is also zero.
        /// </summary>
        public static double Aspect(this Int32Rect rect) => (double)rect.Width / rect.Height;
        #endregion Public Methods
    }
}
