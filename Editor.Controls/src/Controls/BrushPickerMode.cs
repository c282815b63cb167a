namespace Calretec.Controls
{
    /// <summary>
    /// Describes the available modes for the color picker controls.
    /// </summary>
    public enum BrushPickerMode
    {
        /// <summary>
        /// Basic mode shows a simple color pick of the 100 existing web safe colors.
        /// </summary>
        Basic = 0,
        /// <summary>
        /// Advanced mode shows a list of recent colors, one gradient box, and the black and white encapsulated control;
        /// no alpha transparency control is available and you can't enter specific color values.
        /// </summary>
        Advanced = 1,
        /// <summary>
        /// Full mode shows a complete list of template colors, live color swatches, the latest used colors, a gradient
        /// selector box, the black and white encapsulated control, alpha transparency control, and you can enter specific
        /// color values for the color picker.
        /// </summary>
        Full = 2
    }
}
