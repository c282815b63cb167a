using System.Windows;

namespace Calretec.Controls
{
    /// <summary>
    /// The short forms of Show that the callers use: one button, or two.
    /// </summary>
    public partial class SimpleMessageDialog
    {
        public static MessageDialogResult Show(Window parent, string message, string title, string yesLabel)
        {
            return Show(parent, message, title, yesLabel, null, null);
        }

        public static MessageDialogResult Show(Window parent, string message, string title, string yesLabel, string noLabel)
        {
            return Show(parent, message, title, yesLabel, noLabel, null);
        }
    }
}
