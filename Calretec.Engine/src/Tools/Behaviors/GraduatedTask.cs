/*
 * Declares an empty task type deriving from TaskBase, adding no members.
 */
namespace Calretec.Engine.Tools.Behaviors
{
    public class GraduatedTask : TaskBase
    {
        public GraduatedTask()
        {
        }
    }
}
