/*
 * Paint filter modes: new, paint or erase, valued 0 to 2.
 */
namespace Calretec.Engine.Tools.Behaviors
{
    public enum PaintFilterMode
    {
        New, Paint, Erase
    }
}
