/*
 * Event data holding the single tool an event refers to, set once in the constructor and exposed
 * read-only.
 */
namespace Editor.DesignSurface.Tools
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Event data that names a tool.
    /// </summary>
    public sealed class ToolEventArgs : EventArgs
    {
        private ITool tool;

        public ToolEventArgs(ITool tool)
        {
            this.tool = tool;
        }

        public ITool Tool
        {
            get
            {
                return this.tool;
            }
        }
    }
}
