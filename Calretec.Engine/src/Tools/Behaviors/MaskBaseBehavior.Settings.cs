using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors
{
    public partial class MaskBaseBehavior<TModel, TViewModel, TSettings>
    {
        /// <summary>The mask being edited: the selected one, or null.</summary>
        public TViewModel ActiveMask => SelectedItem;

        /// <summary>The settings group this tool edits.</summary>
        public TSettings ToolSettings => Settings;

        public TSettings GetSettings() => Settings;
    }
}
