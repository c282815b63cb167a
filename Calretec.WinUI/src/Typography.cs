/*
 * Defines shared font presets, each built from a font family name looked up through
 * ResourceLookup, a point size, a weight and the normal style. The nine text presets share one
 * family lookup. Their sizes climb from 12 to 68, and the emphasised and heading styles switch to
 * SemiBold. The static fields are initialised once, when the class is first used, so each resource
 * lookup runs once per preset.
 */
namespace Calretec.WinUI;

public class Typography
{
    public static WinUiFont Caption = new WinUiFont(ResourceLookup.GetString(1826926590), 12f, Microsoft.UI.Text.FontWeights.Normal, Windows.UI.Text.FontStyle.Normal);

    public static WinUiFont Body = new WinUiFont(ResourceLookup.GetString(1826926590), 14f, Microsoft.UI.Text.FontWeights.Normal, Windows.UI.Text.FontStyle.Normal);

    public static WinUiFont BodyStrong = new WinUiFont(ResourceLookup.GetString(1826926590), 14f, Microsoft.UI.Text.FontWeights.SemiBold, Windows.UI.Text.FontStyle.Normal);

    public static WinUiFont BodyLarge = new WinUiFont(ResourceLookup.GetString(1826926590), 18f, Microsoft.UI.Text.FontWeights.Normal, Windows.UI.Text.FontStyle.Normal);

    public static WinUiFont BodyLargeStrong = new WinUiFont(ResourceLookup.GetString(1826926590), 18f, Microsoft.UI.Text.FontWeights.SemiBold, Windows.UI.Text.FontStyle.Normal);

    public static WinUiFont Subtitle = new WinUiFont(ResourceLookup.GetString(1826926590), 20f, Microsoft.UI.Text.FontWeights.SemiBold, Windows.UI.Text.FontStyle.Normal);

    public static WinUiFont Title = new WinUiFont(ResourceLookup.GetString(1826926590), 28f, Microsoft.UI.Text.FontWeights.SemiBold, Windows.UI.Text.FontStyle.Normal);

    public static WinUiFont TitleLarge = new WinUiFont(ResourceLookup.GetString(1826926590), 40f, Microsoft.UI.Text.FontWeights.SemiBold, Windows.UI.Text.FontStyle.Normal);

    public static WinUiFont Display = new WinUiFont(ResourceLookup.GetString(1826926590), 68f, Microsoft.UI.Text.FontWeights.SemiBold, Windows.UI.Text.FontStyle.Normal);

    /// <summary>
    /// Symbols uses a different resource id from the text presets, so its family is resolved
    /// separately, at body size.
    /// </summary>
    public static WinUiFont Symbols = new WinUiFont(ResourceLookup.GetString(1826926351), 14f, Microsoft.UI.Text.FontWeights.Normal, Windows.UI.Text.FontStyle.Normal);
}
