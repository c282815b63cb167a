namespace Editor.DesignSurface.Tools
{
    /// <summary>
    /// ChangedEventHandler for when the Tool is changed.
    /// </summary>
    public delegate void ToolChangedEventHandler(object sender, ToolChangedEventArgs e);

    /// <summary>
    /// Handles a ToolEvent.
    /// </summary>
    public delegate void ToolEventHandler( object sender, ToolEventArgs e );
}
