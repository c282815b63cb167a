namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// Whether painting adds to or subtracts from the area.
    /// </summary>
    public enum PaintMode
    {
        Add,
        Subtract
    }
}
