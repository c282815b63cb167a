/*
 * Holds the registered tools and one active tool. Setting ActiveTool runs Deactivate on the
 * outgoing tool before Activate on the incoming one, then raises ActiveToolChanged. The
 * view-service handlers use the same Deactivate and Activate pair but do not change which tool is
 * active.
 */
namespace Editor.DesignSurface.Tools
{
    using System.Collections.ObjectModel;
    using Calretec.Documents;

    /// <summary>
    /// The tools of the designer and the active one. The active tool is deactivated while the
    /// active view changes and activated again on the new view.
    /// </summary>
    public class ToolManager
    {
        private readonly List<ITool> tools = new List<ITool>();
        private readonly IViewService viewService;
        private ITool activeTool;

        public ToolManager(IViewService viewService)
        {
            this.viewService = viewService;
            // With a null view service no handlers are attached, so the active tool is not
            // deactivated or reactivated when the view changes.
            if (viewService != null)
            {
                viewService.ActiveViewChanging += this.OnActiveViewChanging;
                viewService.ActiveViewChanged += this.OnActiveViewChanged;
            }
        }

        public event ToolEventHandler ActiveToolChanged;

        public IEnumerable<ITool> Tools => new ReadOnlyCollection<ITool>(this.tools);

        public ITool ActiveTool
        {
            get { return this.activeTool; }
            set
            {
                // Assigning the tool that is already active returns here, so that tool is not
                // deactivated and activated again, and no event is raised.
                if (ReferenceEquals(this.activeTool, value))
                    return;
                if (this.activeTool != null)
                    this.activeTool.Deactivate();
                this.activeTool = value;
                if (this.activeTool != null)
                    this.activeTool.Activate();
                // The event carries the new value, which is null when no tool is left active.
                this.ActiveToolChanged?.Invoke(this, new ToolEventArgs(value));
            }
        }

        public void Add(ITool tool)
        {
            if (tool == null)
                throw new ArgumentNullException(nameof(tool));
            // Adding the same tool a second time is ignored, so each tool appears in the list at
            // most once.
            if (!this.tools.Contains(tool))
                this.tools.Add(tool);
        }

        /// <summary>
        /// The first tool of exactly the given type, or null.
        /// </summary>
        public ITool FindTool(Type toolType)
        {
            return this.tools.FirstOrDefault(tool => tool.GetType() == toolType);
        }

        private void OnActiveViewChanging(object sender, ViewChangedEventArgs e)
        {
            if (this.activeTool != null)
                this.activeTool.Deactivate();
        }

        private void OnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            if (this.activeTool != null)
                this.activeTool.Activate();
        }
    }
}
