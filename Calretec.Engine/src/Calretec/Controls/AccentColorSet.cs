using System.Windows;
using System.Windows.Media;

namespace Calretec.Controls
{
    /// <summary>
    /// The system accent colour, for text that should stand out (the activation button).
    /// </summary>
    public static class AccentColorSet
    {
        public static Brush AccentColorBrush => SystemParameters.WindowGlassBrush;
    }
}
