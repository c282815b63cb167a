/*
 * Holds the template part name, the thumb index constants used by the drag handlers, and the
 * tooltip state shared across one drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Calretec.Controls
{
    public partial class DoubleSlider
    {
        private const string PART_Track = "PART_Track";
        private const int LowerBound = 0;
        /// <summary>
        /// Center marks the range thumb; GetThumbValue and SetThumbValue throw
        /// IndexOutOfRangeException for it.
        /// </summary>
        private const int Center = 1;
        private const int UpperBound = 2;

        private ToolTip? _tooltip;
        private object? _tooltipStoredToolTip;
        public static readonly DependencyProperty TicksProperty;

        internal void SetTrack(DoubleTrack track)
        {
            Track = track;
        }

    }
}
