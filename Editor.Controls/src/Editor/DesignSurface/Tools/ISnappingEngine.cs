namespace Editor.DesignSurface.Tools
{
    using Calretec.DesignSurface.ViewModels;
    using System.Collections.Generic;
    /// <summary>
    /// This interface is used for snapping elements to each other on the artboard.
    /// </summary>
    public interface ISnappingEngine
    {
        /// <summary>
        /// True between a call to Start and the matching call to Stop.
        /// </summary>
        bool IsStarted { get; }

        void Stop();

        /// <summary>
        /// Begins snapping targetElement against other elements; ignoredElements are left out as
        /// snap candidates.
        /// </summary>
        void Start(
            ToolBehaviorContext toolContext, 
            SceneElement targetElement, 
            IList<SceneElement> ignoredElements);

    }
}
