/*
 * Declares a brush task that adds nothing to TaskBase.
 */
using System.Windows;


namespace Calretec.Engine.Tools.Behaviors
{
    public class BrushTask : TaskBase
    {
    }

}
