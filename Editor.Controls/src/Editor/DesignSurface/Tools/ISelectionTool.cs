namespace Editor.DesignSurface.Tools
{
    /// <summary>
    /// This interface must be implemented by all tools that wish to act as a way to select
    /// SceneElements from the document.
    /// </summary>
    public interface ISelectionTool
    {
        /// <summary>
        /// This method overrides construction of the ToolBehavior, so
        /// that a selection behavior can be created which also implements
        /// ISelectionTool and enables selection of SceneElements.
        /// </summary>
        ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext);
    }
}
