namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// Common base of the brush, graduated and radial tasks; it holds nothing of its own.
    /// </summary>
    public class TaskBase
    {
    }
}
