/*
 * Extends Thickness with side permutations, negation, sums of opposite sides as a width, height or
 * Size, tolerance comparison, and side-by-side arithmetic.
 */
namespace System.Windows
{
    public static class ThicknessExtensions
    {
        /// <summary>
        /// Shifts the values one place through Left, Top, Right, Bottom: (1, 2, 3, 4) becomes (2,
        /// 3, 4, 1). RotateRight gives (4, 1, 2, 3) and so undoes it.
        /// </summary>
        public static Thickness RotateLeft (this Thickness thickness) =>
            new Thickness (thickness.Top, thickness.Right, thickness.Bottom, thickness.Left);

        public static Thickness RotateRight (this Thickness thickness) =>
            new Thickness (thickness.Bottom, thickness.Left, thickness.Top, thickness.Right);

        /// <summary>
        /// Swaps opposite sides: (1, 2, 3, 4) becomes (3, 4, 1, 2), the same as applying RotateLeft
        /// twice.
        /// </summary>
        public static Thickness Rotate180 (this Thickness thickness) =>
            new Thickness (thickness.Right, thickness.Bottom, thickness.Left, thickness.Top);

        /// <summary>
        /// Negates every side, so Add with the Opposite returns all zeros, and Inflate with it
        /// moves each edge the other way.
        /// </summary>
        public static Thickness Opposite (this Thickness thickness) =>
            new Thickness (-thickness.Left, -thickness.Top, -thickness.Right, -thickness.Bottom);

        public static Size Size (this Thickness thickness) =>
            new Size (thickness.Left + thickness.Right, thickness.Top + thickness.Bottom);

        public static double Width (this Thickness thickness) => thickness.Left + thickness.Right;

        public static double Height (this Thickness thickness) => thickness.Top + thickness.Bottom;

        public static bool IsClose (this Thickness thickness1, Thickness thickness2) =>
            thickness1.Left.IsClose (thickness2.Left) &&
            thickness1.Top.IsClose (thickness2.Top) &&
            thickness1.Right.IsClose (thickness2.Right) &&
            thickness1.Bottom.IsClose (thickness2.Bottom);

        public static Thickness Add (this Thickness thickness1, Thickness thickness2) =>
            new Thickness (thickness1.Left + thickness2.Left, thickness1.Top + thickness2.Top,
                thickness1.Right + thickness2.Right, thickness1.Bottom + thickness2.Bottom);

        public static Thickness Subtract(this Thickness thickness1, Thickness thickness2) =>
            new Thickness (thickness1.Left - thickness2.Left, thickness1.Top - thickness2.Top,
                thickness1.Right - thickness2.Right, thickness1.Bottom - thickness2.Bottom);

        public static Thickness Multiply (this Thickness thickness, double scalar) =>
             new (thickness.Left * scalar, thickness.Top * scalar, thickness.Right * scalar,
                thickness.Bottom * scalar);
    }
}
