using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>
    /// The list of colours of a ColorPicker.
    /// </summary>
    public class ColorListBox : ListBox
    {
        static ColorListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorListBox), new FrameworkPropertyMetadata(typeof(ColorListBox)));
        }
    }
}
