namespace Editor.DesignSurface.Tools
{
    /// <summary>
    /// This enum describes the different categories that tools can be placed in.  They are sorted
    /// by this enum order and can be added for editors to add their own custom.
    /// </summary>
    public enum ToolCategory
    {
        /// <summary>
        /// The tool is for selection purposes.
        /// </summary>
        Selection,
        /// <summary>
        /// The tool is for making subselections, or selecting parts of existing elements.
        /// </summary>
        Subselection,
        /// <summary>
        /// The tool is for general drawing purposes.
        /// </summary>
        Drawing,
        /// <summary>
        /// The tool is for drawing geometric shapes.
        /// </summary>
        Shapes,
        /// <summary>
        /// The tool is for drawing text onto the design surface.
        /// </summary>
        Text,
        /// <summary>
        /// The tool is for panning.
        /// </summary>
        Pan,
        /// <summary>
        /// The tool is for zooming.
        /// </summary>
        Zoom,
        /// <summary>
        /// The tool is a utility for grabbing information off the artboard.
        /// </summary>
        Droppers,
        /// <summary>
        /// The tool could not be classified.
        /// </summary>
        None,
        /// <summary>
        /// Placed after None, so these categories sort after the unclassified group.
        /// </summary>
        Cut,
        Image,
        Wizard,
        Colors,
        Tools,
        Complex,
        Navigate,
        Shifting
    }
}
