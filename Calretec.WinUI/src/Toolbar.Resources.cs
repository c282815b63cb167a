using System.Globalization;

namespace Calretec.WinUI;

/// <summary>
/// The bitmap resources of the toolbar icons (Icon36_*, context_*). No part holds their images:
/// each lookup answers null and the icon stays empty.
/// </summary>
internal sealed class ToolbarIconResources
{
    public object GetObject(string name, CultureInfo culture) => null;
}

public sealed partial class Toolbar
{
    private static readonly ToolbarIconResources resx_Icons_2 = new();
    private static readonly ToolbarIconResources resx_Icons_3 = new();
    private static readonly ToolbarIconResources resxContextItems = new();
}
