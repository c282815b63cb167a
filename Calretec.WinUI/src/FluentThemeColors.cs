using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace Calretec.WinUI;

/// <summary>The colours of the Fluent theme resources (XamlControlsResources), by resource key.</summary>
public static class FluentThemeColors
{
    /// <summary>The colour of a theme brush or colour resource; transparent when the key is absent.</summary>
    public static Windows.UI.Color GetFluentColor(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object value))
        {
            switch (value)
            {
                case SolidColorBrush brush:
                    return brush.Color;
                case Windows.UI.Color color:
                    return color;
            }
        }
        return Microsoft.UI.Colors.Transparent;
    }
}
