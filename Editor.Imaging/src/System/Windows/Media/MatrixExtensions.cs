namespace System.Windows.Media
{
    public static class MatrixExtensions
    {
        /// <summary>
        /// Whether the matrix can be inverted (its determinant is not zero).
        /// </summary>
        public static bool HasInverse(this Matrix matrix) => matrix.HasInverse;
    }

    /// <summary>
    /// Plain-named messages of the matrix types (English text from the key names).
    /// </summary>
    internal static class SR
    {
        public const string Transform_NotInvertible = "The transform is not invertible.";
    }
}
