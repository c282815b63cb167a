/*
 * Value struct pairing a FileDialogCustomPlace with a native-sized handle and a count.
 */
namespace System.Windows.Controls
{
    internal struct COMDLG_FILTERSPEC
    {
        public FileDialogCustomPlace Place;

        public nint Handle;

        public int Count;
    }
}
