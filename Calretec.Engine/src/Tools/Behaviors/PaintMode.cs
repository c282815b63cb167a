namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// Whether painting adds to or subtracts from the area.
    /// </summary>
    public enum PaintMode
    {
        Add,
        Subtract,
        // Names the mask and desaturate code use for Add (positive paint, plus-shaped cursor).
        Positive = Add,
        PlusCursor = Add
    }
}
