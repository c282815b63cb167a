/*
 * Bundles what a tool behavior works with. Its own tool and view are fixed at construction, while
 * the tool manager, active tool and snapping engine are fetched through the ToolContext on each
 * read, so they follow whatever that context reports at the time.
 */
namespace Editor.DesignSurface.Tools
{
    #region Using Directives

    using Calretec.DesignSurface.Views;

    #endregion

    /// <summary>
    /// Gives a tool behavior access to its tool, the tool context and the view.
    /// </summary>
    public sealed class ToolBehaviorContext
    {
        private ITool tool;
        private ToolContext toolContext;
        private SceneView view;

        public ToolBehaviorContext(ToolContext toolContext, ITool tool, SceneView view)
        {
            this.toolContext = toolContext;
            this.tool = tool;
            this.view = view;
        }

        /// <summary>
        /// Can differ from Tool: this is whichever tool the shared ToolManager has active now, not
        /// the tool that owns the behavior.
        /// </summary>
        public ITool ActiveTool
        {
            get
            {
                return this.ToolManager.ActiveTool;
            }
        }

        public ISnappingEngine SnappingEngine
        {
            get
            {
                return this.toolContext.SnappingEngine;
            }
        }

        public ITool Tool
        {
            get
            {
                return this.tool;
            }
        }

        public ToolManager ToolManager
        {
            get
            {
                return this.toolContext.ToolManager;
            }
        }

        public SceneView View
        {
            get
            {
                return this.view;
            }
        }
    }
}
