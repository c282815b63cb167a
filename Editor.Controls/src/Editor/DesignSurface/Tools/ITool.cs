namespace Editor.DesignSurface.Tools
{
    using System.Windows;

    /// <summary>
    /// All tools must implement this interface in order to be added to the toolbox.
    /// </summary>
    public interface ITool
    {
        /// <summary>
        /// Builds the behavior that handles input while this tool is active.
        /// </summary>
        ToolBehaviorBase CreateToolBehavior();

        /// <summary>
        /// Gets the caption.
        /// </summary>
        string Caption { get; }


        /// <summary>
        /// Gets the category.
        /// </summary>
        ToolCategory Category { get; }


        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>The icon.</value>
        object Icon { get; set; }


        /// <summary>
        /// Activates this tool.
        /// </summary>
        void Activate();


        /// <summary>
        /// Deactivates this tool.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// The view the tool currently works in.
        /// </summary>
        Calretec.DesignSurface.Views.SceneView ActiveView { get; }

        bool IsActive { get; }

        bool IsVisible { get; }

        /// <summary>
        /// Returns a behavior context for the active view.
        /// </summary>
        ToolBehaviorContext GetActiveViewContext();

        ToolContext ToolContext { get; }
    }
}
