/*
 * Holds app-wide theme state: the current color scheme, icon font names, a dark-theme flag read
 * once when the class is first used, and a thread-safe cache so each icon font name maps to one
 * shared FontFamily.
 */
using System.Collections.Concurrent;
using Microsoft.UI.Xaml.Media;

namespace Calretec.WinUI;

public static class Theme
{
  public const string SegoeFluentIconsName = "Segoe Fluent Icons";

  public static ColorScheme Current = new();

  public static string PhotosIconsFont = "Segoe MDL2 Assets";
  public static string PaintIconsFont = "Segoe MDL2 Assets";
  public static string XboxIconsFont = "Segoe MDL2 Assets";
  public static string XboxV2IconsFont = "Xbox-System-UI-SettingsT1";
  public static string FluentSystemIconsFont = "DXTabletCoreIcons";

  private static readonly ConcurrentDictionary<string, FontFamily> iconsFontDict = new();

  public static bool IsDark = IsSystemUsingDarkTheme();

  /// <summary>
  /// Returns the <see cref="FontFamily"/> for the specified icons font name.
  /// </summary>
  public static FontFamily IconFont(string name)
  {
    // A null or empty name falls back to Segoe Fluent Icons, and GetOrAdd returns the cached
    // instance on later calls for the same name.
    name = string.IsNullOrEmpty(name) ? SegoeFluentIconsName : name;
    return iconsFontDict.GetOrAdd(name, static n => new FontFamily(n));
  }

  public static bool IsSystemUsingDarkTheme()
  {
    Windows.UI.Color background = new Windows.UI.ViewManagement.UISettings().GetColorValue(Windows.UI.ViewManagement.UIColorType.Background);
    // Only a pure black system background, with R, G and B all zero, counts as dark; any other
    // background color is treated as light.
    return background.R == 0 && background.G == 0 && background.B == 0; //note_2020-07-24 = is Dark Theme
  }

}
