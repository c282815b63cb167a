/*
 * Remembers one tool per category and can hand it to a ToolManager; the remembered tool is set
 * freely through ActiveTool and is checked only when Activate runs.
 */
namespace Editor.DesignSurface.Tools
{
    /// <summary>
    /// A group of tools that share a category and remember the active one.
    /// </summary>
    public abstract class ToolCategoryGroup
    {
        private ToolCategory category;
        private ITool activeTool;

        protected ToolCategoryGroup(ToolCategory category)
        {
            this.category = category;
        }

        /// <summary>
        /// Returns false and changes nothing when the manager or the remembered tool is null, or
        /// the tool is not both active and visible; otherwise it makes that tool the manager's
        /// active tool.
        /// </summary>
        public bool Activate(ToolManager toolManager)
        {
            if (toolManager == null || this.ActiveTool == null || !this.ActiveTool.IsActive || !this.ActiveTool.IsVisible)
            {
                return false;
            }

            toolManager.ActiveTool = this.ActiveTool;
            return true;
        }

        public ITool ActiveTool
        {
            get
            {
                return this.activeTool;
            }
            set
            {
                this.activeTool = value;
            }
        }

        public ToolCategory Category
        {
            get
            {
                return this.category;
            }
        }
    }
}
