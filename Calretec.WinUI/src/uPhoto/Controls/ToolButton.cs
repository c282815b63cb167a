namespace uPhoto.Controls
{
    /// <summary>A toolbar command: its context item, tooltip, button and state.</summary>
    public class ToolButton
    {
        public ContextItem ItemType { get; set; }

        public string Hint { get; set; }

        public Microsoft.UI.Xaml.Controls.Control Button { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;
    }
}
