using System.Windows;
using System.Windows.Media.Animation;

namespace Calretec.Controls
{
    /// <summary>
    /// Represents the types that determine if the visual element can be dragged horizontally or vertically.
    /// </summary>
    public enum CurveEditorDragMode
    {
        /// <summary>
        /// The visual element is automatically enable in this direction.
        /// </summary>
        Auto,

        /// <summary>
        /// The visual element cannot be dragged in this direction.
        /// </summary>
        Disabled
    }
}
