using Calretec.Engine.Views;
using Editor.DesignSurface.Tools;

namespace Calretec.Engine.Tools.Behaviors.ModifierKeyBehaviors
{
    /// <summary>
    /// Holding Space switches any tool to panning until the key is released.
    /// </summary>
    public class PanToolModifierKeyBehaviorFactory : IModifierKeyBehaviorFactory
    {
        public ToolBehaviorBase CreateInstance(ToolBehaviorContext context)
        {
            return new PanBehavior(context);
        }

        public bool ShouldActivate(ExtendedModifierKeys modifiers)
        {
            return (modifiers & ExtendedModifierKeys.Space) != 0;
        }
    }
}
