/*
 * Declares RadialTask, a TaskBase subclass that adds nothing beyond the base constructor.
 */
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors
{
    public class RadialTask : TaskBase
    {
        public RadialTask() : base()
        {
        }
    }
}
