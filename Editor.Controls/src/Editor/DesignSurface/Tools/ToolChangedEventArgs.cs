/*
 * Carries the previous and the new active tool of a tool switch as a pair fixed at construction;
 * the constructor checks neither, so either may be null.
 */
namespace Editor.DesignSurface.Tools
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Event data for a change of the active tool.
    /// </summary>
    public class ToolChangedEventArgs : EventArgs
    {
        private ITool newTool;
        private ITool oldTool;

        public ToolChangedEventArgs(ITool oldTool, ITool newTool)
        {
            this.oldTool = oldTool;
            this.newTool = newTool;
        }

        public ITool NewTool
        {
            get
            {
                return this.newTool;
            }
        }

        public ITool OldTool
        {
            get
            {
                return this.oldTool;
            }
        }
    }
}
