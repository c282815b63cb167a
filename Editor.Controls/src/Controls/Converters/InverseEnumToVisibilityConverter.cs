/*
 * Swaps the outputs of the enum-to-visibility base, so its true case now gives Collapsed and its
 * false case Visible.
 */
using System.Windows;

namespace Calretec.Controls.Converters;

public class InverseEnumToVisibilityConverter : EnumToVisibilityConverter
{
    public InverseEnumToVisibilityConverter()
    {
        TrueValue = Visibility.Collapsed;
        FalseValue = Visibility.Visible;
    }
}
