/*
 * Forwards tool manager, active view and snapping engine requests to the designer context given at
 * construction. Each getter reads the context again, so callers see its current values, and a null
 * context makes every getter throw NullReferenceException.
 */
namespace Editor.DesignSurface.Tools
{
    #region Using Directives

    using Calretec.DesignSurface;
    using Calretec.DesignSurface.Views;

    #endregion

    /// <summary>
    /// Gives tools access to the designer services.
    /// </summary>
    public sealed class ToolContext
    {
        private IDesignerContext designerContext;

        public ToolContext(IDesignerContext designerContext)
        {
            this.designerContext = designerContext;
        }

        public ToolManager ToolManager
        {
            get
            {
                return this.designerContext.ToolManager;
            }
        }

        public SceneView ActiveView
        {
            get
            {
                return this.designerContext.ActiveView;
            }
        }

        public ISnappingEngine SnappingEngine
        {
            get
            {
                return this.designerContext.SnappingEngine;
            }
        }
    }
}
