using System.Windows;
using System.Windows.Controls.Primitives;

namespace Calretec.Controls.Primitives
{
    /// <summary>
    /// The drag handle of the spinners: a thumb whose drag changes their value.
    /// </summary>
    public class Panner : Thumb
    {
        static Panner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Panner), new FrameworkPropertyMetadata(typeof(Panner)));
        }
    }
}
