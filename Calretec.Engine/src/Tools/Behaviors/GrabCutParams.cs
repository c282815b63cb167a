/*
 * Defines GrabCut draw tools and paint labels; the brushes are 0 and 1, and the other tools and
 * Unset use explicit values.
 */
namespace Calretec.Engine.Tools.Behaviors
{
    public enum GrabCutDrawMode
    {
        BackgroundBrush,
        ForegroundBrush,
        Rectangle = 0x80,
        Lasso = 0x81,
        ClearBrush = 0xff
    }

    public enum GrabCutPaintMode
    {
        Background,
        Foreground,
        ProbablyBackground,
        ProbablyForeground,
        Unset = 0xff
    }
}
