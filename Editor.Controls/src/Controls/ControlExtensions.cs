using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Calretec.Controls
{
    /// <summary>
    /// Boxed booleans shared by every dependency property set, so setting one allocates nothing.
    /// </summary>
    internal static class BooleanBoxes
    {
        internal static readonly object TrueBox = true;
        internal static readonly object FalseBox = false;

        internal static object Box(bool value) => value ? TrueBox : FalseBox;
    }

    public static class PopupExtensions
    {
        /// <summary>
        /// Makes an open popup follow its placement target again.
        /// </summary>
        public static void Reposition(this Popup popup)
        {
            if (popup == null)
                return;
            double offset = popup.HorizontalOffset;
            popup.HorizontalOffset = offset + 1;
            popup.HorizontalOffset = offset;
        }
    }

    public static class BrushExtensions
    {
        /// <summary>
        /// The same brush, or two brushes of equal value.
        /// </summary>
        public static bool IsEqual(this Brush brush, Brush other)
        {
            return ReferenceEquals(brush, other) || brush.IsValueEqual(other);
        }

        /// <summary>
        /// Two solid brushes of one colour and opacity, or two gradient brushes of one kind with
        /// the same stops.
        /// </summary>
        public static bool IsValueEqual(this Brush brush, Brush other)
        {
            if (brush == null || other == null)
                return ReferenceEquals(brush, other);
            if (brush.GetType() != other.GetType() || !brush.Opacity.IsClose(other.Opacity))
                return false;
            if (brush is SolidColorBrush solid)
                return solid.Color == ((SolidColorBrush)other).Color;
            if (brush is GradientBrush gradient)
            {
                GradientBrush otherGradient = (GradientBrush)other;
                if (gradient.GradientStops.Count != otherGradient.GradientStops.Count)
                    return false;
                for (int i = 0; i < gradient.GradientStops.Count; i++)
                {
                    if (gradient.GradientStops[i].Color != otherGradient.GradientStops[i].Color
                        || !gradient.GradientStops[i].Offset.IsClose(otherGradient.GradientStops[i].Offset))
                        return false;
                }
                if (brush is LinearGradientBrush linear)
                {
                    LinearGradientBrush otherLinear = (LinearGradientBrush)other;
                    return linear.StartPoint == otherLinear.StartPoint && linear.EndPoint == otherLinear.EndPoint;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A brush an editor can change: a frozen brush is copied.
        /// </summary>
        public static Brush ToBrushHolder(this Brush brush)
        {
            if (brush == null)
                return null;
            return brush.IsFrozen ? brush.CloneCurrentValue() : brush;
        }
    }

    internal static class ArgumentExtensions
    {
        /// <summary>
        /// Throws when the value is null or empty, or only white space unless that is allowed.
        /// </summary>
        internal static void NotEmptyString(this string value, string paramName, bool allowWhiteSpace)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
            if (allowWhiteSpace ? value.Length == 0 : string.IsNullOrWhiteSpace(value))
                throw new ArgumentException(null, paramName);
        }
    }
}
